/*
 * Tests that drive the title screen with scripted menu input and then check the session, the
 * rendered text and engine state. Each test starts from Begin, which boots the game, makes the
 * first press and can apply a setup, save it and reboot on that save. Move and Press send input
 * with fixed waits and return the log text. Tests append a "show" dump to that log and search the
 * result for screen text. Each Move and Press acts on whatever the previous steps left selected,
 * so reordering, adding or dropping a step changes what later presses hit.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Jobs 3 to 10: the title screen driven by menu input.
    public class TitleTests
    {
        // A start with English chosen; setup changes the session the way the game's own code does
        // and saves it, and the program starts again on that save.
        static Session Begin(Action<Session> setup = null)
        {
            TestGame.Start();
            TestGame.Run("wait 1", "press Attack", "wait 0.5");
            if (setup != null)
            {
                // The setup changes the live session, and Save writes it before the reboot, so the
                // menus after the restart see only what was saved.
                setup(Session.getInstance());
                Session.getInstance().Save();
                TestGame.Start(keepSave: true);
                TestGame.Run("wait 1");
            }
            // Fetched again after the optional restart rather than kept from before it, so callers
            // read whatever instance is current when the test begins.
            return Session.getInstance();
        }

        /// <summary>
        /// Each repetition pushes the axis, waits 0.1, sets it back to 0 and waits 0.2. For
        /// example, times 3 sends three separate push-and-release steps, and times 0 sends nothing
        /// and returns an empty string.
        /// </summary>
        static string Move(string axis, int value, int times = 1, int player = 0)
        {
            string log = "";
            for (int i = 0; i < times; i++)
                log += TestGame.Run("axis Move " + axis + " " + value + " " + player, "wait 0.1", "axis Move " + axis + " 0 " + player, "wait 0.2");
            return log;
        }

        /// <summary>
        /// With no arguments this presses Attack for player 0. The 0.3 second wait lets the press
        /// take effect before the next command.
        /// </summary>
        static string Press(string action = "Attack", int player = 0) { return TestGame.Run("press " + action + " " + player, "wait 0.3"); }

        static void UnlockTwoAllies(Session s)
        {
            // Both allies need to be unlocked for the tests to pick them: the new game takes both,
            // and co-op gives one to each player.
            s.allyUnlockStatus[(int)AllyDescriptor.AType.ALLIGATOR_PRIEST] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
            s.allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
            s.settings.playTutorial = false;
        }

        // A run saved as MasterLevelManager and LevelEvents leave it.
        static void SaveRun(Session s)
        {
            // gameInProgress is what gives Continue a run to resume. The level, score and ship
            // here are the values the Continue test expects back after the reboot.
            s.PrepareForGame(1, 0);
            s.players[0].SelectShip(ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE);
            s.levelNum = 2;
            s.currentScore = 4321;
            s.gameInProgress = true;
            s.settings.playTutorial = false;
        }

        [Theory]
        [InlineData(0, Session.DIFFICULTY_MODE.EASY)]
        [InlineData(1, Session.DIFFICULTY_MODE.NORMAL)]
        [InlineData(2, Session.DIFFICULTY_MODE.INSANE)]
        public void NewGameAsksFirstOverARunThenTakesDifficultyShipAndAllies(int row, Session.DIFFICULTY_MODE mode)
        {
            // The saved run is what makes choosing a new game ask "Start a new game?" first.
            Session s = Begin(x => { SaveRun(x); UnlockTwoAllies(x); });
            Move("Vertical", -1);
            Assert.Contains("Start a new game?", Press() + TestGame.Run("show"));
            Move("Vertical", -1);
            Press();
            Assert.NotNull(TestGame.Find("MainMenu"));
            // After the question is answered, the main menu is still shown and the question panel
            // is gone.
            Assert.Null(TestGame.Find("ModalQuestionPanel"));

            Press();
            Press();
            // The number of steps picks the difficulty row, and InlineData pairs it with the
            // expected mode: 0 steps gives EASY, 1 gives NORMAL and 2 gives INSANE.
            Move("Vertical", -1, row);
            Press();
            Move("Vertical", -1);
            string screen = Press() + TestGame.Run("show");
            Assert.Contains("ShipUnlockStatus/MedalText: 0/5", screen);
            Assert.Contains("button_cancel", screen);
            Assert.Equal(ShipDescriptor.SHIP_TYPE.NONE, s.players[0].selectedShip);
            Move("Vertical", 1);
            Press();
            Press();
            Move("Horizontal", 1);
            // The 1.5 second wait lets the scene-loading line reach the log.
            string log = Press() + TestGame.Run("wait 1.5");

            Assert.Contains("[scene] loading BattleScene", log);
            Assert.Equal(mode, s.difficultyMode);
            // The level is 0, not the saved 2, so the new game replaced the saved run.
            Assert.Equal(0, s.levelNum);
            Assert.Equal(1, s.currentPlayerAmount);
            Assert.Equal(ShipDescriptor.SHIP_TYPE.BASIC, s.players[0].selectedShip);
            Assert.Equal(new[] { AllyDescriptor.AType.ALLIGATOR_PRIEST, AllyDescriptor.AType.GENTLEMAN_SNAKE }, s.players[0].initiallySelectedAllies);
        }

        [Fact]
        public void CoopPlayersPickShipAndAllyWithTheirOwnInput()
        {
            Session s = Begin(UnlockTwoAllies);
            Move("Vertical", -1);
            Press();
            Press();
            Press();
            Press();
            // Player 1's own axis and presses make the second player's choices. With two players,
            // the two unlocked allies are split one to each player.
            Move("Horizontal", 1, 1, player: 1);
            Press(player: 1);
            Move("Horizontal", 1, 1, player: 1);
            string log = Press(player: 1) + TestGame.Run("wait 1.5");

            Assert.Contains("[scene] loading BattleScene", log);
            Assert.Equal(2, s.currentPlayerAmount);
            Assert.Equal(ShipDescriptor.SHIP_TYPE.BASIC, s.players[0].selectedShip);
            Assert.Equal(ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE, s.players[1].selectedShip);
            Assert.Equal(new[] { AllyDescriptor.AType.ALLIGATOR_PRIEST }, s.players[0].initiallySelectedAllies);
            Assert.Equal(new[] { AllyDescriptor.AType.GENTLEMAN_SNAKE }, s.players[1].initiallySelectedAllies);
        }

        [Fact]
        public void ContinueTellsThereIsNoRunThenResumesTheSavedOne()
        {
            Begin();
            Move("Vertical", 1);
            // Begin with no setup leaves gameInProgress unset, so Continue answers with a toast.
            Assert.Contains("ToastText: There is no run in progress", Press() + TestGame.Run("show"));

            // A second Begin boots the game fresh, so nothing from the first half carries over.
            Session s = Begin(SaveRun);
            Assert.True(s.gameInProgress);
            string log = Press() + TestGame.Run("wait 1.5");
            Assert.Contains("[scene] loading BattleScene", log);
            Assert.Equal(2, s.levelNum);
            // The literal is 4321ul so that it compares as an unsigned long with currentScore.
            Assert.Equal(4321ul, s.currentScore);
            Assert.Equal(ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE, s.players[0].selectedShip);
        }

        [Fact]
        public void LeaderboardShowsTheTenBestWithAFinishedRun()
        {
            Begin(x =>
            {
                x.PrepareForGame(1, 0);
                x.currentScore = 9500;
                x.WriteDownScore();
            });
            Move("Vertical", -1, 2);
            // Only lines from cloned leaderboard rows are kept. A row can give more than one line,
            // so the indexes below count lines, not entries.
            string[] rows = (Press() + TestGame.Run("show")).Split('\n').Where(l => l.Contains("LeaderboardRow(Clone)")).ToArray();
            // Ten ScoreValue lines means ten rows, and the 9500 written down in setup appears
            // among them.
            Assert.Equal(10, rows.Count(l => l.Contains("ScoreValue")));
            Assert.Contains("text Canvas/LeaderboardMenu/LeaderboardRow(Clone): Falcon", rows[2]);
            Assert.Contains("ScoreValue: 9500", rows[3]);
        }

        [Fact]
        public void AlliesShowTheirStatusAndTheRecordingsPlayAPairsConversation()
        {
            Begin(x =>
            {
                UnlockTwoAllies(x);
                x.advanceAllyRelationships(AllyDescriptor.AType.PLAYER, AllyDescriptor.AType.ALLIGATOR_PRIEST);
            });
            Press();
            Press();
            string screen = Press() + TestGame.Run("show");
            Assert.Contains("AllyDescription/Description: A priest who heals the ship and hides his past.\\n\\nNot fully unlocked", screen);
            // After one relationship advance with the priest, the ally's bar is half full:
            // fillAmount 0.5.
            Assert.Equal(0.5f, TestGame.Find("Ally1").GetComponent<MainScreenCharacterStatusButton>().progressBar.fillAmount);

            Move("Vertical", -1, 3);
            Move("Horizontal", 1);
            Press();
            screen = Press() + TestGame.Run("show");
            // The recording heading counts conversations as 1/?, and the text goes on to hint that
            // more can be learned.
            Assert.Contains("RecordingText: <color=red>1/?:</color>\\nPriest:You fly well for a machine. Who taught you?\\nRobot:Nobody. I was built this way.", screen);
            Assert.Contains("Fly together to learn more", screen);
        }

        [Fact]
        public void UnlockScreenListsTheUnlockedBonusesAndGoesBack()
        {
            Begin(x =>
            {
                // An unlock score of 6000 is enough for the first bonus to appear in the list
                // asserted below.
                x.AddToUnlockScore(6000);
            });
            Press();
            Press();
            Move("Horizontal", 1, 2);
            string screen = Press() + TestGame.Run("show");
            Assert.Contains("1)The last technology:Small laser", screen);
            // Special acts as back here: it returns to the ship menu and closes the unlock window.
            Press("Special");
            Assert.NotNull(TestGame.Find("ShipMenu"));
            Assert.Null(TestGame.Find("UnlockWindow"));
        }

        [Fact]
        public void SettingsTakeEffectAreSavedAndCloseBackToTheMenu()
        {
            Begin();
            Move("Vertical", -1, 3);
            Press();
            Move("Vertical", -1);
            Move("Horizontal", 1);
            // One horizontal step sets the music volume to 0.25, checked to three decimal places.
            Assert.Equal(0.25f, MusicHandler.currentHandler.musicSource.volume, 3);
            Move("Vertical", 1);
            Press();
            // This press mutes the music at once. After the reboot, the saved setting reads
            // musicOn false.
            Assert.True(MusicHandler.currentHandler.musicSource.mute);
            Move("Vertical", -1, 7);
            Press();
            Move("Vertical", -1);
            string screen = Press() + TestGame.Run("show");
            // The controls page now applies to player 2, and acceleration is switched on for that
            // player only, which is saved as { false, true }.
            Assert.Contains("Player/Text: Controls: player 2", screen);
            Assert.Contains("settings_acceleration/Value: On", screen);
            Press("Special");
            Assert.Equal(Vector3.one, TestGame.Find("MainMenu").transform.localScale);
            Assert.Null(TestGame.Find("SettingsPanel"));

            // Rebooting on the save shows the changes were stored, not only applied.
            TestGame.Start(keepSave: true);
            TestGame.Run("wait 1");
            Settings s = Session.getInstance().settings;
            Assert.False(s.musicOn);
            Assert.Equal(0.25f, s.musicVolume, 3);
            Assert.Equal(new[] { false, true }, s.controlAcceleration);
        }

        [Fact]
        public void CreditsLinksQuitAndTheIntro()
        {
            Begin();
            Move("Vertical", -1, 4);
            Press();
            Press();
            Move("Vertical", -1);
            Press();
            Move("Vertical", -1);
            Press();
            Move("Vertical", -1);
            Press();
            // Three presses on link entries open three pages.
            Assert.Equal(3, Application.openedUrls.Count);
            Assert.Contains("https://discordapp.com/invite/EXAMPLE_INVITE", Application.openedUrls);
            Assert.NotNull(TestGame.Find("MainMenu"));
            Assert.Null(TestGame.Find("CreditsMenu"));

            Move("Vertical", -1);
            Press();
            // Quit records a request instead of closing the test run.
            Assert.True(Application.quitRequested);

            Move("Vertical", -1, 2);
            Press();
            Press();
            string log = Press() + TestGame.Run("wait 2", "show");
            Assert.Contains("power_up", log);
            Assert.DoesNotContain("[scene] loading BattleScene", log);
            // The intro plays its power_up part first. The battle scene does not load within 2
            // seconds, only within the following 6.
            Assert.Contains("[scene] loading BattleScene", TestGame.Run("wait 6"));
        }
    }
}
