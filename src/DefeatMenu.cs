/*
 * Drives the defeat screen. Show scales the panel in and sets the boss and hero images depending
 * on whether the boss was reached. When the scaling ends it turns the menu on and calls
 * MoveIndicators, which animates unlock progress through AnimatedTextIncrease. It also starts a
 * coroutine that fills the progress bar and percentage text over two seconds. Restart and Quit
 * settle the score in the session according to difficulty mode, then load the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class DefeatMenu : MonoBehaviour
{
    public Image bossShipImage;
    public Image bossPositionImage;
    public Image heroPortrait;
    public Image heroPosition;
    public Text levelProgress;
    public Image barFill;

    public Color barFillColorBoss;
    public Color barFillColorNormal;

    public AnimatedTextIncrease unlockText;
    public AudioClip unlockBling;

    //time of movement of the hero indicator in the progress bar
    private const float INDICATOR_MOVEMENT_TIME = 2f;
    public GamepadMenu activeMenu;

    // Start is called before the first frame update

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Restart()
    {
        Session session = Session.getInstance();

        if (session.difficultyMode == Session.DIFFICULTY_MODE.EASY)
        {
            // In easy mode the score feeds unlock progress instead of being written down.
            session.AddToUnlockScore(session.currentScore);
        }
        else
        {
            session.WriteDownScore();
        }
        // Restarts at session.levelNum in easy mode and at level 0 otherwise; the last flag is
        // true only in easy mode.
        session.PrepareForGame(Session.getInstance().currentPlayerAmount, session.difficultyMode == Session.DIFFICULTY_MODE.EASY ? session.levelNum : 0, true, session.difficultyMode == Session.DIFFICULTY_MODE.EASY);
        MasterLevelManager.activeManager.LoadScene("BattleScene");
    }

    public void Quit()
    {
        if (Session.getInstance().difficultyMode != Session.DIFFICULTY_MODE.EASY)
        {
            // Easy-mode scores are not written on quit.
            Session.getInstance().WriteDownScore();
        }
        MasterLevelManager.activeManager.LoadScene("TitleScreen");
    }

    /// <summary>
    /// percentage is the share of the level covered. It is kept within 0 to 0.99 before animating,
    /// so the bar never shows full, nor less than empty while the extra waves of the harder modes
    /// keep wavesLeft above levelWaveAmount.
    /// </summary>
    public void Show(bool reachedBoss, Sprite bossImage, float percentage)
    {
        gameObject.SetActive(true);
        // Starts at zero scale so UIUtil.Rescale can grow it to full size over 0.25 s. activeMenu
        // stays off until that callback turns it on.
        transform.localScale = Vector3.zero;
        if (Session.getInstance().difficultyMode != Session.DIFFICULTY_MODE.EASY)
        {
            // Outside easy mode the run counts as over.
            Session.getInstance().gameInProgress = false;
        }
        activeMenu.TurnOff();
        // With the boss reached, the ship image shows the boss sprite and both position markers
        // hide. Otherwise the sprite goes on the position marker and the ship image hides.
        if (reachedBoss)
        {
            bossShipImage.sprite = bossImage;
            bossPositionImage.gameObject.SetActive(false);
            barFill.color = barFillColorBoss;
            heroPosition.gameObject.SetActive(false);
        }
        else
        {
            bossShipImage.gameObject.SetActive(false);
            bossPositionImage.sprite = bossImage;
            barFill.color = barFillColorNormal;
        }

        barFill.fillAmount = 0;
        // Frees and shows the mouse cursor for the menu.
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        StartCoroutine(UIUtil.Rescale(gameObject, Vector3.one, 0.25f, true, delegate
        {
            activeMenu.TurnOn();
            MoveIndicators(Mathf.Clamp(percentage, 0f, 0.99f), reachedBoss);
            return;
        }
        ));
    }

    //moves the hero indicator until it reaches the target location
    private IEnumerator MoveHeroIndicator(float target, bool reachedBoss)
    {
        float t = 0;

        while (t < INDICATOR_MOVEMENT_TIME)
        {
            t += Time.unscaledDeltaTime;

            // Eases from 0 to target over INDICATOR_MOVEMENT_TIME seconds of real time. SmoothStep
            // clamps its input, so a last step past the time still ends exactly on target.
            barFill.fillAmount = Mathf.SmoothStep(0, target, t / INDICATOR_MOVEMENT_TIME);
            if (reachedBoss)
            {
                // The percentage follows the same curve; with target 0.5, halfway through it shows
                // 25.
                levelProgress.text = string.Format(TranslationHandler.Translate("boss_defeated_x_percent"), Mathf.Round(Mathf.SmoothStep(0, target * 100, t / INDICATOR_MOVEMENT_TIME)));
            }
            else
            {
                levelProgress.text = string.Format(TranslationHandler.Translate("level_traversed_x_percent"), Mathf.Round(Mathf.SmoothStep(0, target * 100, t / INDICATOR_MOVEMENT_TIME)));
                (heroPosition.transform as RectTransform).anchoredPosition = new Vector3(Mathf.SmoothStep(0, target*159, t / INDICATOR_MOVEMENT_TIME), (heroPosition.transform as RectTransform).anchoredPosition.y);
            }
            yield return null;
        }
    }
    //start the movement of the progress bar
    public void MoveIndicators(float percentage, bool reachedBoss)
    {

        // UNLOCKABLE_AMOUNT means every unlockable is already earned.
        if (Session.getInstance().currentUnlockableType < UnlockableDescriptor.UNLOCKABLE_TYPE.UNLOCKABLE_AMOUNT)
        {
            // uType is the next unlockable, the one progress is shown toward.
            UnlockableDescriptor.UNLOCKABLE_TYPE uType = Session.getInstance().currentUnlockableType + 1;
            // SetValue(0, ...) resets the counter and stores a callback that runs when the
            // AddValue count below finishes. The callback shows the unlock message if score plus
            // accumulated exp reaches the threshold.
            unlockText.SetValue(0, delegate
            {
                if (Session.getInstance().currentScore + Session.getInstance().accumulatedUnlockExp >= UnlockableDescriptor.getNextUnlockableExp(Session.getInstance().currentUnlockableType))
                {
                    unlockText.text.text = string.Format(TranslationHandler.Translate("bonus_unlocked"), TranslationHandler.Translate(UnlockableDescriptor.UNLOCKABLE_DATA[(uType)].name));
                    StartCoroutine(UIUtil.ExpandText(unlockText.text, Color.yellow, Vector3.one * 2, 0.25f, 0.25f, true));
                    MusicHandler.currentHandler.PlayAudio(unlockBling);
                }
                return;
            }
            );
            // {X} becomes the unlockable's name and {Y} the exp it needs. What remains becomes the
            // counter's format string.
            string prefix = TranslationHandler.Translate("unlock_status").Replace("{X}", TranslationHandler.Translate(UnlockableDescriptor.UNLOCKABLE_DATA[uType].name));
            prefix = prefix.Replace("{Y}", UnlockableDescriptor.getNextUnlockableExp(Session.getInstance().currentUnlockableType).ToString());
            unlockText.SetPrefix(prefix, true);
            // Counts up to score plus accumulated exp, capped at the threshold; for example, 700
            // against 500 shows 500. The true passed to SetPrefix makes the count run on unscaled
            // time.
            unlockText.AddValue((int)Mathf.Min((Session.getInstance().currentScore + Session.getInstance().accumulatedUnlockExp), UnlockableDescriptor.getNextUnlockableExp(Session.getInstance().currentUnlockableType)));
        }
        else
        {
            unlockText.text.text = TranslationHandler.Translate("all_bonuses_unlocked");
        }
        // Runs alongside the unlock count, not after it.
        StartCoroutine(MoveHeroIndicator(percentage, reachedBoss));
    }
}   
