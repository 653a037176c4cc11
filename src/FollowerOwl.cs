/*
 * Runs the owl ally's healing special. Start finds the owner, registers OwlSpecial as
 * owlSpecialCharged and may enable the advanced gun at KNOW_ALL unlock. When the special fires,
 * OwlSpecial picks the lowest-HP ally under 99% health across both players. If the owl is alive,
 * HealRoutine grows a pooled projectile, flies it to that ally and heals it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class FollowerOwl : MonoBehaviour
{
    private ShipControls owner;
    private MasterLevelManager manager;
    public GameObject healPrefab;
    public Damageable owl;
    public BurstGun advancedGun;

    const float ORB_SCALE_TIME = 0.1f;
    const float ORB_FLY_TIME = 0.25f;


    void Start()
    {
        owner = GetComponent<ShipVisuals>().sc;

        Session.getInstance().bulletProgresses[owner.playerNum].owlSpecialCharged = new BulletProgressHolder.SpecialCharged(OwlSpecial);

        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
        // Set here from this object even though the field is public, so every death check reads
        // this object's Damageable.
        owl = GetComponent<Damageable>();


        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.OWL_BRUTE);
        }

    }

    public void OwlSpecial()
    {
        if (!isActiveAndEnabled)
            return;
        List<Damageable> allies = manager.allies[owner.playerNum];
        Damageable weakestAlly = null;
        foreach (Damageable d in allies)
        {
            if (!d.isDead)
            {
                if (weakestAlly == null || d.getHp() < weakestAlly.getHp())
                {
                    // Neither list checks shields or invulnerability; the owl excludes itself from
                    // its own player's list only.
                    if (d.gameObject != this.gameObject && d.getHpPercentage() < 0.99f)
                        weakestAlly = d;
                }
            }
        }
        if (manager.session.currentPlayerAmount > 1)
        {
            int otherPlayer;
            if (owner.playerNum != 0)
                otherPlayer = 0;
            else
                otherPlayer = 1;

            // Allies of a dead other player are not considered.
            if (!manager.eventManager.playerDied[otherPlayer])
            {
                foreach (Damageable d in manager.allies[otherPlayer])
                {
                    if (!d.isDead)
                    {
                        if (weakestAlly == null || d.getHp() < weakestAlly.getHp())
                        {
                            if (d.getHpPercentage() < 0.99f)
                                weakestAlly = d;
                        }
                    }
                }
            }
        }

        // Checked here and again at the start of HealRoutine.
        if (weakestAlly != null && !owl.isDead)
        {
            StartCoroutine(HealRoutine(weakestAlly));
        }
    }
    private IEnumerator HealRoutine(Damageable targetObject)
    {
        // A death at any stage aborts the routine, and the later stages return the projectile to
        // the pool first.
        if (owl.isDead)
            yield break;

        GameObject healProjectile = IxnenexPoolManager.Create(healPrefab, transform.position, Quaternion.identity);
        healProjectile.transform.localScale = Vector3.zero;

        float t = 0;
        do
        {
            healProjectile.transform.position = this.transform.position;
            t += Time.deltaTime;
            // Grows over 0.1 s; Lerp clamps the fraction at one.
            healProjectile.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t / ORB_SCALE_TIME);
            if (!owl.isDead)
                yield return null;
            else
            {
                IxnenexPoolManager.Return(healProjectile);
                yield break;
            }

        } while (t < ORB_SCALE_TIME);

        t = 0;
        do
        {
            if (targetObject != null && !owl.isDead)
                healProjectile.transform.position = Vector3.Lerp(transform.position, targetObject.transform.position, t / ORB_FLY_TIME);
            t += Time.deltaTime;
            if (!owl.isDead)
                yield return null;
            else
            {
                IxnenexPoolManager.Return(healProjectile);
                yield break;
            }
        } while (t < ORB_FLY_TIME);
        if (targetObject != null)
        {
            // The base is 0.15 / 5 = 0.03, scaled by the owner's damage modifier; with a modifier
            // of 1 and OWL_HEAL_BOOST it becomes 0.0375.
            float healAmount = 0.15f / 5f * Session.getInstance().getDamageModifiers(owner.playerNum, AllyDescriptor.AType.OWL_BRUTE);

            if (Session.getInstance().players[owner.playerNum].selectedPickups
                .Contains(PickupDescriptor.PICKUP_TYPE.OWL_HEAL_BOOST))
                healAmount *= 1.25f;
            targetObject.Heal(healAmount);
        }
        // Returned after a finished flight whether or not the target still exists.
        IxnenexPoolManager.Return(healProjectile);

    }

    private void OnEnable()
    {
        // Start sets the delegate first; after OnDisable has cleared it, it is set again here.
        if (owner != null)
            Session.getInstance().bulletProgresses[owner.playerNum].owlSpecialCharged = new BulletProgressHolder.SpecialCharged(OwlSpecial);
    }

    private void OnDisable()
    {
        // Stops special charges from calling into a disabled owl.
        Session.getInstance().bulletProgresses[owner.playerNum].owlSpecialCharged = null;
    }
}
