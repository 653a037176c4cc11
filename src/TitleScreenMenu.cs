/*
 * Runs the title screen of a Unity game. It switches between the main, language, credits,
 * leaderboard, settings and recording panels, and walks one or two players through difficulty,
 * ship and ally choice before loading the battle scene. A private MenuMode value records which
 * step is on screen. GoBack reads it to undo one step, and the advance methods read it to decide
 * whether the next screen belongs to player one or player two. Every choice is written into the
 * shared Session singleton, which also supplies unlock counts, in-use checks and whether a run
 * already exists. Rewired keyboard maps are switched between the single-player and co-op layouts,
 * and StartBattle hands off to either a short fade or the tutorial intro before the scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;

/// <summary>
/// Methods marked public here are not called from within this class, so they are reached from
/// outside it, for example by UI buttons. Every flow that starts a battle from this class goes
/// through StartBattle.
/// </summary>
public class TitleScreenMenu : MonoBehaviour
{
    /// <summary>
    /// hiddenCursor stays true until the mouse moves far enough from initialMousePos.
    /// leaderboardPopulated makes sure the leaderboard rows are instantiated only once per scene
    /// load.
    /// </summary>
    private bool hiddenCursor = true, leaderboardPopulated = false;
    /// <summary>
    /// Captured in Awake and compared each frame in Update.
    /// </summary>
    Vector3 initialMousePos = Vector3.zero;

    public Text loadingText;
    public Sprite[] introSprites;
    public Image introImage;
    public Image introFade;
    public Image fullScreenBlocker;
    public AudioClip openDoor;
    public AudioClip powerUp;
    public AudioClip tutorialStart;
    public GameObject difficultyMenu;
    public GameObject leaderboardMenu;
    public GameObject creditsMenu;
    public GameObject mainMenu;
    public GameObject languageMenu;
    /// <summary>
    /// Shown by SelectShip only while the highlighted ship still needs medal parts.
    /// </summary>
    public GameObject shipUnlockStatus;
    public Image medalImage;
    public Text medalText;
    /// <summary>
    /// Only its medalSprites array is read here, indexed by ship type value minus three.
    /// </summary>
    public MedalPickup medalForReference;
    public GameObject lbTextPrefab;
    /// <summary>
    /// A single menu serves both players. Its pNum field selects which player's input drives it and
    /// is switched between 0 and 1 as the flow moves between players.
    /// </summary>
    public GamepadMultiRowMenu shipSelectionMenu;
    public DescriptionWindow shipDescriptionWindow;
    public GamepadMultiRowMenu charSelectionMenu;
    public DescriptionWindow charDescriptionWindow;
    public GameObject unlockWindow;
    public GamepadMenu unlockMenu;
    public RecordingWindow recordingsWindow;
    public SettingsPanel settings;
    /// <summary>
    /// Counts down from 2, so the main menu indicator is repositioned in the first two Update calls
    /// only.
    /// </summary>
    int reposition = 2;

    /// <summary>
    /// Tint for buttons whose ship or ally is already taken by a player.
    /// </summary>
    public Color selectedColor = new Color(0.165f, 0.753f, 0.843f);

    public Text modeDescription;

    /// <summary>
    /// Plain SHIP_CHOICE and CHAR_CHOICE are the single-player steps. The _P1 and _P2 variants are
    /// the co-op steps for each player.
    /// </summary>
    enum MenuMode
    {
        TITLE_MENU,
        LEADERBOARDS,
        DIFFICULTY_MODE_CHOICE,
        SHIP_CHOICE,
        SHIP_CHOICE_P1,
        SHIP_CHOICE_P2,
        CHAR_CHOICE,
        CHAR_CHOICE_P1,
        CHAR_CHOICE_P2,
        CREDITS,
        PERMANENT_UNLOCK_STATUS
    }
    Player inputHandler;
    MenuMode currentMenuMode = MenuMode.TITLE_MENU;

    Session session;
    /// <summary>
    /// Indices into the main menu's GamepadMenu buttons. Awake selects QUIT_BUTTON_INDEX + 1 = 6,
    /// which is CONTINUE_BUTTON_INDEX, so the cursor starts on Continue when a run exists.
    /// </summary>
    const int CONTINUE_BUTTON_INDEX = 6;
    const int QUIT_BUTTON_INDEX = 5;

    /// <summary>
    /// Layout ids passed to LoadMap: 0 for one player, and 1 and 2 for the two co-op players.
    /// </summary>
    const int SINGLE_PLAYER_KEYBOARD_LAYOUT_ID = 0;
    const int COOP_P1_KEYBOARD_LAYOUT_ID = 1;
    const int COOP_P2_KEYBOARD_LAYOUT_ID = 2;

    /// <summary>
    /// startingBattle makes StartBattle run only once, even if confirm is pressed again during the
    /// fade. introRunning does the same for the tutorial animation.
    /// </summary>
    bool startingBattle = false;
    bool introRunning = false;

    /// <summary>
    /// Builds a file name from the player id, map name and map id. For example, player 0 with map
    /// "Default" and id 3 gives "keyboard0_Default_3.xml". LoadAllMaps and SaveAllMaps both use
    /// this name, so files written by one are found by the other.
    /// </summary>
    private string getMapName(ControllerMap map)
    {
        return "keyboard" + map.playerId + "_" + map.name + "_" + map.id + ".xml";
    }
    /// <summary>
    /// For each Rewired player, reads the XML files whose names match that player's current
    /// keyboard maps, then replaces the keyboard maps with their contents. Returns true if at least
    /// one file was read.
    /// </summary>
    private bool LoadAllMaps()
    {
        bool loadAny = false;
        IList<Player> players = ReInput.players.AllPlayers;

        for (int i = 0; i < players.Count; i++)
        {
            var player = players[i];
            // The save data is used only to enumerate the player's keyboard maps and derive their
            // file names.
            PlayerSaveData data = player.GetSaveData(false);

            List<string> mapXmls = new List<string>();
            foreach (var saveData in data.keyboardMapSaveData)
            {
                // Maps without a file are skipped, so a player with no saved files keeps the maps
                // it already has.
                if (File.Exists(Application.persistentDataPath + "/" + getMapName(saveData.map)))
                {
                    try
                    {
                        using (StreamReader reader = new StreamReader(Application.persistentDataPath + "/" + getMapName(saveData.map)))
                        {
                            var text = reader.ReadToEnd();
                            mapXmls.Add(text);
                            loadAny = true;
                        }
                    }
                    catch (XmlException ex)
                    {
                    }
                }
            }
            // Existing keyboard maps are cleared only when there is at least one loaded map to
            // replace them.
            if (mapXmls.Count > 0)
            {
                player.controllers.maps.ClearMaps(ControllerType.Keyboard, false);
            }
            // Adds the loaded XML maps to keyboard controller id 0.
            player.controllers.maps.AddMapsFromXml(ControllerType.Keyboard, 0, mapXmls);

        }
        return loadAny;
    }

    /// <summary>
    /// Writes every player's keyboard maps to the file names that LoadAllMaps reads, as indented
    /// UTF-16 XML, overwriting any earlier file.
    /// </summary>
    void SaveAllMaps()
    {


        IList<Player> players = ReInput.players.AllPlayers;
        for (int i = 0; i < players.Count; i++)
        {
            var player = players[i];
            PlayerSaveData data = player.GetSaveData(false);

            foreach (var saveData in data.keyboardMapSaveData)
            {

                Debug.Log("Saving map" + getMapName(saveData.map));
                MemoryStream mStream = new MemoryStream();
                XmlTextWriter xtWriter = new XmlTextWriter(Application.persistentDataPath + "/" + getMapName(saveData.map), Encoding.Unicode);
                XmlDocument doc = new XmlDocument();
                try
                {
                    // The map's XML string is parsed into an XmlDocument so it can be written back
                    // out with indentation.
                    doc.LoadXml(saveData.map.ToXmlString());

                    xtWriter.Formatting = Formatting.Indented;
                    doc.WriteContentTo(xtWriter);
                    xtWriter.Flush();
                    mStream.Flush();
                    mStream.Position = 0;
                }
                catch (XmlException ex)
                {
                }
                finally
                {
                    // Runs on every path, including an XmlException from LoadXml, so the file
                    // handle is always released.
                    xtWriter.Close();
                }
            }
        }
    }

    /// <summary>
    /// Mouse maps for player 0 stay disabled until StartBattle re-enables them. timeScale is reset
    /// to 1 so the WaitForSeconds and Time.deltaTime loops in the coroutines run at normal speed.
    /// </summary>
    void Awake()
    {
        ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(false, ControllerType.Mouse, "Default", "Default");
        Time.timeScale = 1f;
        Cursor.visible = false;

        // Stored so Update can reveal the cursor only after the mouse has actually moved.
        initialMousePos = Input.mousePosition;
        Debug.Log("Initial mouse pos?" + initialMousePos);


        inputHandler = ReInput.players.GetPlayer(0);
        session = Session.getInstance();
        // When a saved run exists, the cursor starts on Continue. Otherwise the Continue button is
        // made non-interactable.
        if (session.gameInProgress)
        {
            mainMenu.GetComponent<GamepadMenu>().SetIndex(QUIT_BUTTON_INDEX + 1);
        }
        else
        {
            mainMenu.GetComponent<GamepadMenu>().buttons[CONTINUE_BUTTON_INDEX].gameObject.GetComponent<Selectable>().interactable = false;
        }

        // NOT_SELECTED means no language has been picked yet, so the language menu replaces the main menu
        // on first launch.
        if (session.settings.currentLanguage == Settings.SupportedLanguage.NOT_SELECTED)
        {

            mainMenu.gameObject.SetActive(false);
            languageMenu.gameObject.SetActive(true);


        }
        
    }

    /// <summary>
    /// Starts the main menu theme at full volume.
    /// </summary>
    void Start()
    {
        MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.mainMenuTheme, 1f);
    }
    /// <summary>
    /// Goes straight to the battle, skipping difficulty, ship and ally choice. Without a run it
    /// only shows a toast.
    /// </summary>
    public void ContinueGame()
    {
        if (!session.gameInProgress)
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_run_in_progress"));
            return;
        }
        StartBattle();
    }

    /// <summary>
    /// Used as the "no" callback of the overwrite question. It only re-activates the main menu.
    /// </summary>
    public void BackToMain()
    {
        mainMenu.gameObject.SetActive(true);
    }
    /// <summary>
    /// With a run in progress, hides the main menu and asks before overwriting. "Yes" continues
    /// into a new game, and "no" returns through BackToMain.
    /// </summary>
    public void StartSinglePlayer()
    {
        if (session.gameInProgress)
        {
            mainMenu.gameObject.SetActive(false);
            ModalQuestionPanel.currentBox.Show(TranslationHandler.Translate("start_new_game_has_save"), TranslationHandler.Translate("choice_yes"), TranslationHandler.Translate("choice_no"), ProceedToNewSinglePlayerGame, BackToMain);
        }
        else
        {
            ProceedToNewSinglePlayerGame();
        }

    }

    /// <summary>
    /// Disables the CoopP1 keyboard maps, loads layout 0 and enables the Default category, then
    /// prepares the session for one player. GoBack also calls this to undo a co-op setup.
    /// </summary>
    private void enableSingleplayerControls()
    {
        ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(false, ControllerType.Keyboard, "Default", "CoopP1");
        ReInput.players.GetPlayer(0).controllers.maps.LoadMap(ControllerType.Keyboard, 0, 0, SINGLE_PLAYER_KEYBOARD_LAYOUT_ID);

        ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Default", "Default");
        session.PrepareForGame(1, 0);

    }
    private void ProceedToNewSinglePlayerGame()
    {
        enableSingleplayerControls();
        advanceToDifficulty();

    }

    /// <summary>
    /// Bound to F3 in Update. Gives player 1 the first joystick of player 0, and the true argument
    /// removes that joystick from its other players.
    /// </summary>
    private void RearrangeGamepad()
    {

        ReInput.players.GetPlayer(1).controllers.AddController(ReInput.players.GetPlayer(0).controllers.GetController(ControllerType.Joystick, 0), true);



    }

    /// <summary>
    /// The order matters: player 0's single-player maps are disabled first, then layouts 1 and 2
    /// are loaded, then each player's co-op category is enabled. Otherwise both keyboard layouts
    /// could stay active for player 0.
    /// </summary>
    private void ProceedToCoopGame()
    {
        ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(false, ControllerType.Keyboard, "Default", "Default");
        ReInput.players.GetPlayer(0).controllers.maps.LoadMap(ControllerType.Keyboard, 0, 0, COOP_P1_KEYBOARD_LAYOUT_ID);
        ReInput.players.GetPlayer(1).controllers.maps.LoadMap(ControllerType.Keyboard, 0, 0, COOP_P2_KEYBOARD_LAYOUT_ID);

        ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Default", "CoopP1");
        ReInput.players.GetPlayer(1).controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Default", "CoopP2");

        session.PrepareForGame(2, 0);
        advanceToDifficulty();

    }
    /// <summary>
    /// Delegates to InitCoop.
    /// </summary>
    public void StartCoop()
    {
        InitCoop();
    }
    /// <summary>
    /// Mirrors StartSinglePlayer, but its "yes" callback sets up co-op controls.
    /// </summary>
    private void InitCoop()
    {
        if (session.gameInProgress)
        {
            mainMenu.gameObject.SetActive(false);
            ModalQuestionPanel.currentBox.Show(TranslationHandler.Translate("start_new_game_has_save"), TranslationHandler.Translate("choice_yes"), TranslationHandler.Translate("choice_no"), ProceedToCoopGame, BackToMain);
        }
        else
        {
            ProceedToCoopGame();
        }

    }

    /// <summary>
    /// Plays the confirm sound and swaps the main menu for the difficulty menu. The player count
    /// must already be set in the session, because later steps branch on it.
    /// </summary>
    private void advanceToDifficulty()
    {
        MusicHolder.instance.PlayButtonConfirm();
        currentMenuMode = MenuMode.DIFFICULTY_MODE_CHOICE;

        mainMenu.gameObject.SetActive(false);
        difficultyMenu.gameObject.SetActive(true);

    }

    /// <summary>
    /// Swaps the main menu for the credits. GoBack's CREDITS case reverses this.
    /// </summary>
    public void OpenCredits()
    {
        currentMenuMode = MenuMode.CREDITS;
        mainMenu.gameObject.SetActive(false);
        creditsMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rows are built only on the first visit. The session leaderboard must hold at least
    /// MAX_RECORDS records. Each row sits 220 below its anchor and then steps down by its own
    /// height plus 10. For example, with a height of 30, the rows land at -220, -260 and -300.
    /// </summary>
    public void OpenLeaderboards()
    {
        currentMenuMode = MenuMode.LEADERBOARDS;
        mainMenu.gameObject.SetActive(false);
        leaderboardMenu.gameObject.SetActive(true);
        if (!leaderboardPopulated)
        {
            const int ROWS = Leaderboard.MAX_RECORDS;
            for (int i = 0; i < ROWS; i++)
            {
                // The row prefab must have a child named "ScoreValue" that carries a Text for the
                // score.
                var t = Object.Instantiate(lbTextPrefab, leaderboardMenu.transform).GetComponent<Text>();
                t.rectTransform.anchoredPosition = new Vector3(t.rectTransform.anchoredPosition.x, -220f - i * (t.rectTransform.sizeDelta.y + 10f));
                t.text = session.leaderboard.records[i].description;
                t.transform.Find("ScoreValue").GetComponent<Text>().text = session.leaderboard.records[i].score.ToString();
            }
            leaderboardPopulated = true;
        }

    }


    /// <summary>
    /// The cursor and the full-screen blocker stay hidden until the mouse is more than 10 units
    /// from where it was at Awake. A stationary mouse therefore never reveals them.
    /// </summary>
    public void Update()
    {
        if (hiddenCursor && Vector3.Distance(Input.mousePosition, initialMousePos) > 10f)
        {
            hiddenCursor = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            fullScreenBlocker.gameObject.SetActive(false);
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            RearrangeGamepad();
        }

        if (reposition > 0)
        {
            mainMenu.GetComponent<GamepadMenu>().RepositionIndicator(false);
            reposition--;
        }
    }

    /// <summary>
    /// Undoes one step based on currentMenuMode. Modes without a case, such as TITLE_MENU, do
    /// nothing.
    /// </summary>
    public void GoBack()
    {
        switch (currentMenuMode)
        {
            case MenuMode.LEADERBOARDS:
                currentMenuMode = MenuMode.TITLE_MENU;
                modeDescription.text = "";
                mainMenu.gameObject.SetActive(true);
                leaderboardMenu.gameObject.SetActive(false);
                break;
            case MenuMode.DIFFICULTY_MODE_CHOICE:
                difficultyMenu.gameObject.SetActive(false);
                mainMenu.gameObject.SetActive(true);

                // Backing out of a co-op difficulty choice restores the single-player keyboard
                // layout and player count.
                if (session.currentPlayerAmount == 2)
                {
                    enableSingleplayerControls();
                }
                currentMenuMode = MenuMode.TITLE_MENU;
                modeDescription.text = "";
                break;
            case MenuMode.CREDITS:
                currentMenuMode = MenuMode.TITLE_MENU;
                modeDescription.text = "";
                mainMenu.gameObject.SetActive(true);
                creditsMenu.gameObject.SetActive(false);
                break;
            case MenuMode.SHIP_CHOICE:
            case MenuMode.SHIP_CHOICE_P1:
                shipSelectionMenu.gameObject.SetActive(false);
                difficultyMenu.gameObject.SetActive(true);
                currentMenuMode = MenuMode.DIFFICULTY_MODE_CHOICE;
                modeDescription.text = "";
                break;
            // The mode is set to DIFFICULTY_MODE_CHOICE first, so advanceToShipChoice takes its
            // reset branch and reopens the first ship screen with the ships cleared.
            case MenuMode.CHAR_CHOICE:
                currentMenuMode = MenuMode.DIFFICULTY_MODE_CHOICE;
                advanceToShipChoice();
                break;
            case MenuMode.CHAR_CHOICE_P1:
                currentMenuMode = MenuMode.DIFFICULTY_MODE_CHOICE;
                advanceToShipChoice();
                break;
            case MenuMode.CHAR_CHOICE_P2:
                // Setting CHAR_CHOICE_P1 makes advanceToShipChoice reopen player two's ship
                // screen, the step just before player two's ally screen.
                currentMenuMode = MenuMode.CHAR_CHOICE_P1;
                advanceToShipChoice();
                break;
            case MenuMode.SHIP_CHOICE_P2:
                // Setting SHIP_CHOICE_P1 makes advanceToCharChoice reopen player one's ally
                // screen, which clears both players' allies.
                currentMenuMode = MenuMode.SHIP_CHOICE_P1;
                advanceToCharChoice();
                break;
        }
    }

    /// <summary>
    /// Each of these writes a translated hint for the highlighted difficulty or back button.
    /// </summary>
    public void SetInsaneDescription()
    {
        modeDescription.text = TranslationHandler.Translate("insane_mode_desc");
    }

    public void SetEasyDescription()
    {
        modeDescription.text = TranslationHandler.Translate("easy_mode_desc");
    }

    public void SetNormalDescription()
    {
        modeDescription.text = TranslationHandler.Translate("normal_mode_desc");
    }

    public void SetBackDescription()
    {
        modeDescription.text = TranslationHandler.Translate("goback_desc");
    }

    /// <summary>
    /// Each difficulty choice stores the mode in the session and moves on to ship choice.
    /// </summary>
    public void ChooseDifficultyEasy()
    {

        session.difficultyMode = Session.DIFFICULTY_MODE.EASY;
        advanceToShipChoice();
    }

    public void ChooseDifficultyNormal()
    {

        session.difficultyMode = Session.DIFFICULTY_MODE.NORMAL;
        advanceToShipChoice();
    }


    public void ChooseDifficultyInsane()
    {

        session.difficultyMode = Session.DIFFICULTY_MODE.INSANE;
        advanceToShipChoice();
    }
    /// <summary>
    /// Chooses which player's ship screen to open. With one player, player 0's ship is reset. In
    /// co-op, coming from CHAR_CHOICE_P1 opens player two's screen, and any other mode resets both
    /// ships and opens player one's screen.
    /// </summary>
    private void advanceToShipChoice()
    {
        if (session.currentPlayerAmount == 1)
        {
            session.players[0].SelectShip(ShipDescriptor.SHIP_TYPE.NONE);
            shipSelectionMenu.pNum = 0;
            currentMenuMode = MenuMode.SHIP_CHOICE;
            shipSelectionMenu.title.text = TranslationHandler.Translate("ship_selection");
        }
        else
        {

            // The menu is activated, switched to pNum 1 and turned off and on, then deactivated
            // again. The common steps below then activate and turn it on for player two.
            if (currentMenuMode == MenuMode.CHAR_CHOICE_P1)
            {
                session.players[1].SelectShip(ShipDescriptor.SHIP_TYPE.NONE);
                shipSelectionMenu.pNum = 1;
                shipSelectionMenu.gameObject.SetActive(true);
                shipSelectionMenu.pNum = 1;
                shipSelectionMenu.TurnOff();
                shipSelectionMenu.TurnOn();
                shipSelectionMenu.gameObject.SetActive(false);
                shipSelectionMenu.title.text = TranslationHandler.Translate("ship_selection_p2");
                currentMenuMode = MenuMode.SHIP_CHOICE_P2;

            }
            else
            {
                session.players[0].SelectShip(ShipDescriptor.SHIP_TYPE.NONE);
                session.players[1].SelectShip(ShipDescriptor.SHIP_TYPE.NONE);
                shipSelectionMenu.pNum = 0;
                shipSelectionMenu.title.text = TranslationHandler.Translate("ship_selection_p1");
                currentMenuMode = MenuMode.SHIP_CHOICE_P1;
            }
        }

        // Shared tail for every branch: hide the difficulty and ally menus, show the ship menu and
        // recolour its buttons for the new state.
        difficultyMenu.gameObject.SetActive(false);
        charSelectionMenu.gameObject.SetActive(false);
        shipSelectionMenu.gameObject.SetActive(true);
        shipSelectionMenu.TurnOn();
        RefreshShipButtons();
        modeDescription.text = "";
    }
    /// <summary>
    /// Chooses the ally step after a ship is picked, or skips it when too few allies are unlocked.
    /// titleText holds a translation key that is applied only when the ally menu is actually shown.
    /// </summary>
    private void advanceToCharChoice()
    {
        bool charSelect = false;
        string titleText = "";
        if (currentMenuMode == MenuMode.SHIP_CHOICE)
        {
            shipSelectionMenu.pNum = 0;
            currentMenuMode = MenuMode.CHAR_CHOICE;
            session.players[0].ClearAllySelection();
            titleText = "ally_selection_p1_one";
            charSelectionMenu.pNum = 0;
            // With fewer than 2 unlocked allies there is nothing to choose. Every ally
            // beyond LOCKED is added, and the battle starts at once.
            if (session.getUnlockedAllyAmount() < 2)
            {
                for (int i = 1; i < session.allyUnlockStatus.Length; i++)
                {
                    if (session.allyUnlockStatus[i] > AllyDescriptor.AllyUnlockStatus.LOCKED)
                    {
                        session.players[0].SelectAlly(session.players[0].initiallySelectedAllies.Count, (AllyDescriptor.AType)i);
                    }
                }
                charSelect = false;
                StartBattle();
                return;
            }
            else
            {
                charSelect = true;
            }

        }
        else if (currentMenuMode == MenuMode.SHIP_CHOICE_P1)
        {
            currentMenuMode = MenuMode.CHAR_CHOICE_P1;
            charSelectionMenu.pNum = 0;
            titleText = "ally_selection_p1";
            session.players[0].ClearAllySelection();
            session.players[1].ClearAllySelection();
            // With no unlocked allies, player one's ally step is skipped. Because the mode is now
            // CHAR_CHOICE_P1, advanceToShipChoice opens player two's ship screen.
            if (session.getUnlockedAllyAmount() < 1)
            {
                charSelect = false;
                shipSelectionMenu.pNum = 1;
                advanceToShipChoice();
                return;
            }
            else
                charSelect = true;
        }
        else if (currentMenuMode == MenuMode.SHIP_CHOICE_P2)
        {
            currentMenuMode = MenuMode.CHAR_CHOICE_P2;
            charSelectionMenu.pNum = 1;
            titleText = "ally_selection_p2";
            // With fewer than two unlocked allies, player two's ally step is skipped and the
            // battle starts directly.
            if (session.getUnlockedAllyAmount() < 2)
            {
                charSelect = false;
                shipSelectionMenu.gameObject.SetActive(false);
                StartBattle();
                return;
            }
            else
                charSelect = true;
        }

        modeDescription.text = "";
        if (charSelect)
        {
            shipSelectionMenu.gameObject.SetActive(false);
            charSelectionMenu.gameObject.SetActive(true);
            charSelectionMenu.title.text = TranslationHandler.Translate(titleText);
            RefreshCharacterButtons();
        }
    }

    /// <summary>
    /// Button index 0 maps to ship type value 1, index 1 to value 2, and so on. RefreshShipButtons
    /// numbers its buttons the same way.
    /// </summary>
    ShipDescriptor.SHIP_TYPE getTypeByIdx(int idx)
    {
        return (ShipDescriptor.SHIP_TYPE)(idx + 1);
    }

    /// <summary>
    /// Runs when a ship button is highlighted. An unlocked ship shows its description. A locked
    /// ship shows the unlock text plus a medal icon and a collected/required count. For example,
    /// with a maximum of 5 parts and 2 still needed, it shows "3/5".
    /// </summary>
    public void SelectShip(int idx)
    {
        MusicHolder.instance.PlayButtonConfirm();
        ShipDescriptor.SHIP_TYPE selected = getTypeByIdx(idx);
        shipDescriptionWindow.SetText(ShipDescriptor.GAME_SHIPS[selected].name, session.partsToUnlockShip[(short)selected] == 0 ? ShipDescriptor.GAME_SHIPS[selected].desc : "collect_more_medals_to_unlock_ship");
        if (session.partsToUnlockShip[(short)selected] == 0)
        {
            shipUnlockStatus.gameObject.SetActive(false);
            return;
        }
        shipUnlockStatus.gameObject.SetActive(true);
        // Medal sprites are indexed by ship type value minus three, so a ship that shows this
        // panel must have a type value of 3 or more.
        medalImage.sprite = medalForReference.medalSprites[((short)selected) - 3];
        medalText.text = string.Concat(Session.MAX_PARTS_TO_UNLOCK_SHIP[(short)selected] - session.partsToUnlockShip[(short)selected], "/", Session.MAX_PARTS_TO_UNLOCK_SHIP[(short)selected]);
    }

    /// <summary>
    /// A ship is usable only when it needs zero parts. The pick goes to player 0 in single-player
    /// or co-op P1 mode and to player 1 in P2 mode, and then the flow moves to ally choice.
    /// </summary>
    public void ChooseShip(int idx)
    {
        MusicHolder.instance.PlayButtonConfirm();
        ShipDescriptor.SHIP_TYPE selected = getTypeByIdx(idx);
        if (session.partsToUnlockShip[(short)selected] == 0)
        {
            switch (currentMenuMode)
            {
                case MenuMode.SHIP_CHOICE:
                case MenuMode.SHIP_CHOICE_P1:
                    session.players[0].SelectShip(selected);
                    break;
                case MenuMode.SHIP_CHOICE_P2:
                    session.players[1].SelectShip(selected);
                    break;
            }
            advanceToCharChoice();
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("collect_more_medals_to_unlock_ship"));
        }
    }

    /// <summary>
    /// Indices 0–6 map to ally type values 1–7. Any index of 7 or more gives NONE, which the
    /// callers treat as unavailable.
    /// </summary>
    AllyDescriptor.AType getAllyByIndex(int idx)
    {
        AllyDescriptor.AType selected = AllyDescriptor.AType.NONE;
        if (idx < 7)
        {
            selected = (AllyDescriptor.AType)(idx + 1);
        }
        return selected;
    }

    /// <summary>
    /// Runs when an ally button is highlighted. Unlocked allies show either "character_selected",
    /// if already taken, or a description that depends on the unlock status. NONE or locked allies
    /// show the unknown placeholder.
    /// </summary>
    public void SelectAlly(int idx)
    {
        MusicHolder.instance.PlayButtonConfirm();
        AllyDescriptor.AType selected = getAllyByIndex(idx);
        if (selected != AllyDescriptor.AType.NONE && session.allyUnlockStatus[(short)selected] > AllyDescriptor.AllyUnlockStatus.LOCKED)
        {
            if (session.isAllyInUse(selected))
            {
                charDescriptionWindow.SetText(AllyDescriptor.GAME_ALLIES[getAllyByIndex(idx)].name, "character_selected");
            }
            else
            {
                // The third argument is true for every unlock status except KNOW_ALL.
                charDescriptionWindow.SetText(AllyDescriptor.GAME_ALLIES[selected].name, AllyDescriptor.GetRelevantDescription(selected, Session.getInstance().allyUnlockStatus[(short)selected]), Session.getInstance().allyUnlockStatus[(short)selected] != AllyDescriptor.AllyUnlockStatus.KNOW_ALL);
            }
        }
        else
        {
            charDescriptionWindow.SetText("ally_unknown_name", "character_unavailable", false);
        }
    }

    /// <summary>
    /// Only the first two columns of the first three rows are ship buttons. That gives six buttons
    /// numbered row by row: row 0 is types 1 and 2, row 1 is types 3 and 4, and row 2 is types 5
    /// and 6. The locked check comes first, so a locked ship is shown black even if it is in use.
    /// </summary>
    private void RefreshShipButtons()
    {
        int btnCount = 0;
        for (int i = 0; i < shipSelectionMenu.rows.Length; i++)
        {
            for (int j = 0; j < shipSelectionMenu.rows[i].buttons.Length; j++)
            {
                if (j < 2 && i < 3)
                {
                    btnCount++;
                    ShipDescriptor.SHIP_TYPE ship = (ShipDescriptor.SHIP_TYPE)btnCount;
                    if (session.partsToUnlockShip[(short)btnCount] > 0)
                    {
                        (shipSelectionMenu.rows[i].buttons[j] as Button)
                        .interactable = false;
                        var btnGraphics = shipSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>();
                        foreach (var graphic in btnGraphics)
                            graphic.color = Color.black;
                    }
                    else if (session.isShipinUse(ship))
                    {
                        (shipSelectionMenu.rows[i].buttons[j] as Button)
                        .interactable = false;
                        var btnGraphics = shipSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>();
                        foreach (var graphic in btnGraphics)
                            graphic.color = selectedColor;
                    }
                    else
                    {
                        (shipSelectionMenu.rows[i].buttons[j] as Button)
                        .interactable = true;
                        var btnGraphics = shipSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>();
                        foreach (var graphic in btnGraphics)
                            graphic.color = Color.white;

                    }
                }
            }
        }
    }
    /// <summary>
    /// The last row is skipped, and the first two columns of every other row map to ally types
    /// numbered row by row from 1. Buttons for locked allies are black, taken allies use
    /// selectedColor, and both are disabled. Free allies are white and enabled.
    /// </summary>
    private void RefreshCharacterButtons()
    {
        int btnCount = 0;
        for (int i = 0; i < charSelectionMenu.rows.Length - 1; i++)
        {
            for (int j = 0; j < charSelectionMenu.rows[i].buttons.Length; j++)
            {
                if (j < 2)
                {
                    btnCount++;
                    AllyDescriptor.AType ally = (AllyDescriptor.AType)btnCount;
                    if (!session.isAllyUnlocked(ally))
                    {
                        (charSelectionMenu.rows[i].buttons[j] as Button)
                        .interactable = false;
                        var btnGraphics = charSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>();
                        foreach (var graphic in btnGraphics)
                            graphic.color = Color.black;
                    }
                    else if (session.isAllyInUse(ally))
                    {
                        (charSelectionMenu.rows[i].buttons[j] as Button)
                        .interactable = false;
                        var btnGraphics = charSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>();
                        foreach (var graphic in btnGraphics)
                            graphic.color = selectedColor;
                    }
                    else
                    {
                        (charSelectionMenu.rows[i].buttons[j] as Button)
                        .interactable = true;
                        var btnGraphics = charSelectionMenu.rows[i].buttons[j].GetComponentsInChildren<Graphic>();
                        foreach (var graphic in btnGraphics)
                            graphic.color = Color.white;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lets a player continue without picking, or without picking more. In single-player,
    /// maxCharactersInBattle is capped at the allies already chosen, 0 or 1. In co-op, the player's
    /// cap becomes 0 before the flow moves on.
    /// </summary>
    public void SkipCharSelect()
    {
        if (currentMenuMode == MenuMode.CHAR_CHOICE)
        {
            session.players[0].maxCharactersInBattle = session.players[0].initiallySelectedAllies.Count;
            StartBattle();
        }
        else if (currentMenuMode == MenuMode.CHAR_CHOICE_P1)
        {
            session.players[0].maxCharactersInBattle = 0;
            advanceToShipChoice();
        }
        else if (currentMenuMode == MenuMode.CHAR_CHOICE_P2)
        {
            session.players[1].maxCharactersInBattle = 0;
            StartBattle();
        }
    }
    /// <summary>
    /// Appends the ally to the player that currently drives the ally menu, but only if the ally is
    /// free and unlocked.
    /// </summary>
    public void ChooseCharacter(int idx)
    {
        MusicHolder.instance.PlayButtonConfirm();
        AllyDescriptor.AType selected = getAllyByIndex(idx);
        if (selected != AllyDescriptor.AType.NONE && !session.isAllyInUse(selected) && session.isAllyUnlocked(selected))
        {
            session.players[charSelectionMenu.pNum].SelectAlly(session.players[charSelectionMenu.pNum].initiallySelectedAllies.Count, selected);
            charDescriptionWindow.SetText(AllyDescriptor.GAME_ALLIES[getAllyByIndex(idx)].name, "character_selected", session.allyUnlockStatus[(short)selected] != AllyDescriptor.AllyUnlockStatus.KNOW_ALL);

            if (currentMenuMode == MenuMode.CHAR_CHOICE)
            {
                // A single player may take a second ally when exactly one is chosen and more than
                // one is unlocked. Otherwise the menu is locked and the battle starts.
                if (session.players[0].initiallySelectedAllies.Count == 1 && session.getUnlockedAllyAmount() > 1)
                {
                    charSelectionMenu.title.text = TranslationHandler.Translate("ally_selection_p1_two");
                    RefreshCharacterButtons();
                }
                else
                {
                    charSelectionMenu.interactable = false;
                    StartBattle();
                }
            }
            else if (currentMenuMode == MenuMode.CHAR_CHOICE_P1)
            {
                advanceToShipChoice();
            }
            else if (currentMenuMode == MenuMode.CHAR_CHOICE_P2)
            {
                StartBattle();
            }
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("character_unavailable"));
        }
    }
    /// <summary>
    /// The guard flag is set before any coroutine starts, so a second call during the fade is
    /// ignored. Mouse maps are re-enabled here. The tutorial setting decides between the plain fade
    /// and the intro animation.
    /// </summary>
    private void StartBattle()
    {
        if (!startingBattle)
        {
            shipSelectionMenu.interactable = false;
            charSelectionMenu.interactable = false;
            startingBattle = true;
            ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(true, ControllerType.Mouse, "Default", "Default");
            if (!session.settings.playTutorial)
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.battleStart, 1f, 1f, 1f, true, false);
                StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 0.25f));
                StartCoroutine(StartDelayedBattle());
            }
            else
            {
                shipSelectionMenu.interactable = false;
                charSelectionMenu.interactable = false;
                StartCoroutine(StartTutorialAnimation());
            }
        }
    }

    /// <summary>
    /// Waits 0.4 s, then fades introFade to opaque over FADE_TIME using SmoothStep. It then loads
    /// BattleScene asynchronously and holds activation until Unity reports progress of 0.9, which
    /// is the point where loading is done and the scene is waiting to activate.
    /// </summary>
    IEnumerator StartDelayedBattle()
    {
        yield return new WaitForSeconds(0.4f);
        LoadingIndicator.Show("");
        loadingText.text = "";
        float t = 0f;
        Color originalColor = new Color(0, 0, 0, 1f);
        while (t < FADE_TIME)
        {
            t += Time.deltaTime;
            introFade.color = new Color(originalColor.r, originalColor.g, originalColor.b, Mathf.SmoothStep(0f, 1f, t / FADE_TIME));
            yield return null;
        }
        // Makes sure the final alpha is exactly 1, whatever the last frame's step was.
        introFade.color = originalColor;
        var asyncLoad = SceneManager.LoadSceneAsync("BattleScene");
        asyncLoad.allowSceneActivation = false;

        while (asyncLoad.progress < 0.9f)
        {
            yield return null;
        }
        LoadingIndicator.Hide();
        asyncLoad.allowSceneActivation = true;
    }

    /// <summary>
    /// Durations in seconds: 6 s of door animation, 1 s of zoom and 0.5 s of fade.
    /// </summary>
    float ANIM_TIME = 6f, ZOOM_TIME = 1f, FADE_TIME = 0.5f;
    /// <summary>
    /// Music fades out first. Then there are four stages: sprite frames play while the image grows
    /// to 1.5 over ANIM_TIME, with the door sound after 2 s; a zoom to 12 while the image moves
    /// down; a fade to opaque; and an async load with animated dots in loadingText.
    /// </summary>
    public IEnumerator StartTutorialAnimation()
    {
        StartCoroutine(MusicHandler.FadeOut(MusicHandler.currentHandler.musicSource, 0.25f));
        if (introRunning)
        {
            yield break;
        }
        introRunning = true;
        string ltText = loadingText.text;
        Cursor.visible = false;
        Time.timeScale = 1f;
        introImage.gameObject.SetActive(true);
        Vector3 initialZoom = introImage.transform.localScale;
        Vector3 middleZoom = new Vector3(1.5f, 1.5f);
        Vector3 finalZoom = new Vector3(12f, 12f);
        Vector3 startingPos = introImage.rectTransform.anchoredPosition;
        // The target is lowered by height × 3 × 12 / 10 = 3.6 image heights. For example, a height
        // of 100 moves it down 360.
        Vector3 targetPos = new Vector3(introImage.rectTransform.anchoredPosition.x, introImage.rectTransform.anchoredPosition.y - introImage.rectTransform.sizeDelta.y * 3f * finalZoom.x / 10f);
        MusicHandler.currentHandler.PlayAudio(powerUp, 1f, 1f, 1f, true, false);
        bool doorOpen = false;

        float t = 0f;
        while (t < ANIM_TIME)
        {
            t += Time.deltaTime;

            // Frame = Ceil(t / ANIM_TIME × frame count), capped at the last frame. For example,
            // with 10 sprites at t = 1.3, this gives Ceil(2.17) = 3.
            int spriteIndex = (int)Mathf.Min(introSprites.Length - 1, Mathf.Ceil((t / ANIM_TIME) * introSprites.Length));
            introImage.sprite = introSprites[spriteIndex];

            introImage.transform.localScale = Vector3.Lerp(initialZoom, middleZoom, Mathf.SmoothStep(0f, 1f, t / ANIM_TIME));
            if (!doorOpen && t > 2f)
            {
                doorOpen = true;
                MusicHandler.currentHandler.PlayAudio(openDoor, 1f, 1f, 1f, true, false);
            }
            yield return null;
        }
        MusicHandler.currentHandler.PlayAudio(tutorialStart, 1f, 1f, 1f, true, false);
        t = 0f;
        while (t < ZOOM_TIME)
        {
            t += Time.deltaTime;
            introImage.transform.localScale = Vector3.Lerp(middleZoom, finalZoom, Mathf.SmoothStep(0f, 1f, t / ZOOM_TIME));
            introImage.rectTransform.anchoredPosition = Vector3.Lerp(startingPos, targetPos, Mathf.SmoothStep(0f, 1f, t / ZOOM_TIME));
            yield return null;
        }

        t = 0f;
        Color originalColor = new Color(introFade.color.r, introFade.color.g, introFade.color.b, 1f);
        while (t < FADE_TIME)
        {
            t += Time.deltaTime;
            introFade.color = new Color(originalColor.r, originalColor.g, originalColor.b, Mathf.SmoothStep(0f, 1f, t / FADE_TIME));
            yield return null;
        }
        introFade.color = originalColor;

        int dotAmnt = 0;
        float lastTime = 0f;
        var asyncLoad = SceneManager.LoadSceneAsync("BattleScene");
        asyncLoad.allowSceneActivation = false;

        // The text is rebuilt every frame from the saved base text. A dot is added every 0.2 s,
        // and after three dots the count wraps to 1, so the suffix cycles through none, ".", "..",
        // "..." and then back to ".".
        while (asyncLoad.progress < 0.9f)
        {
            lastTime += Time.deltaTime;
            loadingText.text = ltText;
            for (int i = 0; i < dotAmnt; i++)
            {
                loadingText.text += ".";
            }
            if (lastTime > 0.2f)
            {
                dotAmnt++;
                lastTime = 0f;
            }
            if (dotAmnt > 3)
            {
                dotAmnt = 1;
            }
            yield return null;
        }
        asyncLoad.allowSceneActivation = true;
    }
    /// <summary>
    /// Delegates quitting to the session.
    /// </summary>
    public void ExitGame()
    {
        Session.Quit();
    }


    /// <summary>
    /// The main menu is hidden by scaling it to zero rather than deactivating it, and its input is
    /// turned off. closeCall lets the settings panel restore it through CloseSettings.
    /// </summary>
    public void OpenSettings()
    {
        settings.gameObject.SetActive(true);
        settings.Open(true);
        settings.closeCall = CloseSettings;
        mainMenu.transform.localScale = Vector3.zero;
        mainMenu.GetComponent<GamepadMenu>().interactable = false;

    }

    /// <summary>
    /// Restores the main menu's scale and turns its input back on.
    /// </summary>
    public void CloseSettings()
    {
        mainMenu.transform.localScale = Vector3.one;
        mainMenu.GetComponent<GamepadMenu>().TurnOn();
    }

    /// <summary>
    /// Hides the ally menu and turns off its input while the recordings window is open.
    /// CloseHistoryRecordings reverses this, cycling TurnOff/TurnOn to re-enable input.
    /// </summary>
    public void ShowHistoryRecordings()
    {
        charSelectionMenu.gameObject.SetActive(false);
        charSelectionMenu.TurnOff();
        recordingsWindow.gameObject.SetActive(true);
    }

    public void CloseHistoryRecordings()
    {
        recordingsWindow.gameObject.SetActive(false);
        charSelectionMenu.gameObject.SetActive(true);
        charSelectionMenu.TurnOff();
        charSelectionMenu.TurnOn();
    }

    public Text bonusUnlockText;

    public void ShowBonusUnlocks()
    {
        shipSelectionMenu.gameObject.SetActive(false);
        shipSelectionMenu.TurnOff();
        unlockWindow.gameObject.SetActive(true);
        bonusUnlockText.text = "<color=red>" + TranslationHandler.Translate("bonus_unlock_list_header") + "</color>\n";
        for (int i = 1; i <= (short)session.currentUnlockableType; i++)
        {
            if (i == (short)session.currentUnlockableType)
            {
                bonusUnlockText.text += "\n<color=#EFAB68FF>" + i + ")" + TranslationHandler.Translate("last_technology") + ":" + TranslationHandler.Translate(UnlockableDescriptor.UNLOCKABLE_DATA[(UnlockableDescriptor.UNLOCKABLE_TYPE)i].name) + "</color>";
            }
            else
            {
                bonusUnlockText.text += "\n" + i + ")" + TranslationHandler.Translate(UnlockableDescriptor.UNLOCKABLE_DATA[(UnlockableDescriptor.UNLOCKABLE_TYPE)i].name);
            }
        }
        unlockMenu.TurnOff();
        unlockMenu.pNum = shipSelectionMenu.pNum;
        unlockMenu.TurnOn();
    }

    /// <summary>
    /// Reverses ShowBonusUnlocks and re-enables ship menu input by turning it off and on.
    /// </summary>
    public void HideBonusUnlocks()
    {
        unlockWindow.gameObject.SetActive(false);
        shipSelectionMenu.gameObject.SetActive(true);
        shipSelectionMenu.TurnOff();
        shipSelectionMenu.TurnOn();
    }

    /// <summary>
    /// These three handlers open the studio's social pages in the system browser.
    /// </summary>
    public void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/ExampleGameStudio");
    }

    public void OpenDiscord()
    {
        Application.OpenURL("https://discordapp.com/invite/EXAMPLE_INVITE");
    }
    public void OpenFacebook()
    {
        Application.OpenURL("https://www.facebook.com/ExampleGameStudio/");
    }

    /// <summary>
    /// Stores the language, then reloads the title scene so Awake runs again and, with a language
    /// now set, shows the main menu.
    /// </summary>
    public void SelectEnglish()
    {
        Session.getInstance().SetLanguage(Settings.SupportedLanguage.EN);
        SceneManager.LoadScene("TitleScreen");
    }

    public void SelectRussian()
    {
        Session.getInstance().SetLanguage(Settings.SupportedLanguage.RU);
        SceneManager.LoadScene("TitleScreen");
    }

    /// <summary>
    /// Swaps the settings panel for the language menu.
    /// </summary>
    public void ShowLanguageSettings()
    {
        MusicHolder.instance.PlayButtonConfirm();
        settings.gameObject.SetActive(false);
        languageMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing until a language has been chosen, so on first launch the language menu cannot
    /// be closed without picking one.
    /// </summary>
    public void HideLanguageSettings()
    {
        if (session.settings.currentLanguage != Settings.SupportedLanguage.NOT_SELECTED)
        {
            languageMenu.gameObject.SetActive(false);
            settings.gameObject.SetActive(true);
        }
    }
}
