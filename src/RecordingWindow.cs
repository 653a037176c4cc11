/*
 * Two-step browser for recorded conversations between pairs of allies. In the top menu,
 * SelectFirstAlly previews an ally and ChooseFirstAlly confirms it, which opens the right menu
 * with partner buttons whose hearts show conversation progress. ChooseSecondAlly then shows the
 * unlocked conversations in pages of LINES_PER_PAGE, and NextPage cycles through them. Every
 * enable returns to the first step, and firstAlly is kept between visits, so the last choice is
 * reselected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecordingWindow : MonoBehaviour {

    public GamepadMultiRowMenu topCharMenu;
    public GamepadMultiRowMenu rightCharMenu;
    public Text descriptionText;
    public CharacterRelationButton[] characterButtons;
    public DialogBox db;
    private int firstAlly;
    private int secondAlly;


    /// <summary>
    /// Portrait key for each ally. Every partner index reached in ChooseFirstAlly needs an entry
    /// here, or the lookup throws.
    /// </summary>
    private static readonly Dictionary<AllyDescriptor.AType, string> DEFAULT_PORTRAITS = new Dictionary<AllyDescriptor.AType, string>() {
        {AllyDescriptor.AType.PLAYER, "robo_normal"},
        {AllyDescriptor.AType.ALLIGATOR_PRIEST, "priest_normal"},
        {AllyDescriptor.AType.GENTLEMAN_SNAKE, "snake_normal"},
        {AllyDescriptor.AType.HUMAN_VETERAN, "veteran_normal"},
        {AllyDescriptor.AType.OXELG_SAMURAI, "samurai_normal"},
        {AllyDescriptor.AType.OWL_BRUTE, "owl_normal"},
        {AllyDescriptor.AType.UNKILLABLE_GIRL, "girl_normal"}
    };

    private int page = 0;
    public const int LINES_PER_PAGE = 2;

    void OnEnable() {
        GoToAllyChoice();
    }

    /// <summary>
    /// Turns the right menu off before hiding it, then rearms the top menu. Each top button is
    /// reset to scale 1, which clears any enlarged highlight, before the remembered first ally is
    /// selected. The top buttons are indexed by ally number.
    /// </summary>
    public void GoToAllyChoice() {
        rightCharMenu.TurnOff();
        rightCharMenu.gameObject.SetActive(false);
        topCharMenu.TurnOn();
        for (int i = 0; i < topCharMenu.rows[0].buttons.Length; i++) {
            topCharMenu.rows[0].buttons[i].transform.localScale = Vector3.one;
        }
        topCharMenu.rows[0].buttons[firstAlly].Select();
        descriptionText.text = TranslationHandler.Translate("choose_ally_recordings");
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SelectFirstAlly(int idx) {
        if (Session.getInstance().isAllyUnlocked((AllyDescriptor.AType)idx)) {
            descriptionText.text = TranslationHandler.Translate("choose_ally_recordings") + "\n\n" +
                TranslationHandler.TranslateRichText(AllyDescriptor.GetRelevantDescription((AllyDescriptor.AType)idx, Session.getInstance().allyUnlockStatus[idx]));
        } else {
            descriptionText.text = TranslationHandler.Translate("choose_ally_recordings") + "\n\n" + TranslationHandler.Translate("character_unavailable");
        }
    }

    public void ChooseFirstAlly(int idx) {
        // A locked ally only shows a toast, so the window stays on the first step.
        if (Session.getInstance().allyUnlockStatus[idx] == AllyDescriptor.AllyUnlockStatus.LOCKED) {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("character_unavailable"), false, false);
            return;
        }
        topCharMenu.TurnOff();
        rightCharMenu.gameObject.SetActive(true);
        rightCharMenu.TurnOn();

        
        descriptionText.text = "";
        firstAlly = idx;

        // partnerIdx skips the value idx. With idx 2, buttons 0 to 3 get allies 0, 1, 3 and 4; the
        // array must hold exactly one fewer button than there are allies.
        for (int i = 0,  partnerIdx = 0; i < characterButtons.Length; i++) {
            if(partnerIdx == idx) {
                partnerIdx++;
            }
            // A heart fraction is progress divided by the pair's maximum level, read from
            // allyProgress[first][partner]. For example, 3 of 6 gives 0.5.
            int maxlevel = ConversationManager.getInstance().getMaxConversationLevel((AllyDescriptor.AType)firstAlly, (AllyDescriptor.AType)partnerIdx);
            characterButtons[i].SetAlly((AllyDescriptor.AType)partnerIdx, db, DEFAULT_PORTRAITS[(AllyDescriptor.AType)partnerIdx], ChooseSecondAlly, (float)Session.getInstance().allyProgress[idx][partnerIdx]/maxlevel);
            partnerIdx++;
        }
    }

    /// <summary>
    /// idx is the partner's ally number, passed back from CharacterRelationButton through the
    /// callback.
    /// </summary>
    public void ChooseSecondAlly(int idx) {
        page = 0;
        secondAlly = idx;
        descriptionText.text = Session.getInstance().allyProgress[firstAlly][secondAlly] + "";

        DrawCurrentPage();
    }

    public void AllySelect() {
       
    }

    /// <summary>
    /// Builds one page from LINES_PER_PAGE slots, where slot n = page*2+i. A slot below the pair's
    /// progress gets a red header "n/max", with max shown only once every conversation is known and
    /// "?" before that, followed by each translated line with "$" removed. A slot at or beyond the
    /// progress gets a talk-more or all-known note instead. For example, with progress 3, max 5 and
    /// page 1, slot 2 shows conversation "3/?" and slot 3 says talk_more.
    /// </summary>
    private void DrawCurrentPage() {
        string build = "";
        int maxConv = ConversationManager.getInstance().getMaxConversationLevel((AllyDescriptor.AType)firstAlly, (AllyDescriptor.AType)secondAlly);
        for(int i = 0; i < LINES_PER_PAGE; i++) {

            if(page*LINES_PER_PAGE+i < Session.getInstance().allyProgress[firstAlly][secondAlly]) {
                build += "<color=red>" + (page * LINES_PER_PAGE + i + 1) +"/"+ (maxConv == Session.getInstance().allyProgress[firstAlly][secondAlly] ? (maxConv + "") : "?") + ":</color>\n";

                ConversationManager.Converastion conv = ConversationManager.getInstance().getCharProgressionConversation((AllyDescriptor.AType)firstAlly, (AllyDescriptor.AType)secondAlly, page * LINES_PER_PAGE + i);
                foreach(ConversationManager.ConversationLine line in conv.lines) {
                    build += TranslationHandler.Translate(AllyDescriptor.getNameFromPortrait(line.portrait_name)) + ":" + TranslationHandler.Translate(line.language_key).Replace("$", "") + "\n";
                }
            } else {
                // The page count keeps the first slot of a page filled whenever progress is above
                // 0, so this branch runs only when there are no conversations at all.
                if (i == 0) build = TranslationHandler.Translate("no_conversations_talk_more");
                else {
                    if(page*LINES_PER_PAGE+i >= maxConv) {
                        build += "\n" + TranslationHandler.Translate("all_known");
                    } else {
                        build += "\n" + TranslationHandler.Translate("talk_more");
                    }
                }
            }
            build += "\n";
        }

        // The scroll hint appears only when there is more than one page. The page count rounds up,
        // so a progress of 5 gives (5+1)/2 = 3 pages.
        if (Session.getInstance().allyProgress[firstAlly][secondAlly] > LINES_PER_PAGE) {
            build += "\n<color=red>" + string.Format(TranslationHandler.Translate("press_key_to_scroll"), page + 1, Mathf.Max((Session.getInstance().allyProgress[firstAlly][secondAlly] + LINES_PER_PAGE - 1) / LINES_PER_PAGE, 1)) + "</color>";
        }
        

        descriptionText.text = build;
    }

    public void NextPage() {
        page++;
        // The pages wrap around. With progress 5, moving past page 2 goes back to page 0, and with
        // progress 0 the count is clamped to one page.
        int maxPage = Mathf.Max((Session.getInstance().allyProgress[firstAlly][secondAlly] + LINES_PER_PAGE - 1) / LINES_PER_PAGE, 1);
        if (page >= maxPage)
            page = 0;
        DrawCurrentPage();
    }
}
