/*
 * Tells its parent grid menu which cell this button occupies when it is selected, so the gamepad
 * indices follow mouse selection.
 */
using UnityEngine;

public class GamepadMultirowMenuButton : MonoBehaviour {

    public int indexX;
    public int indexY;
    public GamepadMultiRowMenu parentMenu;

    public void OnSelected() {
        parentMenu.SelectedByMouse(indexX, indexY);
    }

}
