/*
 * Runs a jump-and-burst special. For 5 charge the ship leaves an effect where it was, moves 100
 * units along world x and spawns a damaging explosion at its new position. It then makes all
 * allies invulnerable for one second and plays a flame shield animation. Awake hides the flame
 * shield and finds the level manager, and Start hooks the handler into ShipControls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FourthPlayerShip : MonoBehaviour
{
    const float REQUIRED_SP = 5;
    const float EXPLOSION_FORWARD_OFFSET = 100;
    const float EXPLOSION_DAMAGE = 3;

    ShipControls sc;
    MasterLevelManager lm;
    public GameObject flameShield;
    public GameObject damagingExplosionPrefab;
    public AudioClip specialAudio;
    const float FLAMESHIELD_DURATION = 1;
    void Awake()
    {
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
        flameShield.gameObject.SetActive(false);
    }

    void Start()
    {
        sc = GetComponent<ShipControls>();
        sc.onSpecialButtonPressed = OnSpecialUsed;
    }

    public void OnSpecialUsed()
    {
        // Exactly 5 is enough here and only 5 is subtracted, so 10 charge allows two uses in a
        // row.
        if (lm.specialCharges[sc.playerNum] >= REQUIRED_SP)
        {
            MusicHandler.currentHandler.PlayAudio(specialAudio, 1, 1, 1, true, false);
            lm.specialCharges[sc.playerNum] -= REQUIRED_SP;
            lm.SpecialUsed(sc.playerNum);
            IxnenexPoolManager.Create(EffectDirector.activeDirector.postJumpEffect, transform.position, Quaternion.identity);
            // sc sits on this same object, so this moves this transform. The explosion below
            // therefore appears at the new position, while the jump effect above stays at the old
            // one.
            sc.transform.position += new Vector3(EXPLOSION_FORWARD_OFFSET, 0);
            // Damage is 3 times this player's session modifier; for example, 3 × 1.5 = 4.5.
            IxnenexPoolManager.Create(damagingExplosionPrefab, transform.position, UIUtil.RandomAngle()).GetComponent<DamagingBullet>().damage = EXPLOSION_DAMAGE * Session.getInstance().getDamageModifiers(sc.playerNum, AllyDescriptor.AType.PLAYER);

            // Starts at index 0, so the first entry of the ally list is protected as well.
            for (int i = 0; i < lm.allies[sc.playerNum].Count; i++)
            {
                lm.allies[sc.playerNum][i].GetComponent<Damageable>().AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE, new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, "", FLAMESHIELD_DURATION));
            }
            StartCoroutine(ShowFlameShield());
        }

    }

    IEnumerator ShowFlameShield()
    {

        // Grow, hold and shrink take 0.25 + 0.5 + 0.25 = 1 s, the same as the invulnerability
        // buff.
        const float SHIELD_TIME = 0.25f;
        flameShield.gameObject.SetActive(true);
        flameShield.transform.localScale = Vector3.zero;
        float t = 0;
        while (t < SHIELD_TIME)
        {
            // t is advanced before the scale is set, so the last frame reaches a ratio of at least
            // 1. SmoothStep clamps that ratio, leaving the shield at full size (or zero when
            // shrinking) without a final assignment.
            t += Time.deltaTime;
            flameShield.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(0, 1, t / SHIELD_TIME));
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        t = 0;
        while (t < SHIELD_TIME)
        {
            t += Time.deltaTime;
            flameShield.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, Mathf.SmoothStep(0, 1, t / SHIELD_TIME));
            yield return null;
        }
        flameShield.gameObject.SetActive(false);
    }

}
