using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings window over Session.settings. Every control calls Apply, which copies the controls into
/// the settings; the per-player controls edit the player shown in playerText. Close saves the
/// session and hands back to closeCall.
/// </summary>
public class SettingsPanel : MonoBehaviour
{
    public System.Action closeCall;

    public GamepadMenu menu;
    public Toggle musicOn, soundOn, screenshake, tutorial, acceleration, stickLimits, deathAnimation, dialogueSlowdown, accessibility;
    public Slider musicVolume, soundVolume, screenshakeAmount, vibration, dialogueDuration;
    public Text playerText;
    public GameObject languageButton;

    private int controlsPlayer;
    private bool refreshing;

    public void Open(bool fromTitle, int pNum = 0)
    {
        controlsPlayer = pNum;
        languageButton.SetActive(fromTitle);
        Refresh();
        gameObject.SetActive(true);
        // The menu passes to the opening player; toggling it reruns its enable logic, as
        // ModalQuestionPanel does.
        menu.pNum = pNum;
        menu.gameObject.SetActive(false);
        menu.gameObject.SetActive(true);
    }

    public void SwitchPlayer()
    {
        controlsPlayer = 1 - controlsPlayer;
        Refresh();
    }

    /// <summary>
    /// Sets the controls from the settings; Apply is held off meanwhile, so a half-set window is
    /// never copied back.
    /// </summary>
    private void Refresh()
    {
        Settings s = Session.getInstance().settings;
        refreshing = true;
        musicOn.isOn = s.musicOn;
        musicVolume.value = s.musicVolume;
        soundOn.isOn = s.soundOn;
        soundVolume.value = s.soundVolume;
        screenshake.isOn = s.screenshakeEnabled;
        screenshakeAmount.value = s.screenshakeAmount;
        tutorial.isOn = s.playTutorial;
        acceleration.isOn = s.controlAcceleration[controlsPlayer];
        stickLimits.isOn = s.gamepadStickLimitsMovement[controlsPlayer];
        vibration.value = s.vibrationAmount[controlsPlayer];
        dialogueDuration.value = s.dialogueDuration;
        dialogueSlowdown.isOn = s.dialogueSlowdown;
        deathAnimation.isOn = !s.skipDeathAnim;
        accessibility.isOn = s.accessibilityMode;
        refreshing = false;
        ShowValues(s);
    }

    public void Apply()
    {
        if (refreshing) return;
        Settings s = Session.getInstance().settings;
        s.musicOn = musicOn.isOn;
        s.musicVolume = musicVolume.value;
        s.soundOn = soundOn.isOn;
        s.soundVolume = soundVolume.value;
        s.screenshakeEnabled = screenshake.isOn;
        s.screenshakeAmount = screenshakeAmount.value;
        s.playTutorial = tutorial.isOn;
        s.controlAcceleration[controlsPlayer] = acceleration.isOn;
        s.gamepadStickLimitsMovement[controlsPlayer] = stickLimits.isOn;
        s.vibrationAmount[controlsPlayer] = vibration.value;
        s.dialogueDuration = (short)dialogueDuration.value;
        s.dialogueSlowdown = dialogueSlowdown.isOn;
        s.skipDeathAnim = !deathAnimation.isOn;
        s.accessibilityMode = accessibility.isOn;
        MusicHandler.RefreshMusicSounds();
        ShowValues(s);
    }

    // Each control's "Value" child shows its setting: on/off, a percentage or a number.
    private void ShowValues(Settings s)
    {
        playerText.text = string.Format(TranslationHandler.Translate("settings_controls_player"), controlsPlayer + 1);
        foreach (Toggle t in new Toggle[] { musicOn, soundOn, screenshake, tutorial, acceleration, stickLimits, deathAnimation, dialogueSlowdown, accessibility })
            SetValue(t, TranslationHandler.Translate(t.isOn ? "generic_enabled" : "generic_disabled"));
        foreach (Slider sl in new Slider[] { musicVolume, soundVolume, vibration })
            SetValue(sl, (sl.value * 100).ToString("F0") + "%");
        SetValue(screenshakeAmount, s.screenshakeEnabled ? (s.screenshakeAmount * 100).ToString("F0") + "%" : TranslationHandler.Translate(Settings.SCREEN_SHAKE_STR_OFF));
        SetValue(dialogueDuration, s.dialogueDuration.ToString());
    }

    private void SetValue(Selectable control, string value)
    {
        control.transform.Find("Value").GetComponent<Text>().text = value;
    }

    public void Close()
    {
        Session.getInstance().Save();
        gameObject.SetActive(false);
        if (closeCall != null)
        {
            closeCall();
        }
    }
}
