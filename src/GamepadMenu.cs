/*
 * Drives a vertical list of UI selectables from one player's Rewired input. Enabling the
 * component, or calling TurnOn, only arms the menu; the next Update makes it interactable and
 * places the indicator, so input is first read one frame later. Up and down move index through the
 * active buttons with wraparound, left and right step sliders, and the fire, pause and special
 * buttons click, toggle or invoke the assigned events. Mouse selection reports back through
 * SelectedByMouse, so the gamepad index follows the mouse.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rewired;

public class GamepadMenu : MonoBehaviour {

    // a simple UI that you can select with a gamepad.
    public int pNum;
    [HideInInspector]
    public bool interactable = false; // whether this menu is currently in use or not

    private bool turnOn;

    private Player inputHandler;

    public Selector selector;

    public Selectable[] buttons;
    private int index;
    public RectTransform selectionIndicator;

    public UnityEvent onPauseButton;
    public UnityEvent onBackButton;

    private bool axisBusyUp;
    private bool axisBusyDown;
    private float buttonPressDelay;
    private const float BUTTON_SENSITIVITY_DELAY = 0.25f;
    private const float SLIDER_SENSITIVITY_DELAY = 0.2f;

    /// <summary>
    /// Selects the current button through the event system, moves the indicator onto it and resizes
    /// the selector to the button's width.
    /// </summary>
    public void RepositionIndicator(bool playSound) {

        if (playSound) MusicHolder.instance.PlayButtonConfirm();
        buttons[index].Select();
        selectionIndicator.position = ((RectTransform)buttons[index].transform).position;
        selector.Adjust(((RectTransform)buttons[index].transform).rect.width);

    }
    
    void OnEnable() {
        interactable = false;
        turnOn = true;
        // The player is looked up on every enable, and Update needs it before reading any input.
        inputHandler = ReInput.players.GetPlayer(pNum);
        reposition = 2;
    }

    // Use this for initialization
    void Start () {
        
		
	}

    public void SetIndex(int newIndex) {
        index = newIndex;
        RepositionIndicator(false);
    }
    // Update is called once per frame
    int reposition = 2;
    void Update () {

        if (!interactable) {
            if (turnOn) {
                turnOn = false;
                interactable = true;
                RepositionIndicator(false);
            }
            return;
        }

        // buttonPressDelay throttles a held stick. After a vertical move, the next move waits 0.25
        // s; after a slider step, it waits 0.2 s. It counts down in unscaled time, so it keeps
        // working while the game is paused.
        buttonPressDelay -= Time.unscaledDeltaTime;
        if (buttonPressDelay <= 0.01f) {
            float vAxis = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis(pNum));
            // A positive vertical axis means up, which is toward a lower index.
            if (vAxis > 0.1f) {
                if (!axisBusyUp) {
                    // Skips inactive buttons and wraps at both ends. At least one button must be
                    // active and enabled, or this loop never stops.
                    do {
                        index--;
                        if (index < 0) index = buttons.Length - 1;
                    } while (!buttons[index].isActiveAndEnabled);
                    RepositionIndicator(true);
                }
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
            } else if (vAxis < -0.1f) {
                if (!axisBusyDown) {
                    do {
                        index++;
                        if (index >= buttons.Length) index = 0;
                    } while (!buttons[index].isActiveAndEnabled);
                    RepositionIndicator(true);
                }
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
            }

            // This check is separate from the vertical one, so both can act in the same tick. When
            // they do, the slider delay of 0.2 s replaces the 0.25 s delay.
            float hAxis = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis(pNum));
            if (hAxis > 0.1f) {
                if (buttons[index] is Slider) {
                    Slider slider = buttons[index] as Slider;
                    // A step is a tenth of the slider's range, or 1 for whole-number sliders. For
                    // example, a 0..50 float slider moves by 5.
                    float change = (slider.maxValue - slider.minValue) / 10;
                    if (slider.wholeNumbers) change = 1;
                    slider.value += change;
                }
                buttonPressDelay = SLIDER_SENSITIVITY_DELAY;
            } else if (hAxis < -0.1f) {
                if (buttons[index] is Slider) {
                    Slider slider = buttons[index] as Slider;
                    float change = (slider.maxValue - slider.minValue) / 10;
                    if (slider.wholeNumbers) change = 1;
                    slider.value -= change;
                }
                buttonPressDelay = SLIDER_SENSITIVITY_DELAY;
            }
        }

        if (interactable) {
            // Only one of fire, pause and special is handled per frame, in that order. Fire clicks
            // a Button or flips a Toggle, and does nothing for other selectable types.
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetFireButtonName(pNum))) {
                if (buttons[index] is Button) {
                    (buttons[index] as Button).onClick.Invoke();
                } else if (buttons[index] is Toggle) {
                    Toggle toggle = buttons[index] as Toggle;
                    toggle.isOn = !toggle.isOn;
                }
            } else if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName(pNum))) {
                if (onPauseButton != null) {
                    MusicHolder.instance.PlayButtonConfirm();
                    onPauseButton.Invoke();
                }
            } else if (inputHandler.GetButtonDown(PlayerInputAxes.GetSpecialButtonName(pNum))) {
                if (onBackButton!=null) {
                    MusicHolder.instance.PlayButtonConfirm();
                    onBackButton.Invoke();
                }
            }
        }
		
	}

    public void SelectedByMouse(int _index) {
        index = _index;
        RepositionIndicator(true);
    }

    public void TurnOn() {
        turnOn = true;
    }

    /// <summary>
    /// Stops input at once. A later TurnOn rearms the menu for the next Update.
    /// </summary>
    public void TurnOff() {
        turnOn = false;
        interactable = false;
    }

    /// <summary>
    /// A hidden button is skipped by up/down navigation, because isActiveAndEnabled becomes false.
    /// </summary>
    public void DisableButton(int buttonIdx) {
        buttons[buttonIdx].gameObject.SetActive(false);
    }
}
