/*
 * Runs the girl ally's charge and shield special. Start finds the owning ship, registers
 * GirlSpecial as that player's girlSpecialCharged delegate and, at KNOW_ALL unlock, initialises
 * the advanced gun. Update feeds the player's girl charge one hit per interval. When the special
 * fires, GirlSpecial picks the lowest-HP eligible ally across both players, and HealRoutine flies
 * an orb to it and shields it. OnDisable clears the delegate and OnEnable restores it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class FollowerGirl : MonoBehaviour
{

    private ShipControls owner;
    private MasterLevelManager manager;
    public GameObject orb;

    public BurstGun advancedGun;

    const float ORB_SCALE_TIME = 0.5f;
    const float ORB_FLY_TIME = 0.5f;

    /// <summary>
    /// Seconds toward the next girl hit; with fastCharge time counts 1.25x, so a hit lands every
    /// 0.8 s instead of every 1 s.
    /// </summary>
    float lastCharge;
    bool fastCharge;

    void Start()
    {
        owner = GetComponent<ShipVisuals>().sc;

        Session.getInstance().bulletProgresses[owner.playerNum].girlSpecialCharged = new BulletProgressHolder.SpecialCharged(GirlSpecial);

        fastCharge = Session.getInstance().players[owner.playerNum].selectedPickups
                     .Contains(PickupDescriptor.PICKUP_TYPE.GIRL_RELOAD_TIME);

        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
        // Only at KNOW_ALL does the advanced gun turn on.
        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.UNKILLABLE_GIRL] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.UNKILLABLE_GIRL);
        }
    }

    void Update()
    {
        if (isActiveAndEnabled)
        {
            lastCharge += Time.deltaTime;

            if (fastCharge)
                lastCharge += Time.deltaTime / 4;

            if (lastCharge > 1.0f)
            {
                // Subtracting keeps the overshoot, so uneven frame lengths don't shift the rate.
                lastCharge -= 1.0f;
                Session.getInstance().bulletProgresses[owner.playerNum].AddGirlHit();
            }
        }
    }
    public void GirlSpecial()
    {
        if (!isActiveAndEnabled)
            return;

        List<Damageable> allies = manager.allies[owner.playerNum];
        Damageable weakestAlly = null;
        foreach (Damageable d in allies)
        {
            if (!d.isDead)
            {
                // The comparison uses absolute HP with strict <, so ties keep the first ally
                // found; eligibility is tested afterwards, so an ineligible ally with less HP
                // doesn't block a higher one.
                if (weakestAlly == null || d.getHp() < weakestAlly.getHp())
                {
                    // Eligible means not already shielded or invulnerable and under 99% health.
                    if (!d.hasBuff(BuffDebuff.TYPE.SHIELDED) &&
                        !d.hasBuff(BuffDebuff.TYPE.INVULNERABLE) && d.getHpPercentage() < 0.99f)
                        weakestAlly = d;
                }
            }
        }
        if (manager.session.currentPlayerAmount > 1)
        {
            int otherPlayer;
            // Only players 0 and 1 are considered; any owner other than 0 pairs with 0.
            if (owner.playerNum != 0)
                otherPlayer = 0;
            else
                otherPlayer = 1;

            if (!manager.eventManager.playerDied[otherPlayer])
            {
                foreach (Damageable d in manager.allies[otherPlayer])
                {
                    if (!d.isDead)
                    {
                        if (weakestAlly == null || d.getHp() < weakestAlly.getHp())
                        {
                            if (!d.hasBuff(BuffDebuff.TYPE.SHIELDED) &&
                                !d.hasBuff(BuffDebuff.TYPE.INVULNERABLE) && d.getHpPercentage() < 0.99f)
                                weakestAlly = d;
                        }
                    }
                }
            }
        }
        if (weakestAlly != null)
        {
            StartCoroutine(HealRoutine(weakestAlly));
        }
    }

    private IEnumerator HealRoutine(Damageable targetObject)
    {
        orb.gameObject.SetActive(true);
        // The orb is moved to the girl's parent, so its position is written each frame instead of
        // being inherited.
        orb.transform.parent = this.gameObject.transform.parent;
        orb.transform.position = this.transform.position;
        orb.transform.localScale = Vector3.zero;

        float t = 0;
        do
        {
            orb.transform.position = this.transform.position;

            t += Time.deltaTime;
            // Lerp clamps t, so the scale stops at one even when the last frame overshoots 0.5 s.
            orb.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t / ORB_SCALE_TIME);
            yield return null;
        } while (t < ORB_SCALE_TIME);

        t = 0;
        do
        {
            if (targetObject != null)
                orb.transform.position = Vector3.Lerp(transform.position, targetObject.transform.position, t / ORB_FLY_TIME);
            t += Time.deltaTime;
            yield return null;
        } while (t < ORB_FLY_TIME);
        if (targetObject != null)
        {
            // Time -1 means BuffDebuff.Progress never ends this buff.
            targetObject.AddReplaceBuff(BuffDebuff.TYPE.SHIELDED, new BuffDebuff(BuffDebuff.TYPE.SHIELDED,
        "", -1, null));
            GameObject shield = IxnenexPoolManager.Create(EffectDirector.activeDirector.shieldEffect, transform.position, Quaternion.identity);
            shield.transform.SetParent(targetObject.transform);
            // Centres the shield on the target while keeping its z.
            shield.transform.localPosition = new Vector3(0, 0, shield.transform.localPosition.z);
            targetObject.shield = shield;
        }
        orb.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Start sets the delegate first; after OnDisable has cleared it, it is set again here.
        if (owner != null)
            Session.getInstance().bulletProgresses[owner.playerNum].girlSpecialCharged = new BulletProgressHolder.SpecialCharged(GirlSpecial);
    }

    private void OnDisable()
    {
        // Hides an orb left visible by a heal in progress.
        if (this.enabled  && orb.gameObject != null && orb.activeInHierarchy)
        {
            orb.gameObject.SetActive(false);
        }

        Session.getInstance().bulletProgresses[owner.playerNum].girlSpecialCharged = null;
    }
}
