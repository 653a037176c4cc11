/*
 * Pause screen. Each time it is enabled it lists the bonuses each player picked. ConfirmExit asks
 * through the modal panel before saving and returning to the title scene. OpenSettings hides this
 * menu and hands the settings panel a close call. While the modal panel or the settings are open
 * the menu is not interactable; TurnOn brings it back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

	public class PauseMenu : MonoBehaviour
	{

    public GamepadMenu activeMenu;
    public SettingsPanel activeSettings;

    public UnityEngine.UI.Text p1BonusList;
    public UnityEngine.UI.Text p2BonusList;

    void FormatBonusList(UnityEngine.UI.Text activeText, int pnum, List<PickupDescriptor.PICKUP_TYPE> pickups)
    {
        if (pickups.Count > 0)
        {
            activeText.gameObject.SetActive(true);
            // Red rich-text header; pnum + 1 makes player index 0 read as player 1.
            string completeString = "<color=red>"+string.Format(TranslationHandler.Translate("player_bonus_desc"), pnum + 1) +"</color>\n";
            for (int i = 0;i < pickups.Count; i++)
            {
                // Each pickup type is looked up in BONUS_LIST and its translated name goes on its
                // own line.
                completeString += TranslationHandler.Translate(PickupDescriptor.BONUS_LIST[pickups[i]].name) + "\n";
            }
            activeText.text = completeString;
        } else
        {
            activeText.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        Session session = Session.getInstance();
        FormatBonusList(p1BonusList, 0, session.players[0].selectedPickups);
        // Player one is always listed; the second list appears only with more than one player.
        if (session.currentPlayerAmount > 1)
        {
            FormatBonusList(p2BonusList, 1, session.players[1].selectedPickups);
        } else
        {
            p2BonusList.gameObject.SetActive(false);
        }
    }

    public void ConfirmExit()
    {
        activeMenu.interactable = false;
        // The labels go in swapped order: the first button shows "choice_no" and resumes, the
        // second shows "choice_yes" and saves and quits.
        ModalQuestionPanel.currentBox.Show(TranslationHandler.Translate("quit_to_main_confirm"), TranslationHandler.Translate("choice_no"), TranslationHandler.Translate("choice_yes"),
            delegate () {
                activeMenu.TurnOn();
            },
            delegate ()
            {
                Session.getInstance().Save(false);
                MasterLevelManager.activeManager.LoadScene("TitleScreen");
            }, activeMenu.pNum);
    }

    public void OpenSettings()
    {
        activeSettings.gameObject.SetActive(true);
        activeSettings.Open(false, activeMenu.pNum);
        activeSettings.closeCall = CloseSettings;
        // Scaling to zero hides the menu but keeps it active, so OnEnable does not rerun when
        // settings close.
        this.transform.localScale = Vector3.zero;
        activeMenu.interactable = false;
    }

    public void CloseSettings()
    {
        this.transform.localScale = Vector3.one;
        activeMenu.TurnOn();
    }
}
