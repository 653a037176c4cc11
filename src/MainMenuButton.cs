/*
 * Button subclass that enlarges its label to size 100 when selected and restores it to 72 when
 * deselected. In both cases it then runs the base Button handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenuButton : Button {

    public Text targetText;

    public override void OnSelect(BaseEventData eventData)
    {
        targetText.fontSize = 100;
        base.OnSelect(eventData);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        targetText.fontSize = 72;
        base.OnDeselect(eventData);
    }

}
