/*
 * Shows a percentage bar that fades in, holds, then fades out and deactivates itself, timed in
 * unscaled time. Show rewinds the timer to the start of the hold, or to the start of the fade-in
 * if the bar has hidden itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Healthbar : MonoBehaviour {

    public Image bgImage;
    public Image fillImage;
    public Text fillText;

    // Use this for initialization
    void Start () {
		
	}

    private float lastShown = 0;
    private const float SHOW_TRANSPARENCY = 0.8f;
    private const float SHOW_TIME = 2.5f;
    private const float HIDE_TIME = 2;
    private void SetTransparency(float val) {
        bgImage.color = new Color(bgImage.color.r, bgImage.color.g, bgImage.color.b, val);
        fillImage.color = new Color(fillImage.color.r, fillImage.color.g, fillImage.color.b, val);
        fillText.color = new Color(fillText.color.r, fillText.color.g, fillText.color.b, val);
    }

    // Update is called once per frame
    void Update () {
        lastShown += Time.unscaledDeltaTime;
        // With SHOW_TIME 2.5 and HIDE_TIME 2, the bar fades in over 0–0.5 s, keeps its alpha from
        // 0.5 to 2 s, and fades out from 2 to 2.5 s.
        if (lastShown < SHOW_TIME - HIDE_TIME) {
            SetTransparency(Mathf.SmoothStep(0, SHOW_TRANSPARENCY, lastShown / (SHOW_TIME - HIDE_TIME)));
        } else if (lastShown > HIDE_TIME) {
            SetTransparency(Mathf.SmoothStep(SHOW_TRANSPARENCY, 0, (lastShown - HIDE_TIME) / (SHOW_TIME - HIDE_TIME)));
            if (lastShown >= SHOW_TIME) {
                // -1 marks the hidden state, which Show recognises. Show does not reactivate the
                // GameObject itself.
                lastShown = -1;
                gameObject.SetActive(false);
            }
        }
	}

    public void Show() {
        if (lastShown > SHOW_TIME - HIDE_TIME) {
            lastShown = SHOW_TIME - HIDE_TIME;
        } else if (lastShown < 0f) {
            lastShown = 0;
        }
    }

    public void SetValue(float health_percent) {
        // For example, 0.456 is shown as "46%".
        fillText.text = (Mathf.Round(health_percent * 100)) + "%";
        fillImage.fillAmount = health_percent;
    }
}
