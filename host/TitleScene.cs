/*
 * Builds the title scene: a MusicHolder with its menu clips, then a canvas whose TitleScreenMenu
 * is handed each window it switches between. Most windows start inactive; the main menu, toast,
 * modal panel and shared labels start active. Buttons call TitleScreenMenu methods when clicked,
 * Hover adds calls on selection, and Back or Grid route the back and pause buttons. Ship, ally and
 * settings windows have their own builders, and Check and Bar make settings controls that call
 * SettingsPanel.Apply on every change.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    static partial class Scenes
    {
        static void BuildTitle()
        {
            // Each clip is made from its name alone, with no audio data.
            GameObject holder = Obj("MusicHolder");
            MusicHolder clips = holder.Add<MusicHolder>();
            clips.mainMenuTheme = Clip("main_menu_theme");
            clips.confirmSound = Clip("button_confirm");
            clips.cancelSound = Clip("button_cancel");
            clips.battleStart = Clip("battle_start");

            GameObject canvas = UI("Canvas", null);
            GameObject titleObject = UI("TitleScreenMenu", canvas.transform);
            // TitleScreenMenu must exist before any button below, because the buttons bind its
            // methods as click actions.
            TitleScreenMenu title = titleObject.Add<TitleScreenMenu>();
            title.openDoor = Clip("open_door");
            title.powerUp = Clip("power_up");
            title.tutorialStart = Clip("tutorial_start");

            // The main menu is the only window here built active.
            GameObject main = UI("MainMenu", canvas.transform);
            title.mainMenu = main;
            // Player index 0, with buttons listed top to bottom in selection order and Continue
            // last.
            Menu(main, 0,
                Button<MainMenuButton>("NewGame", main.transform, "menu_new_game", title.StartSinglePlayer),
                Button<MainMenuButton>("Coop", main.transform, "menu_coop", title.StartCoop),
                Button<MainMenuButton>("Leaderboard", main.transform, "menu_leaderboard", title.OpenLeaderboards),
                Button<MainMenuButton>("Settings", main.transform, "menu_settings", title.OpenSettings),
                Button<MainMenuButton>("Credits", main.transform, "menu_credits", title.OpenCredits),
                Button<MainMenuButton>("Quit", main.transform, "menu_quit", title.ExitGame),
                Button<MainMenuButton>("Continue", main.transform, "menu_continue", title.ContinueGame));

            GameObject language = UI("LanguageMenu", canvas.transform, false);
            title.languageMenu = language;
            // Both language buttons pass their own names as label text, and Button still marks
            // those labels translated. Back routes back and pause to HideLanguageSettings, since
            // Menu left those events empty.
            Back(Menu(language, 0,
                Button<Button>("English", language.transform, "English", title.SelectEnglish),
                Button<Button>("Russian", language.transform, "Русский", title.SelectRussian)), title.HideLanguageSettings);

            // These three labels and the blocker sit directly under the canvas and are active from
            // the start.
            title.modeDescription = Label("ModeDescription", canvas.transform, "");
            title.fullScreenBlocker = Picture("FullScreenBlocker", canvas.transform);
            title.loadingText = Label("LoadingText", canvas.transform, "");

            GameObject difficulty = UI("DifficultyMenu", canvas.transform, false);
            title.difficultyMenu = difficulty;
            // Hover gives each difficulty button a select call that sets the mode description, so
            // moving the cursor changes the text before anything is chosen.
            Back(Menu(difficulty, 0,
                Hover(Button<Button>("Easy", difficulty.transform, "difficulty_easy", title.ChooseDifficultyEasy), title.SetEasyDescription),
                Hover(Button<Button>("Normal", difficulty.transform, "difficulty_normal", title.ChooseDifficultyNormal), title.SetNormalDescription),
                Hover(Button<Button>("Insane", difficulty.transform, "difficulty_insane", title.ChooseDifficultyInsane), title.SetInsaneDescription),
                Hover(Button<Button>("Back", difficulty.transform, "menu_back", title.GoBack), title.SetBackDescription)), title.GoBack);

            // Both helpers fill fields on the same TitleScreenMenu and add their windows to the
            // same canvas.
            BuildShipChoice(title, canvas.transform);
            BuildAllyChoice(title, canvas.transform);

            GameObject leaderboard = UI("LeaderboardMenu", canvas.transform, false);
            title.leaderboardMenu = leaderboard;
            Back(Menu(leaderboard, 0, Button<Button>("Back", leaderboard.transform, "menu_back", title.GoBack)), title.GoBack);
            // The row is built at the root, not under the canvas, then registered through
            // EngineLoop.Prefab and kept as lbTextPrefab.
            GameObject row = UI("LeaderboardRow", null);
            row.Add<Text>();
            row.Add<TextTranslation>();
            ((RectTransform)row.transform).sizeDelta = new Vector2(600f, 30f);
            Label("ScoreValue", row.transform, "");
            title.lbTextPrefab = EngineLoop.Prefab(row);

            GameObject credits = UI("CreditsMenu", canvas.transform, false);
            title.creditsMenu = credits;
            // The credits text is given as a translation key.
            Label("CreditsText", credits.transform, "credits_text", true);
            Back(Menu(credits, 0,
                Button<Button>("Twitter", credits.transform, "Twitter", title.OpenTwitter),
                Button<Button>("Discord", credits.transform, "Discord", title.OpenDiscord),
                Button<Button>("Facebook", credits.transform, "Facebook", title.OpenFacebook),
                Button<Button>("Back", credits.transform, "menu_back", title.GoBack)), title.GoBack);

            // The title is passed in, so the settings window's language button opens this scene's
            // language menu.
            title.settings = BuildSettings(title, canvas.transform);

            title.introImage = Picture("IntroImage", canvas.transform, false);
            // Six blank intro sprites, named intro0 to intro5.
            title.introSprites = new Sprite[6];
            for (int i = 0; i < title.introSprites.Length; i++) title.introSprites[i] = Blank("intro" + i);
            title.introFade = Picture("IntroFade", canvas.transform);
            // The fade overlay is black with alpha 0, so it is fully transparent while its object
            // stays active.
            title.introFade.color = new Color(0f, 0f, 0f, 0f);

            GameObject toast = UI("ToastPanel", canvas.transform);
            ToastPanel toastPanel = toast.Add<ToastPanel>();
            toastPanel.img = toast.Add<Image>();
            toastPanel.toastText = Label("ToastText", toast.transform, "");
            toastPanel.closeBtn = Picture("CloseButton", toast.transform);

            GameObject modal = UI("ModalQuestionPanel", canvas.transform);
            ModalQuestionPanel question = modal.Add<ModalQuestionPanel>();
            question.questionText = Label("QuestionText", modal.transform, "");
            // Yes and No get empty keys, so their labels start blank. Both call back into the
            // ModalQuestionPanel itself.
            question.yesButton = Button<Button>("Yes", modal.transform, "", question.ClickYes);
            question.noButton = Button<Button>("No", modal.transform, "", question.ClickNo);
            // The choices menu sits on its own child and uses the same two button objects stored
            // above.
            question.activeMenu = Menu(UI("Choices", modal.transform), 0, question.yesButton, question.noButton);
        }

        // Ships in three rows of two (button i is ship i + 1), the bonus-unlock button beside the
        // first row; the unlock window opened from it.
        static void BuildShipChoice(TitleScreenMenu title, Transform canvas)
        {
            GameObject ships = UI("ShipMenu", canvas, false);
            var buttons = new Selectable[6];
            for (int i = 0; i < 6; i++)
            {
                // A copy of i for the lambdas. Capturing i itself would leave every button with
                // the value 6 it has after the loop.
                int idx = i;
                // Ship types start at 1, so button 0 takes the name of SHIP_TYPE 1. That name is
                // also the label's translation key.
                string key = ShipDescriptor.GAME_SHIPS[(ShipDescriptor.SHIP_TYPE)(i + 1)].name;
                // A click chooses the ship and a selection only shows it; both take the zero-based
                // index.
                buttons[i] = Hover(Button<Button>("Ship" + (i + 1), ships.transform, key, () => title.ChooseShip(idx)), () => title.SelectShip(idx));
            }
            Selectable unlocks = Button<Button>("Unlocks", ships.transform, "menu_bonus_unlocks", title.ShowBonusUnlocks);
            // The rows differ in length: three entries in the first row and two in each of the
            // others.
            title.shipSelectionMenu = Grid(ships, title.GoBack,
                new[] { buttons[0], buttons[1], unlocks }, new[] { buttons[2], buttons[3] }, new[] { buttons[4], buttons[5] });
            title.shipDescriptionWindow = Description("ShipDescription", ships.transform);
            title.shipUnlockStatus = UI("ShipUnlockStatus", ships.transform, false);
            // The medal image and text are children of the status object, which starts hidden and
            // hides them with it.
            title.medalImage = Picture("MedalImage", title.shipUnlockStatus.transform);
            title.medalText = Label("MedalText", title.shipUnlockStatus.transform, "");
            // A Medal object with a MedalPickup gives the title the four medal sprites, indexed 0
            // to 3. Like the leaderboard row, it is registered as a prefab.
            GameObject medal = Obj("Medal");
            title.medalForReference = medal.Add<MedalPickup>();
            title.medalForReference.medalSprites = new[] { Blank("medal0"), Blank("medal1"), Blank("medal2"), Blank("medal3") };
            EngineLoop.Prefab(medal);

            title.unlockWindow = UI("UnlockWindow", canvas, false);
            title.bonusUnlockText = Label("BonusUnlockText", title.unlockWindow.transform, "");
            GameObject unlockMenu = UI("UnlockMenu", title.unlockWindow.transform);
            // The unlock window's only control is Back, and back, pause and that button all call
            // HideBonusUnlocks.
            title.unlockMenu = Back(Menu(unlockMenu, 0, Button<Button>("Back", unlockMenu.transform, "menu_back", title.HideBonusUnlocks)), title.HideBonusUnlocks);
        }

        // Allies in three rows of two (button i is ally i + 1, with its unlock status and story
        // progress), then skip and recordings; the recordings window opened from it.
        static void BuildAllyChoice(TitleScreenMenu title, Transform canvas)
        {
            GameObject allies = UI("AllyMenu", canvas, false);
            var buttons = new Selectable[6];
            for (int i = 0; i < 6; i++)
            {
                int idx = i;
                // Ally types start at 1 here, unlike the recordings window below, which starts at
                // AType 0.
                var ally = (AllyDescriptor.AType)(i + 1);
                Button button = Button<Button>("Ally" + (i + 1), allies.transform, AllyDescriptor.GAME_ALLIES[ally].name, () => title.ChooseCharacter(idx));
                buttons[i] = Hover(button, () => title.SelectAlly(idx));
                // Each ally button also gets a status component with its ally type, a status
                // image, a progress bar and three unlock-level sprites.
                MainScreenCharacterStatusButton status = button.gameObject.Add<MainScreenCharacterStatusButton>();
                status.currentAlly = ally;
                status.statusImage = Picture("Status", button.transform);
                status.progressBar = Picture("Bar", UI("Progress", button.transform).transform);
                status.charBasicUnlocked = Blank("char_basic");
                status.charMiddleUnlocked = Blank("char_middle");
                status.charFullyUnlocked = Blank("char_full");
            }
            // Skip and Recordings are built inline as the fourth row, after the three rows of
            // allies.
            title.charSelectionMenu = Grid(allies, title.GoBack,
                new[] { buttons[0], buttons[1] }, new[] { buttons[2], buttons[3] }, new[] { buttons[4], buttons[5] },
                new Selectable[] { Button<Button>("Skip", allies.transform, "menu_skip", title.SkipCharSelect),
                    Button<Button>("Recordings", allies.transform, "menu_recordings", title.ShowHistoryRecordings) });
            title.charDescriptionWindow = Description("AllyDescription", allies.transform);

            GameObject window = UI("RecordingsWindow", canvas, false);
            RecordingWindow recordings = window.Add<RecordingWindow>();
            title.recordingsWindow = recordings;
            recordings.descriptionText = Label("RecordingText", window.transform, "");
            GameObject dialog = Obj("DialogBox", window.transform, false);
            // The dialog box sits on an inactive child, and its portrait list is empty rather than
            // null.
            recordings.db = dialog.Add<DialogBox>();
            recordings.db.portraitList = new DialogBox.CharacterPortrait[0];

            GameObject top = UI("FirstAllyMenu", window.transform);
            // Grid runs before the buttons exist because each button's GamepadMultirowMenuButton
            // points back at the menu. The row keeps this same array, so the loop's writes into
            // first still reach the menu.
            var first = new Selectable[7];
            recordings.topCharMenu = Grid(top, title.CloseHistoryRecordings, first);
            for (int i = 0; i < 7; i++)
            {
                int idx = i;
                // Indexes 0 to 6 map directly to AType 0 to 6, unlike the ally buttons above,
                // which are shifted by one.
                Button button = Button<Button>("Ally" + i, top.transform, AllyDescriptor.GAME_ALLIES[(AllyDescriptor.AType)i].name, () => recordings.ChooseFirstAlly(idx));
                GamepadMultirowMenuButton place = button.gameObject.Add<GamepadMultirowMenuButton>();
                // indexX is the button's column in the single row of seven.
                place.indexX = i;
                place.parentMenu = recordings.topCharMenu;
                RecordingCharacterSelectionButton look = button.gameObject.Add<RecordingCharacterSelectionButton>();
                look.mainImage = Picture("Portrait", button.transform);
                look.progressBar = Picture("Bar", UI("Progress", button.transform).transform);
                // Hover is applied twice, and both entries land on one EventTrigger because Hover
                // reuses an existing trigger. Selecting calls both SelectFirstAlly and
                // look.OnSelect.
                first[i] = Hover(Hover(button, () => recordings.SelectFirstAlly(idx)), look.OnSelect);
            }

            GameObject right = UI("PartnerMenu", window.transform);
            recordings.characterButtons = new CharacterRelationButton[6];
            var partners = new Selectable[6];
            for (int i = 0; i < 6; i++)
            {
                // Partner buttons have no label text and all click NextPage. A portrait and three
                // heart images take the place of a label.
                Button button = Button<Button>("Partner" + i, right.transform, "", recordings.NextPage);
                CharacterRelationButton relation = button.gameObject.Add<CharacterRelationButton>();
                relation.charImage = Picture("Portrait", button.transform);
                relation.heartFills = new[] { Picture("Heart0", button.transform), Picture("Heart1", button.transform), Picture("Heart2", button.transform) };
                recordings.characterButtons[i] = relation;
                // The second entry uses Deselect, so OnDeselect runs when the cursor leaves the
                // button.
                partners[i] = Hover(Hover(button, relation.OnSelect), relation.OnDeselect, EventTriggerType.Deselect);
            }
            // Back and pause in the partner grid return to the ally choice instead of closing the
            // window.
            recordings.rightCharMenu = Grid(right, recordings.GoToAllyChoice, partners);
        }

        // The settings window: one control per setting, each calling SettingsPanel.Apply. The
        // pause menu builds the same window; its title may be null (no language button to call).
        static SettingsPanel BuildSettings(TitleScreenMenu title, Transform canvas)
        {
            GameObject go = UI("SettingsPanel", canvas, false);
            SettingsPanel panel = go.Add<SettingsPanel>();
            GameObject options = UI("Options", go.transform);
            Transform t = options.transform;
            // Volume and shake bars run from the slider's default 0 up to 1.
            panel.musicOn = Check("settings_music", t, panel);
            panel.musicVolume = Bar("settings_music_volume", t, panel, 1f);
            panel.soundOn = Check("settings_sound", t, panel);
            panel.soundVolume = Bar("settings_sound_volume", t, panel, 1f);
            panel.screenshake = Check("settings_shake", t, panel);
            panel.screenshakeAmount = Bar("settings_shake_amount", t, panel, 1f);
            panel.tutorial = Check("settings_tutorial", t, panel);
            Button player = Button<Button>("Player", t, "", panel.SwitchPlayer);
            // Player has no value control. Its label is the Text child that Button created, found
            // by the name "Text", so renaming that child breaks this lookup.
            panel.playerText = player.transform.Find("Text").GetComponent<Text>();
            panel.acceleration = Check("settings_acceleration", t, panel);
            panel.stickLimits = Check("settings_stick_limits", t, panel);
            panel.vibration = Bar("settings_vibration", t, panel, 1f);
            panel.dialogueDuration = Bar("settings_dialogue_duration", t, panel, 3f);
            // wholeNumbers makes the slider snap, so dialogue duration takes 0, 1, 2 or 3.
            panel.dialogueDuration.wholeNumbers = true;
            panel.dialogueSlowdown = Check("settings_dialogue_slowdown", t, panel);
            panel.deathAnimation = Check("settings_death_animation", t, panel);
            panel.accessibility = Check("settings_accessibility", t, panel);
            // With a null title the language button gets no listener and does nothing when
            // clicked.
            Button languageButton = Button<Button>("Language", t, "settings_language", title != null ? title.ShowLanguageSettings : null);
            panel.languageButton = languageButton.gameObject;
            // Each control, including Player, Language and a closing Back, is a stop in the
            // single-column menu. Back and pause call Close, as the Back button does.
            panel.menu = Back(Menu(options, 0,
                panel.musicOn, panel.musicVolume, panel.soundOn, panel.soundVolume, panel.screenshake, panel.screenshakeAmount,
                panel.tutorial, player, panel.acceleration, panel.stickLimits, panel.vibration, panel.dialogueDuration,
                panel.dialogueSlowdown, panel.deathAnimation, panel.accessibility, languageButton,
                Button<Button>("Back", t, "menu_back", panel.Close)), panel.Close);
            return panel;
        }

        /// <summary>
        /// Any toggle change calls Apply with no argument, and the new value is discarded here.
        /// </summary>
        static Toggle Check(string key, Transform parent, SettingsPanel panel)
        {
            GameObject go = UI(key, parent);
            // Text is a translated label from the key, and Value is an empty label beside it.
            Label("Text", go.transform, key, true);
            Label("Value", go.transform, "");
            Toggle toggle = go.Add<Toggle>();
            toggle.onValueChanged.AddListener(v => panel.Apply());
            return toggle;
        }

        /// <summary>
        /// Same layout as Check, but with a slider whose top is max; every move calls Apply.
        /// </summary>
        static Slider Bar(string key, Transform parent, SettingsPanel panel, float max)
        {
            GameObject go = UI(key, parent);
            Label("Text", go.transform, key, true);
            Label("Value", go.transform, "");
            Slider slider = go.Add<Slider>();
            slider.maxValue = max;
            slider.onValueChanged.AddListener(v => panel.Apply());
            return slider;
        }

        static DescriptionWindow Description(string name, Transform parent)
        {
            DescriptionWindow window = UI(name, parent).Add<DescriptionWindow>();
            // name is assigned a Text here, so it is the window's own field, not the object's
            // name.
            window.name = Label("Name", window.transform, "");
            window.description = Label("Description", window.transform, "");
            return window;
        }

        // A grid menu; back and pause both call back.
        static GamepadMultiRowMenu Grid(GameObject go, UnityAction back, params Selectable[][] rows)
        {
            GamepadMultiRowMenu menu = go.Add<GamepadMultiRowMenu>();
            menu.title = Label("Title", go.transform, "");
            // Each row keeps the array it was given, not a copy.
            menu.rows = Array.ConvertAll(rows, r => new GamepadMultiRowMenu.ButtonRow { buttons = r });
            menu.onBackButton = new UnityEvent();
            menu.onBackButton.AddListener(back);
            // Pause shares the same UnityEvent object as back, so a listener added to one fires
            // for both.
            menu.onPauseButton = menu.onBackButton;
            return menu;
        }

        static GamepadMenu Back(GamepadMenu menu, UnityAction back)
        {
            // On a menu fresh from Menu, both events start empty, so after this call back and
            // pause run just this action.
            menu.onBackButton.AddListener(back);
            menu.onPauseButton.AddListener(back);
            return menu;
        }

        // The editor's event trigger on a selectable: calls a method when it is selected.
        static T Hover<T>(T selectable, UnityAction call, EventTriggerType id = EventTriggerType.Select) where T : Selectable
        {
            EventTrigger trigger = selectable.GetComponent<EventTrigger>();
            // Reusing an existing trigger lets repeated Hover calls add entries instead of extra
            // components.
            if (trigger == null) trigger = selectable.gameObject.Add<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = id };
            // The event data is ignored, because call takes no arguments.
            entry.callback.AddListener(data => call());
            trigger.triggers.Add(entry);
            return selectable;
        }
    }
}
