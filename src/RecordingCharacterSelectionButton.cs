/*
 * Marks the chosen button in a grid menu by scaling it to 1.2. A static field shared by all
 * instances keeps only one button enlarged at a time. The ally comes from the column index of the
 * GamepadMultirowMenuButton on the same object, which must be present. A locked ally is shown
 * black, with no progress bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RecordingCharacterSelectionButton : MonoBehaviour, IPointerDownHandler {

    public Image progressBar;
    public Image mainImage;

    private static RecordingCharacterSelectionButton active = null;

    void Awake() {
        AllyDescriptor.AType selAlly = (AllyDescriptor.AType)GetComponent<GamepadMultirowMenuButton>().indexX;
        if (Session.getInstance().isAllyUnlocked(selAlly)) {
            progressBar.fillAmount = Session.getInstance().getCharacterUnlockPercentage(selAlly);
        } else {
            mainImage.color = Color.black;
            progressBar.transform.parent.gameObject.SetActive(false);
        }

    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Gamepad selection enlarges this button and shrinks the previous one only while the parent
    /// menu is interactable.
    /// </summary>
    public void OnSelect() {
        if (GetComponent<GamepadMultirowMenuButton>().parentMenu.interactable) {
            transform.localScale = Vector3.one * 1.2f;
            if (active != null)
                active.Deselect(false);
            active = this;
        }
    }

    public void Deselect(bool force) {
        // force bypasses the interactable check. Pointer presses use it, so the previous button
        // shrinks even while the menu is not interactable.
        if (force || GetComponent<GamepadMultirowMenuButton>().parentMenu.interactable) {
            transform.localScale = Vector3.one;
        }
    }

    public void OnDeselect() {
        
    }

    public void OnPointerDown(PointerEventData eventData) {
        transform.localScale = Vector3.one * 1.2f;
        if (active != null)
            active.Deselect(true);
        active = this;
    }
}
