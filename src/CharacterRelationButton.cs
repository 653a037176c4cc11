/*
 * Shows one ally portrait with a row of heart images filled to a progress fraction, and reports
 * its ally index through a callback when selected. SetAlly must be called first, because until
 * then the callback is null and OnSelect only rescales the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterRelationButton : MonoBehaviour {

    public delegate void OnAllySelect(int allyIdx);

    public int charIndex;
    public Image charImage;
    private OnAllySelect activeCallback;
    public Image[] heartFills;

    public void OnSelect() {
        transform.localScale = Vector3.one * 1.2f;
        if (activeCallback != null) {
            activeCallback(charIndex);
        }
    }

    public void SetAlly(AllyDescriptor.AType aType, DialogBox db, string portraitName, OnAllySelect _onAllySelect, float heartFillPercentage) {
        activeCallback = _onAllySelect;
        charImage.sprite = db.getPortrait(portraitName);
        charIndex = (int)aType;

        // A locked ally is drawn as a black silhouette, and its hearts are hidden.
        if (Session.getInstance().allyUnlockStatus[(int)aType] == AllyDescriptor.AllyUnlockStatus.LOCKED) {
            charImage.color = Color.black;
            for (int i = 0; i < heartFills.Length; i++) {
                heartFills[i].gameObject.SetActive(false);
            }
        } else {
            charImage.color = Color.white;
            // Each heart covers an equal slice of 0..1. With 4 hearts and 0.6, hearts 0 and 1 are
            // full, heart 2 gets (0.6 - 0.5) / 0.25 = 0.4, and heart 3 is empty.
            float heartFillStep = 1f / heartFills.Length;
            for (int i = 0; i < heartFills.Length; i++) {
                heartFills[i].gameObject.SetActive(true);
                if (heartFillPercentage > (i + 1) / (float)heartFills.Length) {
                    heartFills[i].fillAmount = 1;
                } else if (heartFillPercentage > heartFillStep * i) {
                    heartFills[i].fillAmount = (heartFillPercentage - heartFillStep * i) / (float)heartFillStep;
                } else {
                    heartFills[i].fillAmount = 0;
                }
            }
        }
    }

    public void OnDeselect() {
        transform.localScale = Vector3.one;
    }
}
