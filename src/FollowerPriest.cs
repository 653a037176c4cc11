/*
 * Heals one damaged ally whenever the owner's priest special charges. Start stores PriestSpecial
 * as the priestSpecialChaged delegate on the owner's entry in Session's bulletProgresses, and
 * OnDisable clears it so the special cannot reach this priest while it is off. PriestSpecial
 * chooses a living ally across both players' ally lists. It then starts HealRoutine, which grows
 * the orb over the priest, flies it to that ally and heals it. Start must run before the other
 * methods, because they all read owner and manager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FollowerPriest : MonoBehaviour
{
    ShipControls owner;
    MasterLevelManager manager;

    /// <summary>
    /// One orb object is shared by every heal. HealRoutine shows it and moves it, and it is hidden
    /// again when the routine ends or the priest is disabled.
    /// </summary>
    public GameObject orb;

    const float ORB_SCALE_TIME = 0.5f;
    const float ORB_FLY_TIME = 0.5f;

    public BurstGun advancedGun;

    // Use this for initialization
    void Start()
    {
        owner = GetComponent<ShipVisuals>().sc;
        Session.getInstance().bulletProgresses[owner.playerNum].priestSpecialChaged =
            new BulletProgressHolder.SpecialCharged(PriestSpecial);

        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();

        // The advanced gun is switched on and registered with the owner and this follower's
        // Damageable only when the alligator priest's unlock status is KNOW_ALL.
        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.ALLIGATOR_PRIEST] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.ALLIGATOR_PRIEST);
        } 
            
    }

    public void PriestSpecial()
    {
        // A disabled or inactive priest ignores the charge, so no orb is launched.
        if (!(isActiveAndEnabled))
        {
            return;
        }

        // The pick is the lowest absolute HP among living allies below 99% health, not the lowest
        // percentage. Example: A at 3/10 HP (30%) and C at 4/20 HP (20%) gives A, because 3 < 4,
        // and an ally at 5/5 is skipped.
        List<Damageable> allies = manager.allies[owner.playerNum];

        Damageable weakestAlly = null;
        foreach (Damageable ally in allies)
        {
            if (!ally.isDead)
            {
                if (weakestAlly == null || ally.getHp() < weakestAlly.getHp())
                {
                    if (ally.getHpPercentage() < 0.99f)
                    {
                        weakestAlly = ally;
                    }
                }
            }
        }

        // With two or more players, the other player's allies also compete with the same rule
        // unless that player has died. Player 0 checks player 1, and every other number checks
        // player 0.
        if (manager.session.currentPlayerAmount > 1)
        {
            int otherPlayerNum = owner.playerNum != 0 ? 0 : 1;
            if (!manager.eventManager.playerDied[otherPlayerNum])
            {
                
                foreach (Damageable ally in manager.allies[otherPlayerNum])
                {
                    if (!ally.isDead)
                    {
                        if (weakestAlly == null || ally.getHp() < weakestAlly.getHp())
                        {
                            if (ally.getHpPercentage() < 0.99f)
                            {
                                weakestAlly = ally;
                            }
                        }
                    }
                }
            }
        }

        // If every living ally is at 99% health or more, nothing happens.
        if (weakestAlly != null)
        {
            StartCoroutine(HealRoutine(weakestAlly));
        }
    }

    IEnumerator HealRoutine(Damageable targetObject)
    {
        orb.gameObject.SetActive(true);
        // The orb is reparented to the priest's parent, so it is no longer the priest's child
        // while it flies.
        orb.transform.parent = gameObject.transform.parent;
        orb.transform.position = transform.position;
        orb.transform.localScale = Vector3.zero;

        float t = 0;
        do
        {
            orb.transform.position = transform.position;
            t += Time.deltaTime;
            // Vector3.Lerp clamps its fraction, so the scale caps at one. Example: with 0.1 s
            // frames the scale goes 0.2, 0.4, …, 1.0 over 0.5 s. The do-while always runs at least
            // one frame.
            orb.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t / ORB_SCALE_TIME);
            yield return null;
        }
        while (t < ORB_SCALE_TIME);

        t = 0;
        do
        {
            // Both ends are read again each frame, so the orb follows a moving priest and target.
            // If the target is destroyed, the orb stops where it is and no heal is given.
            if (targetObject != null)
                orb.transform.position = Vector3.Lerp(transform.position, targetObject.transform.position, t / ORB_FLY_TIME);
            t += Time.deltaTime;
            yield return null;
        }
        while (t < ORB_FLY_TIME);

        if (targetObject != null)
        {
            // The heal is 0.75 with the PRIEST_PLUS_HEALS pickup and 0.5 without it, and either
            // amount is multiplied by Session's heal bonus.
            if (Session.getInstance().players[owner.playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PRIEST_PLUS_HEALS))
            {
                targetObject.Heal(.75f * Session.getInstance().GetHealBonus());
            }
            else
            {
                targetObject.Heal(.5f * Session.getInstance().GetHealBonus());
            }
        }
        

        orb.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Start sets the delegate first; after OnDisable has cleared it, it is set again here.
        if (owner != null)
            Session.getInstance().bulletProgresses[owner.playerNum].priestSpecialChaged = new BulletProgressHolder.SpecialCharged(PriestSpecial);
    }

    void OnDisable()
    {
        // An orb still shown mid-heal is hidden here.
        if (enabled && orb.gameObject != null && orb.activeInHierarchy)
        {
            orb.gameObject.SetActive(false);
        }
       
        Session.getInstance().bulletProgresses[owner.playerNum].priestSpecialChaged = null;
    }
}
