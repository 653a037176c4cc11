/*
 * In Awake, shows one ally's unlock progress in a bar and a status sprite for its unlock tier, or
 * hides both when the ally is locked. The state is read only once, so later changes appear only
 * when the object is created again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainScreenCharacterStatusButton : MonoBehaviour {


    public AllyDescriptor.AType currentAlly;
    public Image progressBar;
    public Image statusImage;

    public Sprite charBasicUnlocked;
    public Sprite charMiddleUnlocked;
    public Sprite charFullyUnlocked;

    private static MainScreenCharacterStatusButton active = null;

    void Awake() {
        if (Session.getInstance().isAllyUnlocked(currentAlly)) {
            progressBar.fillAmount = Session.getInstance().getCharacterUnlockPercentage(currentAlly);

            // Any status other than these three leaves the sprite that was set in the scene.
            switch(Session.getInstance().allyUnlockStatus[(int)currentAlly]) {
                case AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC:
                    statusImage.sprite = charBasicUnlocked;
                    break;
                case AllyDescriptor.AllyUnlockStatus.KNOW_MORE:
                    statusImage.sprite = charMiddleUnlocked;
                    break;
                case AllyDescriptor.AllyUnlockStatus.KNOW_ALL:
                    statusImage.sprite = charFullyUnlocked;
                    break;
            }
        } else {
            statusImage.gameObject.SetActive(false);
            progressBar.transform.parent.gameObject.SetActive(false);
        }

    }

    // Use this for initialization
    void Start () {
		
	}

}
