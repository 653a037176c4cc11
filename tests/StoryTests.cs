using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StoryTests
    {
        [Fact]
        public void BanterIsLoadedFromTheConversationsFileAndEveryEntryCanBePicked()
        {
            TestGame.Start();
            TestGame.Run("wait 1");
            TranslationHandler.getInstance().SetLanguage("ru");
            var picked = new HashSet<string>();
            for (int i = 0; i < 60; i++)
                picked.Add(ConversationManager.getInstance().getCharacterBanter(AllyDescriptor.AType.ALLIGATOR_PRIEST, AllyDescriptor.AType.PLAYER).lines[0].language_key);
            Assert.Equal(new HashSet<string> { "banter_robo_priest_1a", "banter_robo_priest_2a" }, picked);
            var snake = ConversationManager.getInstance().getCharacterBanter(AllyDescriptor.AType.GENTLEMAN_SNAKE, AllyDescriptor.AType.ALLIGATOR_PRIEST);
            Assert.Equal("snake_name", snake.lines[0].header);
            Assert.Null(ConversationManager.getInstance().getCharacterBanter(AllyDescriptor.AType.PLAYER, AllyDescriptor.AType.OWL_BRUTE));
        }

        // A battle at the given level, the level's own manager off.
        static MasterLevelManager Battle(Session.DIFFICULTY_MODE mode, int level, params AllyDescriptor.AType[] allies)
        {
            MasterLevelManager m = TestGame.Battle(level, mode, ShipDescriptor.SHIP_TYPE.BASIC, allies.Length, true, allies);
            m.activeLevel.enabled = false;
            Run("wait 0.1");
            return m;
        }

        static string Run(params string[] commands) { return TestGame.Play(commands); }

        // Job 26: a plot conversation raises the pair's progress once it has played; with the plot
        // done, banter plays and progress stays; the skip setting plays nothing but still raises it.
        [Fact]
        public void PlotConversationsPlayInTheLevelAndRaiseProgressThenBanterAndTheSkipSetting()
        {
            MasterLevelManager m = Battle(Session.DIFFICULTY_MODE.NORMAL, 0, AllyDescriptor.AType.ALLIGATOR_PRIEST);
            Session s = Session.getInstance();
            short[] progress = s.allyProgress[(int)AllyDescriptor.AType.PLAYER];
            m.eventManager.SchedulePlotConversation(m);
            string screen = Run("wait 2.5", "show");
            Assert.Contains("text Canvas/DialogBox/Name: Priest", screen);
            Assert.Contains("text Canvas/DialogBox/Text: You fly well for a machine. Who taught you?", screen);
            Assert.Equal(0, progress[1]);
            screen = Run("wait 4.8", "show");
            Assert.Contains("text Canvas/DialogBox/Name: Robot", screen);
            Assert.Contains("text Canvas/DialogBox/Text: Nobody. I was built this way.", screen);
            Run("wait 4");
            Assert.False(m.showingDialogs);
            Assert.Equal(1, progress[1]);

            progress[1] = s.allyProgress[1][0] = 2;
            m.eventManager.SchedulePlotConversation(m);
            screen = Run("wait 2", "show");
            Assert.Matches("DialogBox/Text: (Still with me|Your aim)", screen);
            Run("wait 10");
            Assert.Equal(2, progress[1]);

            progress[1] = s.allyProgress[1][0] = 0;
            s.settings.skipPlotConversations = true;
            m.eventManager.SchedulePlotConversation(m);
            Assert.Equal(1, progress[1]);
            Assert.False(m.eventManager.conversationScheduled());

            // An ally's death line slows time while it shows, as the slowdown setting says.
            m.allies[0][1].TakeDamage(100);
            screen = Run("wait 1.5", "show");
            Assert.Contains("text Canvas/DialogBox/Name: Priest", screen);
            Assert.Equal(0.6f, Time.timeScale, 2);
            // A pause meanwhile holds, and the slow-down goes on after it.
            Run("press Pause", "wait 0.5");
            Assert.Equal(0f, Time.timeScale);
            Run("press Pause", "wait 0.3");
            Assert.Equal(0.6f, Time.timeScale, 2);

            // Every ally's story can be finished by its plot conversations with the robot.
            for (var ally = AllyDescriptor.AType.ALLIGATOR_PRIEST; ally <= AllyDescriptor.AType.UNKILLABLE_GIRL; ally++)
            {
                s.allyProgress[0][(int)ally] = s.allyProgress[(int)ally][0] = 0;
                for (int i = ConversationManager.getInstance().getMaxConversationLevel(AllyDescriptor.AType.PLAYER, ally); i > 0; i--)
                    s.advanceAllyRelationships(AllyDescriptor.AType.PLAYER, ally);
                Assert.Equal(AllyDescriptor.AllyUnlockStatus.KNOW_ALL, s.allyUnlockStatus[(int)ally]);
            }

            // A slowed line that closes before its slow-down's two seconds end leaves time at full speed.
            Run("wait 8");
            s.settings.dialogueDuration = 0;
            m.eventManager.db.Show("robo_normal", "robo_name", "Go!", null, true, 0.75f);
            Run("wait 3");
            Assert.Equal(1f, Time.timeScale);
        }

        // The combo number shown at x3 shrinks, bursts its effects around itself, then fades out.
        [Fact]
        public void TheComboNumberBurstsAroundItselfThenFadesOut()
        {
            MasterLevelManager m = Battle(Session.DIFFICULTY_MODE.EASY, 0);
            m.comboText.transform.position = new Vector3(300, 400);
            m.IncreaseScore(100);
            m.IncreaseScore(100);
            Run("wait 1.05");
            var bursts = EngineLoop.Objects().Where(o => o.name == "ComboEffect(Clone)" && o.activeInHierarchy).ToList();
            Assert.Equal(3, bursts.Count);
            Assert.All(bursts, o => Assert.Equal(85f, (o.transform.position - new Vector3(300, 400)).magnitude, 1));
            Run("wait 0.2");
            Assert.InRange(m.comboText.GetComponent<Text>().color.a, 0.1f, 0.9f);
            Run("wait 0.5");
            Assert.Null(TestGame.Find("ComboNumber"));
        }

        // Job 27: with every ship down the defeat menu shows the level progress (never below 0);
        // in easy mode restart banks the score as unlock experience and starts the same level
        // again; in the other modes quit writes the leaderboard.
        [Fact]
        public void DefeatShowsProgressAndRestartOrQuitFollowTheMode()
        {
            foreach (var mode in new[] { Session.DIFFICULTY_MODE.EASY, Session.DIFFICULTY_MODE.NORMAL })
            {
                MasterLevelManager m = Battle(mode, 2);
                Session s = Session.getInstance();
                s.currentScore = 1234;
                m.activeLevel.levelWaveAmount = 10;
                // Normal mode's extra wave puts wavesLeft above levelWaveAmount at the start.
                m.activeLevel.wavesLeft = mode == Session.DIFFICULTY_MODE.EASY ? 5 : 11;
                m.playerShips[0].GetComponent<Damageable>().TakeDamage(100);
                while (TestGame.Find("DefeatMenu") == null)
                {
                    Run("wait 0.02");
                }
                // Fire still held as the ship goes down does nothing while the menu scales in.
                Assert.DoesNotContain("[scene]", Run("wait 0.05", "press Attack", "wait 0.05"));
                string screen = Run("wait 10", "show");
                Assert.Contains("text Canvas/DefeatMenu/LevelProgress: Level traversed: " + (mode == Session.DIFFICULTY_MODE.EASY ? "50%" : "0%"), screen);
                Assert.Contains("text Canvas/DefeatMenu/UnlockText: Next unlock: Small laser (1234 / " + UnlockableDescriptor.getNextUnlockableExp(s.currentUnlockableType) + ")", screen);

                if (mode == Session.DIFFICULTY_MODE.EASY)
                {
                    Assert.Contains("[scene] loading BattleScene", Run("press Attack", "wait 0.3"));
                    Assert.Equal(2, s.levelNum);
                    Assert.Equal(1234ul, s.accumulatedUnlockExp);
                    Assert.DoesNotContain(s.leaderboard.records, r => r.score == 1234);
                }
                else
                {
                    Assert.Contains("[scene] loading TitleScreen", Run("axis Move Vertical -1", "wait 0.1", "axis Move Vertical 0", "press Attack", "wait 0.3"));
                    Assert.False(s.gameInProgress);
                    Assert.Contains(s.leaderboard.records, r => r.score == 1234 && r.description == "basic_ship_name");
                }
            }
        }

        // Job 28: the ending's call brings up the game-complete menu; its texts fade in, the unlock
        // progress counts up and quit writes the score to the leaderboard.
        [Fact]
        public void GameCompleteFadesInCountsTheUnlockProgressAndWritesTheScore()
        {
            MasterLevelManager m = Battle(Session.DIFFICULTY_MODE.NORMAL, 7);
            Session s = Session.getInstance();
            s.currentScore = 4321;
            GameCompleteMenu menu = ((BaseLevel2Manager)m.activeLevel).gameCompleteMenu;
            menu.Show(TranslationHandler.Translate("mission_complete_survival"));
            Assert.False(s.gameInProgress);
            Run("wait 4");
            Assert.All(menu.fadeComponents, g => Assert.InRange(g.color.r, 0.2f, 0.8f));
            string screen = Run("wait 2", "show");
            Assert.Contains("text Canvas/GameCompleteMenu/Result: Mission complete: survival", screen);
            Assert.Contains("text Canvas/GameCompleteMenu/UnlockText: Next unlock: Small laser (4321 / " + UnlockableDescriptor.getNextUnlockableExp(s.currentUnlockableType) + ")", screen);
            Assert.Contains("[scene] loading TitleScreen", Run("press Attack", "wait 0.3"));
            Assert.Contains(s.leaderboard.records, r => r.score == 4321 && r.description == "basic_ship_name");
            Assert.Equal(4321ul, s.accumulatedUnlockExp);
        }

        // Job 29: a new game on a fresh save (tutorial on by default) plays the tutorial step by
        // step, then level 1; the next new game goes straight to level 1.
        [Fact]
        public void ANewGamePlaysTheTutorialToItsEndThenLevelOneAndTheNextSkipsIt()
        {
            TestGame.Start();
            string log = Run("wait 1", "press Attack", "wait 0.3", "press Attack", "wait 0.3", "press Attack", "wait 0.3", "press Attack", "wait 10", "show");
            Assert.Contains("[scene] loading BattleScene", log);
            Assert.Contains("DialogBox/Text: Systems online. Move around to test the engines.", log);
            Assert.Same(MasterLevelManager.activeManager.tutorialLevel.GetComponent<GenericLevelManager>(), MasterLevelManager.activeManager.activeLevel);

            log = Run("axis Move Vertical 1", "wait 0.27", "axis Move Vertical 0", "hold Attack", "wait 4",
                "axis Move Vertical -1", "wait 0.27", "axis Move Vertical 0", "wait 3", "axis Move Vertical -1", "wait 0.27", "axis Move Vertical 0", "wait 3", "release Attack", "show");
            Assert.Contains("DialogBox/Text: Change the formation of your wingmen.", log);
            Assert.Contains("ally P1 TutorialWingman", log);
            log = Run("wait 6", "press Formation Change", "wait 2", "show", "wait 4", "press Special", "wait 6", "show");
            Assert.Contains("The special is charged. Use it!", log);
            Assert.Contains("BonusTooltip(Clone)/Text: Training complete", log);
            log = Run("axis Move Vertical 1", "wait 0.28", "axis Move Vertical 0", "axis Move Horizontal 1", "wait 0.67", "axis Move Horizontal 0", "press Pickup", "wait 3", "show");
            Assert.Contains("[scene] loading BattleScene", log);
            Assert.False(Session.getInstance().settings.playTutorial);
            Assert.Same(MasterLevelManager.activeManager.gameLevels[0].GetComponent<GenericLevelManager>(), MasterLevelManager.activeManager.activeLevel);

            TestGame.Start(keepSave: true);
            log = Run("wait 1", "press Attack", "wait 0.3", "press Attack", "wait 0.3", "press Attack", "wait 2");
            Assert.Contains("[scene] loading BattleScene", log);
            Assert.Same(MasterLevelManager.activeManager.gameLevels[0].GetComponent<GenericLevelManager>(), MasterLevelManager.activeManager.activeLevel);
        }
    }
}
