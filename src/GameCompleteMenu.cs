/*
 * Runs the end-of-game screen. Show marks the game finished, sets the result text, hides the fade
 * components and fades the background to black over 2 s. Next, FadeComponents waits one real-time
 * second, enables each component and fades it from black to its own color. The last component's
 * finished fade starts the unlock-progress count in MoveIndicators. Quit writes the score and
 * returns to the title scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCompleteMenu : MonoBehaviour
{
    public Image activeBg;
    public AnimatedTextIncrease unlockText;
    public AudioClip unlockBling;
    public Text resultText;

    public Graphic[] fadeComponents;



    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Quit()
    {
        // Unlike the defeat screen, the score is written whatever the difficulty.
        Session.getInstance().WriteDownScore();
        MasterLevelManager.activeManager.LoadScene("TitleScreen");
    }

    public void Show(string text)
    {
        Session.getInstance().gameInProgress = false;
        gameObject.SetActive(true);
        unlockText.gameObject.SetActive(false);
        resultText.text = text;

        activeBg.color = new Color(0,0,0,0);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        Color initialTextColor = resultText.color;
        for (int k = 0;k<fadeComponents.Length;k++)
        {
            fadeComponents[k].gameObject.SetActive(false);
        }


        StartCoroutine(UIUtil.FadeColor(activeBg, 2, activeBg.color, Color.black, true, delegate
        {
            StartCoroutine(FadeComponents());
            return;
        }
        ));
    }

    private IEnumerator FadeComponents()
    {
        // Real-time wait, so it also passes while timeScale is zero.
        yield return new WaitForSecondsRealtime(1);
        for(int k = 0;k< fadeComponents.Length; k++)
        {
            fadeComponents[k].gameObject.SetActive(true);
            // Only the last component's fade has a callback, so MoveIndicators runs once. All
            // fades start in the same frame and last 2 s. With an empty array it never runs.
            if (k== fadeComponents.Length-1)
            {
                // The target is the color the component holds before the fade begins.
                StartCoroutine(UIUtil.FadeColor(fadeComponents[k], 2, new Color(0,0,0), fadeComponents[k].color, true, delegate
                {
                    MoveIndicators();
                    return;
                }
                ));
            } else
            {
                StartCoroutine(UIUtil.FadeColor(fadeComponents[k], 2, new Color(0, 0, 0), fadeComponents[k].color, true, null
                ));
            }

            
        }
    }

    public void MoveIndicators()
    {

        if (Session.getInstance().currentUnlockableType < UnlockableDescriptor.UNLOCKABLE_TYPE.UNLOCKABLE_AMOUNT)
        {
            // uType is one past the current unlockable type.
            UnlockableDescriptor.UNLOCKABLE_TYPE uType = Session.getInstance().currentUnlockableType + 1;
            unlockText.SetValue(0, delegate
            {
                // Checks the uncapped sum, while the count below stops at the threshold.
                if (Session.getInstance().currentScore + Session.getInstance().accumulatedUnlockExp >= UnlockableDescriptor.getNextUnlockableExp(Session.getInstance().currentUnlockableType))
                {
                    unlockText.text.text = string.Format(TranslationHandler.Translate("bonus_unlocked"), TranslationHandler.Translate(UnlockableDescriptor.UNLOCKABLE_DATA[(uType)].name));
                    StartCoroutine(UIUtil.ExpandText(unlockText.text, Color.yellow, Vector3.one * 2, 0.25f, 0.25f, true));
                    MusicHandler.currentHandler.PlayAudio(unlockBling);
                }
                return;
            }
            );
            string prefix = TranslationHandler.Translate("unlock_status").Replace("{X}", TranslationHandler.Translate(UnlockableDescriptor.UNLOCKABLE_DATA[uType].name));
            prefix = prefix.Replace("{Y}", UnlockableDescriptor.getNextUnlockableExp(Session.getInstance().currentUnlockableType).ToString());
            unlockText.SetPrefix(prefix, true);
            // Counts to score plus accumulated exp, capped at the next threshold, on unscaled
            // time.
            unlockText.AddValue((int)Mathf.Min((Session.getInstance().currentScore + Session.getInstance().accumulatedUnlockExp), UnlockableDescriptor.getNextUnlockableExp(Session.getInstance().currentUnlockableType)));
        }
        else
        {
            unlockText.text.text = TranslationHandler.Translate("all_bonuses_unlocked");
        }
    }
}   
