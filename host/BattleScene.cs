/*
 * Builds the battle scene in code, from the 2D collision rules through managers, camera, audio, UI
 * windows, levels and prefabs. BuildBattle is the entry point and calls the other builders in a
 * fixed order. It hands each builder the shared MasterLevelManager and LevelEvents, so each one
 * writes the references it creates into their fields. Windows and levels are mostly created
 * inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    // The layers of BattleScene and which of them touch: the editor's collision matrix.
    static class Layers
    {
        /// <summary>
        /// Matrix resolves these string values, not the constant names, with LayerMask.NameToLayer,
        /// so the values must match the project's layer names; Shields and Enemies map to
        /// differently spelled layers.
        /// </summary>
        public const string Player = "Player", PlayerBullets = "PlayerBullets", Shields = "PlayerShields",
            Enemies = "ShipsEnemy", EnemyBullets = "EnemyBullets", Pickups = "Pickups";

        /// <summary>
        /// Every pair left out keeps colliding: the player with enemies, enemy bullets and pickups;
        /// player bullets with enemies only; shields with enemies and enemy bullets; pickups with
        /// the player only. 2D layer ignores are symmetric, so each pair is listed once, under
        /// whichever layer comes first.
        /// </summary>
        public static void Matrix()
        {
            Ignore(Player, Player, PlayerBullets, Shields);
            Ignore(PlayerBullets, PlayerBullets, Shields, EnemyBullets, Pickups);
            Ignore(Shields, Shields, Pickups);
            Ignore(Enemies, Enemies, EnemyBullets, Pickups);
            Ignore(EnemyBullets, EnemyBullets, Pickups);
            Ignore(Pickups, Pickups);
        }

        /// <summary>
        /// Makes one call per partner layer; a layer may be its own partner, which stops objects on
        /// it from hitting each other.
        /// </summary>
        static void Ignore(string layer, params string[] others)
        {
            foreach (string other in others)
                Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(layer), LayerMask.NameToLayer(other));
        }
    }

    // BattleScene as the scripts expect it, one section per part:
    //   EventSystem   MasterLevelManager, LevelEvents and BonusHandler (GameObject.Find("EventSystem"))
    //   Camera        the main camera with BattleCamera; EffectDirector and its effect prefabs
    //   Pools         IxnenexPoolManager and UbhObjectPool
    //   Music         MusicHolder (MusicHandler comes from the loading screen and persists)
    //   Canvas        HUD (score, combo, specials bars), pause with settings, defeat, game
    //                 complete, dialogue, boss warning, fade and the yes/no question
    //   Levels        gameLevels[0..7] and the tutorial, inactive until MasterLevelManager wakes one
    //   Prefabs       ships, allies, weapons, enemies, pickups (BattlePrefabs.cs)
    static partial class Scenes
    {
        static void BuildBattle()
        {
            Layers.Matrix();
            flashMaterial = new Material();

            // The pools wake before the level managers, which take objects from them in Awake.
            Obj("IxnenexPoolManager").Add<IxnenexPoolManager>();
            Obj("UbhObjectPool").Add<UbhObjectPool>();
            // MasterLevelManager, LevelEvents and BonusHandler share one object named EventSystem,
            // and the events component gets its manager by direct assignment.
            GameObject eventSystem = Obj("EventSystem");
            MasterLevelManager master = eventSystem.Add<MasterLevelManager>();
            LevelEvents events = eventSystem.Add<LevelEvents>();
            BonusHandler bonus = eventSystem.Add<BonusHandler>();
            events.manager = master;

            // The camera is built before the effect director because the director stores the
            // camera's BattleCamera component; BattleCamera also hands the Camera to LevelEvents.
            Camera camera = BattleCamera(events);
            EffectDirector fx = Obj("EffectDirector").Add<EffectDirector>();
            fx.camera = camera.GetComponent<BattleCamera>();
            BattleMusic();

            // This is the canvas root, with no parent of its own; all UI built below hangs under
            // it.
            GameObject canvas = UI("Canvas", null);
            canvas.Add<Canvas>();
            Hud(canvas.transform, master);
            master.pauseWindow = PauseWindow(canvas.transform);
            Windows(canvas.transform, events);
            QuestionPanel(canvas.transform);

            // Allies must run before Levels: the tutorial builder appends its wingman to
            // availableFollowers, and assigning Allies() afterwards would replace the array and
            // drop that wingman.
            master.availableFollowers = Allies();
            Levels(master, events);
            master.availableShips = PlayerShips();
            Weapons(bonus);
            Pickups(bonus, canvas.transform);
            Effects(fx, canvas.transform);
            // MarkTemplates is called only after every prefab and level above exists.
            MarkTemplates();
        }

        static Camera BattleCamera(LevelEvents events)
        {
            GameObject go = Obj("Main Camera");
            go.tag = "MainCamera";
            // A z of -10 keeps the camera in front of objects at z 0; orthographicSize 180 is half
            // the visible height, so the view spans 360 world units vertically.
            go.transform.position = new Vector3(0, 0, -10);
            Camera camera = go.Add<Camera>();
            camera.orthographicSize = 180;
            go.Add<BattleCamera>();
            events.gameCamera = camera;
            return camera;
        }

        /// <summary>
        /// Fills one MusicHolder with the scene's clips; the battle themes come as a set of three
        /// and each impact kind as a set of two.
        /// </summary>
        static void BattleMusic()
        {
            MusicHolder clips = Obj("MusicHolder").Add<MusicHolder>();
            clips.battleThemes = Clips("battle_theme", 3);
            clips.finalBattleTheme = Clip("final_battle_theme");
            clips.mainMenuTheme = Clip("main_menu_theme");
            clips.confirmSound = Clip("button_confirm");
            clips.cancelSound = Clip("button_cancel");
            clips.battleStart = Clip("battle_start");
            clips.enemyImpacts = Clips("enemy_impact", 2);
            clips.playerImpacts = Clips("player_impact", 2);
        }

        static void Hud(Transform canvas, MasterLevelManager master)
        {
            // The score's Text is shown and driven by an AnimatedTextIncrease on the same object,
            // which is handed that Text so it can write the counted-up value.
            GameObject hud = UI("HUD", canvas);
            Text score = Label("Score", hud.transform, "");
            master.scoreText = score.gameObject.Add<AnimatedTextIncrease>();
            master.scoreText.text = score;

            GameObject meter = UI("ScoreMeter", hud.transform);
            ScoreMeter scoreMeter = meter.Add<ScoreMeter>();
            scoreMeter.fillImage = Picture("Fill", meter.transform);
            scoreMeter.comboText = Label("Combo", meter.transform, "");

            Text combo = Label("ComboNumber", hud.transform, "");
            master.comboText = combo.gameObject.Add<ComboNumber>();
            master.comboText.comboClip = Clip("combo");
            master.comboText.comboFollowUpClip = Clip("combo_follow_up");
            // The combo number starts hidden; the manager's ComboNumber reference stays valid
            // while it is inactive.
            combo.gameObject.SetActive(false);

            // Builds two specials bars, one per player; the object names count from 1
            // (SpecialsBar1, SpecialsBar2), while pnum is zero-based (0 and 1).
            for (int p = 0; p < 2; p++)
            {
                GameObject bar = UI("SpecialsBar" + (p + 1), hud.transform);
                SpecialsBar specials = bar.Add<SpecialsBar>();
                specials.levelManager = master;
                specials.pnum = p;
                specials.frontFill = Picture("Fill", bar.transform);
                specials.reloadClip = Clip("special_ready");
            }
            // The mouse blocker hangs directly off the canvas, not the HUD.
            master.mouseBlocker = Picture("MouseBlocker", canvas);
        }

        static GameObject PauseWindow(Transform canvas)
        {
            GameObject window = UI("PauseWindow", canvas, false);
            PauseMenu pause = window.Add<PauseMenu>();
            pause.p1BonusList = Label("P1Bonuses", window.transform, "");
            pause.p2BonusList = Label("P2Bonuses", window.transform, "");
            // The Resume callback reads pause.activeMenu when clicked, not when built. This is
            // required because activeMenu is only assigned once this Menu call returns;
            // togglePause gets the player number of that menu at click time.
            pause.activeMenu = Menu(window, 0,
                Button<Button>("Resume", window.transform, "menu_resume", () => MasterLevelManager.activeManager.togglePause(pause.activeMenu.pNum)),
                Button<Button>("Settings", window.transform, "menu_settings", pause.OpenSettings),
                Button<Button>("Quit", window.transform, "menu_quit", pause.ConfirmExit));

            // The title's settings window (TitleScene.cs). Its language row, bound to a title menu
            // that never enters this scene, is hidden when opened from the pause menu.
            pause.activeSettings = BuildSettings(null, canvas);
            return window;
        }

        static void Windows(Transform canvas, LevelEvents events)
        {
            // The defeat and game-complete windows start inactive; each unlock text pairs an
            // AnimatedTextIncrease with the Text on the same object, as the score does.
            GameObject defeat = UI("DefeatMenu", canvas, false);
            DefeatMenu d = defeat.Add<DefeatMenu>();
            d.bossShipImage = Picture("BossShip", defeat.transform);
            d.bossPositionImage = Picture("BossPosition", defeat.transform);
            d.heroPortrait = Picture("HeroPortrait", defeat.transform);
            d.heroPosition = Picture("HeroPosition", defeat.transform);
            d.levelProgress = Label("LevelProgress", defeat.transform, "");
            d.barFill = Picture("BarFill", defeat.transform);
            d.unlockText = Label("UnlockText", defeat.transform, "").gameObject.Add<AnimatedTextIncrease>();
            d.unlockText.text = d.unlockText.GetComponent<Text>();
            d.unlockBling = Clip("unlock_bling");
            d.activeMenu = Menu(UI("Choices", defeat.transform), 0,
                Button<Button>("Restart", defeat.transform, "menu_restart", d.Restart),
                Button<Button>("Quit", defeat.transform, "menu_quit", d.Quit));
            events.dMenu = d;

            GameObject complete = UI("GameCompleteMenu", canvas, false);
            GameCompleteMenu c = complete.Add<GameCompleteMenu>();
            c.activeBg = Picture("Background", complete.transform);
            c.resultText = Label("Result", complete.transform, "");
            c.unlockText = Label("UnlockText", complete.transform, "").gameObject.Add<AnimatedTextIncrease>();
            c.unlockText.text = c.unlockText.GetComponent<Text>();
            c.unlockBling = Clip("unlock_bling");
            Button quit = Button<Button>("Quit", complete.transform, "menu_quit", c.Quit);
            // Gathers the result text, the unlock text and the quit button's label. The label is
            // found by the child name "Text", so if the button builder named that child
            // differently, Find would return null and GetComponent would throw.
            c.fadeComponents = new Graphic[] { c.resultText, c.unlockText.text, quit.transform.Find("Text").GetComponent<Text>() };
            Menu(UI("Choices", complete.transform), 0, quit);

            GameObject dialog = UI("DialogBox", canvas, false);
            DialogBox db = dialog.Add<DialogBox>();
            db.dialogText = Label("Text", dialog.transform, "");
            db.charName = Label("Name", dialog.transform, "");
            db.mascotImage = Picture("Portrait", dialog.transform);
            db.activeBg = Picture("ActiveBg", dialog.transform, false);
            db.activeFg = Picture("ActiveFg", dialog.transform, false);
            db.portraitOverlay = Picture("PortraitOverlay", dialog.transform);
            db.textOverlay = Picture("TextOverlay", dialog.transform);
            db.dialogBg = Picture("Background", dialog.transform);
            db.possibleShowSounds = Clips("dialog_show", 2);
            // Portrait keys take the form character_face, such as "owl_sad": 7 characters times 6
            // faces gives 42 entries, and "p2_dead" plus boss1 to boss8 bring the list to 51. Each
            // sprite comes from Blank under the same name as its key.
            string[] faces = { "normal", "joy", "sad", "wonder", "angry", "dead" };
            string[] who = { "robo", "priest", "snake", "veteran", "samurai", "owl", "girl" };
            var portraits = new System.Collections.Generic.List<DialogBox.CharacterPortrait>();
            foreach (string w in who)
                foreach (string f in faces)
                    portraits.Add(new DialogBox.CharacterPortrait { portraitName = w + "_" + f, sprite = Blank(w + "_" + f) });
            portraits.Add(new DialogBox.CharacterPortrait { portraitName = "p2_dead", sprite = Blank("p2_dead") });
            for (int b = 1; b <= 8; b++)
                portraits.Add(new DialogBox.CharacterPortrait { portraitName = "boss" + b, sprite = Blank("boss" + b) });
            db.portraitList = portraits.ToArray();
            events.db = db;

            GameObject warning = UI("WarningPanel", canvas, false);
            events.wPanel = warning.Add<WarningPanel>();
            events.wPanel.wText = Label("Text", warning.transform, "");
            // Wires a single stripe image, with two sprites available to it.
            events.wPanel.warningImages = new[] { Picture("Stripe", warning.transform) };
            events.wPanel.warningSprites = new[] { Blank("warning0"), Blank("warning1") };

            GameObject fade = UI("Fade", canvas, false);
            fade.Add<Image>();
            // The fade overlay carries its own Image next to AutoFadeOut and starts inactive.
            events.autoFade = fade.Add<AutoFadeOut>();

            events.friendlyDeathSound = Clip("friendly_death");
            events.finalizedDeathSound = Clip("finalized_death");
            events.engineSound = Clip("engine");
            events.alarm = Clip("alarm");
        }

        static void QuestionPanel(Transform canvas)
        {
            // Unlike the other windows, the question panel is created active; its Yes and No
            // buttons get an empty text key and call back into the panel itself.
            GameObject modal = UI("ModalQuestionPanel", canvas);
            ModalQuestionPanel question = modal.Add<ModalQuestionPanel>();
            question.questionText = Label("QuestionText", modal.transform, "");
            question.yesButton = Button<Button>("Yes", modal.transform, "", question.ClickYes);
            question.noButton = Button<Button>("No", modal.transform, "", question.ClickNo);
            question.activeMenu = Menu(UI("Choices", modal.transform), 0, question.yesButton, question.noButton);
        }

        // The eight levels and the tutorial, each with its manager wired to the battle core; each
        // level's own prefabs and numbers are set where that level is built (BattleLevels*.cs,
        // BattleStory.cs).
        static void Levels(MasterLevelManager master, LevelEvents events)
        {
            // Eight slots, filled by the space-sky and ground-base builders; the tutorial goes in
            // its own field, not in this array.
            master.gameLevels = new GameObject[8];
            SpaceSkyLevels(master, events);
            GroundBaseLevels(master, events);
            master.tutorialLevel = TutorialLevel(master, events);
        }

        /// <summary>
        /// Creates an inactive root object named after the level, holding a manager of type T
        /// linked to the master and the events, with an inactive Parallax child.
        /// </summary>
        static GameObject Level<T>(string name, MasterLevelManager master, LevelEvents events) where T : GenericLevelManager, new()
        {
            GameObject go = Obj(name, null, false);
            T level = go.Add<T>();
            level.masterLevelManager = master;
            level.eventManager = events;
            level.activeParallax = Obj("Parallax", go.transform, false).Add<ParallaxBackground>();
            // Uses an empty layer array rather than null, so the parallax has a valid list before
            // the level's own builder sets its layers.
            level.activeParallax.layers = new BackgroundLayerBase[0];
            return go;
        }
    }
}
