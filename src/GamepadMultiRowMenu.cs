/*
 * Grid version of the gamepad menu: rows of selectables, navigated by a column index and a row
 * index. It uses the same handshake, where enabling or TurnOn arms the menu and the next Update
 * makes it interactable. For the first two Updates after enabling, it also reselects the current
 * cell. Vertical moves change rows and clamp the column to the new row's length, horizontal moves
 * wrap within a row, and the extra pickup and formation-switch buttons invoke their own events.
 * TurnOn and TurnOff also show or hide the indicator.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rewired;
using System;

public class GamepadMultiRowMenu : MonoBehaviour {

    // a simple UI that you can select with a gamepad.
    public int pNum;
    [HideInInspector]
    public bool interactable = false; // whether this menu is currently in use or not

    [HideInInspector]
    public bool turnOn;
    [Serializable]
    public class ButtonRow
    {
        public Selectable[] buttons;
    }

    private Player inputHandler;

    public Text title;
    public ButtonRow[] rows;
    private int indexX;
    private int indexY;
    public RectTransform selectionIndicator;
    public bool hideIndicatorOnDisable = true;
    public bool resetChoiceOnEnable = true;
    public UnityEvent onPauseButton;
    public UnityEvent onBackButton;
    public UnityEvent onPickupButton;
    public UnityEvent onFormationSwitchButton;
    private enum AXIS_ID {
        RIGHT,
        LEFT,
        UP, 
        DOWN,
        NONE
    }

    private float buttonPressDelay;
    private const float BUTTON_SENSITIVITY_DELAY = 0.25f;
    private const float SLIDER_SENSITIVITY_DELAY = 0.2f;

    /// <summary>
    /// The indicator is optional and must carry a Selector component. It is sized from the button's
    /// sizeDelta.x, not from its rect width.
    /// </summary>
    private void RepositionIndicator() {
        rows[indexY].buttons[indexX].Select();

        if (selectionIndicator != null) {
            selectionIndicator.GetComponent<Selector>().Adjust(((RectTransform)rows[indexY].buttons[indexX].transform).sizeDelta.x);
            selectionIndicator.position = ((RectTransform)rows[indexY].buttons[indexX].transform).position;
        }
    }

    void OnEnable() {
        interactable = false;
        turnOn = true;
        inputHandler = ReInput.players.GetPlayer(pNum);
        reposition = 2;
    }

    // Use this for initialization
    void Start() {


    }

    // Update is called once per frame
    int reposition = 2;
    void Update() {


        // This runs before the interactable check. For two frames after OnEnable, it reselects the
        // current cell even while the menu is still arming.
        if (reposition > 0) {
            RepositionIndicator();
            reposition--;
        }
        if (!interactable) {
            if (turnOn) {
                turnOn = false;
                interactable = true;
                RepositionIndicator();
            }
            return;
        }

        buttonPressDelay -= Time.unscaledDeltaTime;
        if (buttonPressDelay <= 0.01f) {

            float vAxis = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis(pNum));
            float hAxis = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis(pNum));
            // The else-if chain handles one direction per tick, and vertical input wins over
            // horizontal.
            if (vAxis > 0.1f) {
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
                indexY--;
                if (indexY < 0) indexY = rows.Length - 1;
                // Moving from column 3 to a row with 2 buttons puts indexX on 1. Every row needs
                // at least one button, or indexX becomes -1.
                if (rows[indexY].buttons.Length <= indexX) indexX = rows[indexY].buttons.Length - 1; 
                RepositionIndicator();
            } else if (vAxis < -0.1f) {
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
                indexY++;
                if (indexY >= rows.Length) indexY = 0;
                if (rows[indexY].buttons.Length <= indexX) indexX = rows[indexY].buttons.Length - 1;
                RepositionIndicator();
            } else if (hAxis > 0.1f) {
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
                indexX++;
                // Horizontal moves wrap within the current row only. The row index does not
                // change.
                if (indexX >= rows[indexY].buttons.Length) indexX = 0;
                RepositionIndicator();
            } else if (hAxis < -0.1f) {
                buttonPressDelay = BUTTON_SENSITIVITY_DELAY;
                indexX--;
                if (indexX < 0) indexX = rows[indexY].buttons.Length - 1;
                RepositionIndicator();
            }
        }

        if (interactable) {
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetFireButtonName(pNum))) {
                // The selected cell is treated as a Button. When it is not interactable, the
                // cancel sound plays instead of the click.
                if ((rows[indexY].buttons[indexX] as Button).interactable) {
                    (rows[indexY].buttons[indexX] as Button).onClick.Invoke();
                } else {
                    MusicHolder.instance.PlayButtonCancel();
                }
            } else if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName(pNum))) {
                if (onPauseButton != null) {
                    MusicHolder.instance.PlayButtonConfirm();
                    onPauseButton.Invoke();
                }
            } else if (inputHandler.GetButtonDown(PlayerInputAxes.GetSpecialButtonName(pNum))) {
                if (onBackButton != null) {
                    MusicHolder.instance.PlayButtonConfirm();
                    onBackButton.Invoke();
                }
            } else if (inputHandler.GetButtonDown(PlayerInputAxes.GetPickupButton(pNum))) {
                if (onPickupButton != null) {
                    MusicHolder.instance.PlayButtonConfirm();
                    onPickupButton.Invoke();
                }
            } else if (inputHandler.GetButtonDown(PlayerInputAxes.GetFormationChangeButton(pNum))) {
                if(onFormationSwitchButton!=null) {
                    MusicHolder.instance.PlayButtonConfirm();
                    onFormationSwitchButton.Invoke();
                }
            }
        }

    }

    public void SelectedByMouse(int _indexX, int _indexY) {
        indexX = _indexX;
        indexY = _indexY;
        RepositionIndicator();
    }

    /// <summary>
    /// Shows the indicator and, if resetChoiceOnEnable is set, returns to the top-left cell. Input
    /// resumes on the next Update.
    /// </summary>
    public void TurnOn() {
        turnOn = true;
        if (selectionIndicator!=null) selectionIndicator.gameObject.SetActive(true);
        if(resetChoiceOnEnable) {
            indexX = 0;
            indexY = 0;
        }
    }

    /// <summary>
    /// Stops input at once. The indicator is hidden only when hideIndicatorOnDisable is set.
    /// </summary>
    public void TurnOff() {
        turnOn = false;
        interactable = false;
        if (hideIndicatorOnDisable && selectionIndicator != null) selectionIndicator.gameObject.SetActive(false);
    }
}
