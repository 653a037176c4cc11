/*
 * Flashing warning that scales in, swaps the sprite on all warningImages every 0.2 unscaled
 * seconds, and after its duration scales out and deactivates. Expand serves both transitions and
 * takes a callback for when it ends. The text turns c1 on the frame the sprite index wraps to 0
 * and c2 otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WarningPanel : MonoBehaviour
{
    public Sprite[] warningSprites;

    private float wTime;
    private int activeState = 0;
    const float STATE_SHOW_TIME = 0.2f;

    public Text wText;

    public Color c1;
    public Color c2;
    public Image[] warningImages;

    /// <summary>
    /// Seconds left before closing; a Show duration of zero or less never closes the panel on its
    /// own.
    /// </summary>
    private float duration;

    delegate void ExpandCallback();

    public void Show(float _duration)
    {
        duration = _duration;
        activeState = 0;
        wTime = 0f;
        this.gameObject.SetActive(true);
        StartCoroutine(Expand(0.25f, Vector3.zero, Vector3.one, null));
    }

    IEnumerator Expand(float _time, Vector3 from, Vector3 to, ExpandCallback expandcb)
    {
        float t = 0f;
        this.transform.localScale = from;
        while (t < _time)
        {
            t += Time.unscaledDeltaTime;
            this.transform.localScale = Vector3.Lerp(from, to, Mathf.SmoothStep(0f, 1f, t / _time));
            yield return null;
        }

        // Snaps to the exact end scale, since the last step may overshoot.
        this.transform.localScale = to;

        if (expandcb != null)
        {
            expandcb();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        wTime += Time.unscaledDeltaTime;
        if (wTime > WarningPanel.STATE_SHOW_TIME)
        {
            wTime = 0f;
            activeState++;
            // Example: with three sprites the states run 1, 2, then wrap to 0 with colour c1.
            if (activeState >= warningSprites.Length)
            {
                activeState = 0;
                this.wText.color = c1;
            } else
            {
                this.wText.color = c2;
            }

            for (int i = 0; i < this.warningImages.Length; i++)
            {
                warningImages[i].sprite = warningSprites[activeState];
            }
        }

        if (duration > 0f)
        {
            // Once duration falls to 0 or below, this branch stops running, so the close coroutine
            // starts only once.
            duration -= Time.unscaledDeltaTime;

            if (duration <= 0f)
            {
                StartCoroutine(
                    Expand(0.25f, Vector3.one, Vector3.zero,
                    delegate()
                    {
                        this.gameObject.SetActive(false);
                    })
                );
                
            }
        }
    }
}
