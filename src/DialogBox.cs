/*
 * Shows a timed speech box with a character name, a portrait and text revealed one character at a
 * time. Show resets the state, plays a sound, picks the portrait and starts ExpandDialog. Update
 * then types out the translated text in real time. Once all of it is shown and the hold time
 * passes, Update starts SpeedUp or CloseWindow, and both end in ShrinkDialog, which hides the box
 * and then runs the close callback. The expanding flag, set by both scale coroutines, halts typing
 * and hold timing while the box animates. Timing uses getRealDeltaTime, so the box ignores the
 * optional slow-down but freezes while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogBox : MonoBehaviour
{
    public enum ActiveBgType
    {
        None,
        Dying
    }

    public delegate void OnDialogClose();

    [System.Serializable]
    public struct CharacterPortrait
    {
        public string portraitName;
        public Sprite sprite;
    }

    public Text dialogText;
    public Text charName;
    public Image mascotImage;
    public Image activeBg;
    public Image activeFg;

    /// <summary>
    /// Seconds between revealed characters; Show copies it into charDelay on every call.
    /// </summary>
    private float defaultCharDelay = 0.025f;

    private float timeShown = 0.0f;
    /// <summary>
    /// Extra wait taken by a '$' marker in the text; the marker itself is never shown.
    /// </summary>
    private float INTENTIONAL_DELAY = 0.25f;

    public AudioClip[] possibleShowSounds;

    private string plannedText;

    /// <summary>
    /// Seconds the finished text stays up before closing; Show sets it to post_dialog_delay plus
    /// twice the dialogueDuration setting.
    /// </summary>
    private float secondsShown = 3f;

    /// <summary>
    /// Index into plannedText of the next character to reveal.
    /// </summary>
    int activeSymbol = 0;

    float charDelay;
    /// <summary>
    /// Real time collected but not yet spent on characters; a '$' can drive it negative.
    /// </summary>
    float lastCharPostedTime;

    private const float SLOWDOWN_DURING_DIALOG = 0.6f;
    private const float SLOW_DOWN_TIME = 2f;

    OnDialogClose closeAction;

    public CharacterPortrait[] portraitList;

    private float EXPAND_TIME = 0.25f;

    public Image portraitOverlay;
    public Image textOverlay;
    public Image dialogBg;

    Color DEFAULT_DIALOG_COLOR = new Color(1f, 1f, 1f, 0.25f); 

    bool hasSlowDown = false;
    Coroutine slowDownRoutine;

    /// <summary>
    /// True while ExpandDialog or ShrinkDialog runs; Update neither types nor counts hold time
    /// meanwhile.
    /// </summary>
    bool expanding = false;

    /// <summary>
    /// Opens in two phases of EXPAND_TIME each: a 0.01-wide strip grows from zero to full height,
    /// then the width grows from 0 to 1 while the text and portrait overlays shrink from 1 to 0,
    /// uncovering the content. The overlays are then disabled.
    /// </summary>
    public IEnumerator ExpandDialog()
    {
        expanding = true;
        this.textOverlay.transform.localScale = Vector3.one;
        this.portraitOverlay.transform.localScale = Vector3.one;

        float t = 0f;
        while (t < EXPAND_TIME)
        {
            t += getRealDeltaTime();
            this.transform.localScale = new Vector3(0.01f, Mathf.SmoothStep(0f, 1f, t / EXPAND_TIME));
            yield return null;
        }

        this.transform.localScale = new Vector3(0f, 1f);

        t = 0f;
        while (t < EXPAND_TIME)
        {
            t += getRealDeltaTime();
            float tval = Mathf.SmoothStep(0f, 1f, t / EXPAND_TIME);
            this.transform.localScale = new Vector3(tval, 1f);
            this.textOverlay.transform.localScale = new Vector3(1f - tval, 1f - tval);
            this.portraitOverlay.transform.localScale = textOverlay.transform.localScale;
            yield return null;
        }

        textOverlay.gameObject.SetActive(false);
        portraitOverlay.gameObject.SetActive(false);

        expanding = false;
        this.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Reverses ExpandDialog: the overlays come back at full size, the width shrinks to 0, then a
    /// thin strip shrinks in height. Finally the object is disabled and closeAction runs.
    /// </summary>
    public IEnumerator ShrinkDialog()
    {
        expanding = true;

        textOverlay.gameObject.SetActive(true);
        portraitOverlay.gameObject.SetActive(true);
        textOverlay.transform.localScale = Vector3.one;
        portraitOverlay.transform.localScale = Vector3.one;
        float t = 0f;
        while (t < EXPAND_TIME)
        {
            t += getRealDeltaTime();
            float tval = Mathf.SmoothStep(1f, 0f, t / EXPAND_TIME);
            this.transform.localScale = new Vector3(tval, 1f);
            yield return null;
        }

        this.transform.localScale = new Vector3(0f, 1f);

        t = 0f;

        while (t < EXPAND_TIME)
        {
            t += getRealDeltaTime();
            this.transform.localScale = new Vector3(0.01f, Mathf.SmoothStep(1f, 0f, t / EXPAND_TIME));
            yield return null;
        }

        expanding = false;
        this.transform.localScale = Vector3.zero;
        this.gameObject.SetActive(false);

        if (closeAction != null)
        {
            closeAction();
        }
    }

    public void Show(string _portraitName, string _name, string _plannedText, OnDialogClose _closeAction = null, bool slowDown = false, 
        float post_dialog_delay = 1f, ActiveBgType aBgType = ActiveBgType.None, bool semiTransparent = true)
    {
        MusicHandler.currentHandler.PlayRandomizedAudio(possibleShowSounds, 1f, 1f, 0.5f);

        if (semiTransparent)
        {
            dialogBg.color = DEFAULT_DIALOG_COLOR;
        } else
        {
            dialogBg.color = Color.white;
        }

        // A dialog still on screen is replaced: its coroutines stop and its callback fires first.
        // closeAction is cleared before the call, so a callback that calls Show again finds
        // nothing left to run twice.
        if (this.gameObject.activeInHierarchy)
        {
            this.StopAllCoroutines();
            if (closeAction != null)
            {
                OnDialogClose tempClose = closeAction;
                closeAction = null;
                tempClose();
            }
        }
        // Example: post_dialog_delay 1 and dialogueDuration 1.5 give 4 seconds.
        secondsShown = post_dialog_delay + Session.getInstance().settings.dialogueDuration * 2;
        this.charDelay = defaultCharDelay;

        if (aBgType == ActiveBgType.Dying)
        {
            this.activeBg.gameObject.SetActive(true);
            this.activeFg.gameObject.SetActive(true);
        }
        else
        {
            this.activeBg.gameObject.SetActive(false);
            this.activeFg.gameObject.SetActive(false);
        }

        this.gameObject.SetActive(true);
        this.transform.localScale = Vector3.zero;
        StartCoroutine(ExpandDialog());

        activeSymbol = 0;
        plannedText = TranslationHandler.Translate(_plannedText);
        dialogText.text = "";
        charName.text = TranslationHandler.Translate(_name);
        closeAction = _closeAction;

        mascotImage.preserveAspect = true;

        timeShown = 0f;
        lastCharPostedTime = 0f;

        hasSlowDown = slowDown;

        // No break, so if names repeat the last match wins; with no match the previous sprite
        // stays.
        for (int i = 0; i < this.portraitList.Length; i++)
        {
            if (string.Compare(_portraitName, portraitList[i].portraitName)==0)
            {
                this.mascotImage.sprite = portraitList[i].sprite;
            }
        }

        // Without a slow-down the time scale is reset to 1, which also clears a slow-down left by
        // a replaced dialog whose coroutines were just stopped.
        if (slowDown)
        {
            slowDownRoutine = StartCoroutine(SlowDown());
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    /// <summary>
    /// Returns the first portrait with this name, or null if none matches.
    /// </summary>
    public Sprite getPortrait(string name)
    {
        for (int i = 0; i < this.portraitList.Length; i++)
        {
            if (string.Compare(name, portraitList[i].portraitName) == 0)
            {
                return this.portraitList[i].sprite;
            }
        }
        return null;
    }

    /// <summary>
    /// Real frame time, but 0 whenever timeScale is 0.1 or below, so dialogs run at normal speed
    /// under the 0.6 slow-down yet stop during a pause.
    /// </summary>
    public float getRealDeltaTime()
    {
        if (Time.timeScale > 0.1f)
        {
            return Time.unscaledDeltaTime;
        } else
        {
            return 0f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (expanding)
        {
            return;
        }

        if (activeSymbol < plannedText.Length)
        {
            lastCharPostedTime += getRealDeltaTime();

            // Catches up several characters in one frame. Example: a 0.06 s frame with a 0.025
            // delay reveals two characters and leaves 0.01.
            while (lastCharPostedTime > charDelay && activeSymbol < plannedText.Length)
            {
                if (plannedText[activeSymbol] == '$')
                {
                    // Subtracting 0.25 pushes the next character about a quarter second later.
                    lastCharPostedTime -= INTENTIONAL_DELAY;
                }
                else
                {
                    dialogText.text += plannedText[activeSymbol].ToString();
                    lastCharPostedTime -= charDelay;
                }
                activeSymbol++;
            }

        }
        else
        {
            timeShown += getRealDeltaTime();
            if (timeShown > secondsShown)
            {
                // Resetting the timer makes the close branch fire once rather than every frame
                // after the hold time.
                timeShown = 0f;

                if (hasSlowDown)
                {
                    StartCoroutine(SpeedUp());
                }
                else
                {
                    CloseWindow();
                }
            }
        }
    }

    /// <summary>
    /// Ends the slow-down, raises time scale smoothly from 0.6 to 1 over 0.5 real seconds, then closes.
    /// Like SlowDown, it leaves a pause (a time scale of 0.1 or below) in place and waits it out.
    /// </summary>
    public IEnumerator SpeedUp()
    {
        // Stops the ramp so that SlowDown and SpeedUp do not both write timeScale.
        StopCoroutine(slowDownRoutine);
        float t = 0f;
        while (t < 0.5)
        {
            if (Time.timeScale > 0.1f)
                Time.timeScale = Mathf.SmoothStep(SLOWDOWN_DURING_DIALOG, 1f, t / 0.5f);
            t += getRealDeltaTime();
            yield return null;
        }
        if (Time.timeScale > 0.1f)
            Time.timeScale = 1f;
        CloseWindow();
    }

    /// <summary>
    /// The ramp reaches 0.6 after 0.5 seconds because t is divided by 0.5, and it holds there until
    /// SLOW_DOWN_TIME ends or SpeedUp stops it. A pause is left in place; the ramp waits it out.
    /// </summary>
    public IEnumerator SlowDown()
    {
        float t = 0f;
        while (t < SLOW_DOWN_TIME)
        {
            if (Time.timeScale > 0.1f)
                Time.timeScale = Mathf.SmoothStep(1f, SLOWDOWN_DURING_DIALOG, t / 0.5f);
            t += getRealDeltaTime();
            yield return null;
        }
        if (Time.timeScale > 0.1f)
            Time.timeScale = SLOWDOWN_DURING_DIALOG;
    }

    public void CloseWindow()
    {
        StartCoroutine(ShrinkDialog());
    }

    public void CloseWindowInstantly()
    {
        // Unlike CloseWindow, this skips the animation and the close callback and leaves the time
        // scale unchanged.
        this.StopAllCoroutines();
        expanding = false;
        this.transform.localScale = Vector3.zero;
        this.gameObject.SetActive(false);
    }
}
