/*
 * Shows one player's special charge as a fill fraction and hides itself if that player index is
 * not in play. hadMaxCharge records whether the charge was full last frame. Blimp, which plays the
 * reload sound and pulses the bar, therefore runs only on the frame the charge reaches MAX_CHARGE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialsBar : MonoBehaviour
{
    public MasterLevelManager levelManager;
    public int pnum;
    public UnityEngine.UI.Image frontFill;

    public AudioClip reloadClip;

    private bool hadMaxCharge;

    // Use this for initialization
    void Start()
    {
        if (levelManager.session.currentPlayerAmount <= pnum)
        {
            this.gameObject.SetActive(false);
        }
        // Starting true keeps a bar that is already full at start from pulsing.
        hadMaxCharge = true;
    }

    // Update is called once per frame
    void Update()
    {
        frontFill.fillAmount = levelManager.specialCharges[pnum] / MasterLevelManager.MAX_CHARGE;

        if (!hadMaxCharge && levelManager.specialCharges[pnum] >= MasterLevelManager.MAX_CHARGE)
        {
            hadMaxCharge = true;
            StartCoroutine(Blimp());
        }
        else if (hadMaxCharge && levelManager.specialCharges[pnum] < MasterLevelManager.MAX_CHARGE)
        {
            hadMaxCharge = false;
        }
    }

    IEnumerator Blimp()
    {
        MusicHandler.currentHandler.PlayAudio(reloadClip, 1f, 1f, 1f, true, false);
        // Rescales to 8, holds half a second, then rescales to 4.
        yield return StartCoroutine(
            UIUtil.Rescale(gameObject, Vector3.one * 8f, 0.25f)
        );
        yield return new WaitForSeconds(0.5f);
        yield return UIUtil.Rescale(gameObject, Vector3.one * 4f, 0.25f);
    }
}
