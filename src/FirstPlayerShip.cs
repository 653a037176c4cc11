/*
 * Gives one ship a shield special. Using the special spends the whole charge, and a coroutine
 * scales a child shield in, holds it and scales it out again. The shield is hidden in Awake, so it
 * only shows through the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FirstPlayerShip : MonoBehaviour
{
    const float TIME_BEFORE_DISMISSING_SHIELD = 1;

    ShipControls sc;
    public GameObject shield;
    MasterLevelManager lm;
    public AudioClip specialAudio;

    void Awake()
    {
        shield.gameObject.SetActive(false);
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
    }

    // Start is called before the first frame update
    void Start()
    {
        sc = GetComponent<ShipControls>();
        sc.onSpecialButtonPressed = OnSpecialUsed;
    }

    float SHIELD_APPEAR_TIME = 0.3f;
    public void OnSpecialUsed()
    {
        if (lm.specialCharges[sc.playerNum] > 9.9f)
        {
            // The charge is set to zero rather than reduced, so any amount above 9.9 is used up.
            lm.specialCharges[sc.playerNum] = 0;
            lm.SpecialUsed(sc.playerNum);
            MusicHandler.currentHandler.PlayAudio(specialAudio, 1, 1, 1, true, false);
            StartCoroutine(ShowShield());
        }
    }

    IEnumerator ShowShield()
    {
        shield.gameObject.SetActive(true);
        shield.transform.localScale = Vector3.zero;
        float t = 0;
        // t grows after the scale is set, so the loop ends just short of full size, and the
        // assignment after it snaps to the exact value.
        while (t < SHIELD_APPEAR_TIME)
        {
            shield.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Mathf.SmoothStep(0, 1, t / SHIELD_APPEAR_TIME));
            t += Time.deltaTime;
            yield return null;
        }
        shield.transform.localScale = Vector3.one;

        // The shield holds full size for one second between the two 0.3 s ramps, about 1.6 s in
        // all.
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
