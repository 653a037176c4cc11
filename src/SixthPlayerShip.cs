/*
 * Gives one ship a shield special with a standing cost. A full charge is spent on a coroutine that
 * scales a child shield in, holds it for one second and scales it out. Meanwhile, Update drains a
 * little health from the other allies every two seconds. Awake hides the shield and finds the
 * level manager; Start hooks the special into ShipControls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SixthPlayerShip : MonoBehaviour
{
    const float TIME_BEFORE_DISMISSING_SHIELD = 1;

    ShipControls sc;
    public GameObject shield;
    public AudioClip specialAudio;
    MasterLevelManager lm;

    void Awake()
    {
        shield.gameObject.SetActive(false);
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
    }

    void Start()
    {
        sc = GetComponent<ShipControls>();
        sc.onSpecialButtonPressed = OnSpecialUsed;
    }

    public void OnSpecialUsed()
    {
        if (lm.specialCharges[sc.playerNum] > 9.9f)
        {
            MusicHandler.currentHandler.PlayAudio(specialAudio, 1, 1, 1, true, false);

            // The charge is set to zero rather than reduced, so everything above 9.9 is spent.
            lm.specialCharges[sc.playerNum] = 0;
            lm.SpecialUsed(sc.playerNum);
            StartCoroutine(ShowShield());
        }
    }

    float lastPing = 0;

    float SHIELD_APPEAR_TIME = 0.3f;

    void Update()
    {
        lastPing += Time.deltaTime;
        // The timer is reset to 0 rather than reduced by 2, so the leftover fraction is dropped
        // and pings come slightly more than 2 s apart.
        if (lastPing > 2)
        {
            // Starts at 1, so the first entry of the ally list is never drained. Allies at 10%
            // health or less are skipped.
            for (int i = 1; i < lm.allies[sc.playerNum].Count; i++)
            {
                if (lm.allies[sc.playerNum][i].getHpPercentage() > 0.1f)
                {
                    lm.allies[sc.playerNum][i].GetComponent<Damageable>().TakeDamage(0.2f, false, true);
                }
            }
            lastPing = 0;
        }
    }

    IEnumerator ShowShield()
    {
        shield.gameObject.SetActive(true);
        shield.transform.localScale = Vector3.zero;
        float t = 0;
        while (t < SHIELD_APPEAR_TIME)
        {
            shield.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(0, 1, t / SHIELD_APPEAR_TIME));
            t += Time.deltaTime;
            yield return null;
        }
        // The grow loop ends just short of full size, so the scale is snapped to one here.
        shield.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(TIME_BEFORE_DISMISSING_SHIELD);

        t = 0;
        while (t < SHIELD_APPEAR_TIME)
        {
            shield.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(1, 0, t / SHIELD_APPEAR_TIME));
            t += Time.deltaTime;
            yield return null;
        }
        shield.transform.localScale = Vector3.zero;

        shield.gameObject.SetActive(false);
    }
}
