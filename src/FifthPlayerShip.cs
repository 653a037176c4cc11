/*
 * Runs one ship's special ability. At Start it makes every ally after the first entry of the
 * player's list invulnerable and parents a pooled shield effect to each of them. When ShipControls
 * reports the special button, it spends charge and fans out pooled shield objects from the ship.
 * Awake finds the level manager before Start uses it, and Start indexes by sc.playerNum, so
 * ShipControls.Init should have set that number by then.
 */
using UnityEngine;

public class FifthPlayerShip : MonoBehaviour
{
    const float SP_SPEND_AMOUNT = 7.5f;
    const int NUMBER_OF_SHIELDS = 5;
    const float SHIELD_SPREAD_ANGLES = 90;
    const float SHIELD_GAP_SIZE = 22.5f;

    ShipControls sc;
    MasterLevelManager lm;
    public AudioClip specialAudio;
    public GameObject shieldPrefab;
    public GameObject specialShieldEffect;
    void Awake()
    {
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
    }

    void Start()
    {
        sc = GetComponent<ShipControls>();
        sc.onSpecialButtonPressed = OnSpecialUsed;

        for (int i = 1; i < lm.allies[sc.playerNum].Count; i++)
        {
            lm.allies[sc.playerNum][i].GetComponent<Damageable>().AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE, new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, "", -1));
            GameObject shieldGo = IxnenexPoolManager.Create(specialShieldEffect, transform.position, Quaternion.identity);
            shieldGo.transform.SetParent(lm.allies[sc.playerNum][i].transform);
            // Keeps the ally's own local z, so the effect is drawn at the same depth as the ally.
            shieldGo.transform.localPosition = new Vector3(0, 0, lm.allies[sc.playerNum][i].transform.localPosition.z);
            shieldGo.transform.localScale = Vector3.one;
        }
    }

    public void OnSpecialUsed()
    {
        // Needs more than 9.9 charge but spends only 7.5, so 10 charge leaves 2.5 behind.
        if (lm.specialCharges[sc.playerNum] > 9.9f)
        {
            lm.specialCharges[sc.playerNum] -= SP_SPEND_AMOUNT;

            lm.SpecialUsed(sc.playerNum);
            MusicHandler.currentHandler.PlayAudio(specialAudio, 1, 1, 1, true, false);
            IxnenexPoolManager.Create(EffectDirector.activeDirector.postJumpEffect, transform.position, Quaternion.identity);
            // Angles are 45 − 22.5·i, giving 45, 22.5, 0, −22.5 and −45: an even 90° fan.
            for (int i = 0; i < NUMBER_OF_SHIELDS; i++)
            {
                IxnenexPoolManager.Create(shieldPrefab, transform.position, Quaternion.Euler(0, 0, (SHIELD_SPREAD_ANGLES / 2) - SHIELD_GAP_SIZE * i));
            }
        }
    }
}
