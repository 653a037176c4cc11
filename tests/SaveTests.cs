/*
 * Checks that what Session.Save writes comes back after a restart of the program with
 * TestGame.Start(keepSave: true), which keeps the save folder instead of emptying it. Most tests
 * begin with FirstStart or with bytes written by hand, restart, then check the session's fields,
 * the save files or the shown screen. The round trip must be byte-exact. A save that cannot be
 * read is moved to the first unused numbered backup and the game starts with defaults. An old
 * version-zero layout gets defaults for the blocks it lacks.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        static string Sav { get { return Session.SAVE_FILE_PATH; } }

        // A first start with English chosen, as a player does.
        static Session FirstStart()
        {
            TestGame.Start();
            // The half-second after pressing Attack lets the language choice take effect and the
            // save file be written before the session is returned.
            TestGame.Run("wait 1", "press Attack", "wait 0.5");
            return Session.getInstance();
        }

        [Fact]
        public void EverySavedFieldComesBackOnTheNextStart()
        {
            Session s = FirstStart();
            s.settings.musicVolume = 0.5f;
            s.settings.soundOn = false;
            s.settings.accessibilityMode = true;
            s.allyUnlockStatus[6] = AllyDescriptor.AllyUnlockStatus.KNOW_MORE;
            s.advanceAllyRelationships(AllyDescriptor.AType.PLAYER, AllyDescriptor.AType.OWL_BRUTE);
            s.partsToUnlockShip[4] = 3;
            s.difficultyMode = Session.DIFFICULTY_MODE.INSANE;
            s.AddToUnlockScore(42);
            s.leaderboard.Add("Ship", 9500);
            // Two players and level 3; without the second player, players[1] below would not
            // exist.
            s.PrepareForGame(2, 3);
            s.gameInProgress = true;
            s.currentScore = 777;
            s.comboMeter = 4;
            s.players[1].SelectShip(ShipDescriptor.SHIP_TYPE.SHIP_THREE);
            s.players[1].SelectAlly(0, AllyDescriptor.AType.HUMAN_VETERAN);
            s.AddPickUp(1, PickupDescriptor.PICKUP_TYPE.ALLY_FIRE_RATE_ON_SPECIAL);
            // Saving when a file already exists is expected to keep the previous one beside it as
            // ".old".
            s.Save();
            byte[] saved = File.ReadAllBytes(Sav);
            Assert.True(File.Exists(Sav + ".old"));

            // The restart reloads everything from the file written above.
            TestGame.Start(keepSave: true);
            TestGame.Run("wait 1");
            s = Session.getInstance();
            Assert.Equal(AllyDescriptor.AType.HUMAN_VETERAN, s.players[1].currentAllies[0]);
            Assert.Equal(9500UL, s.leaderboard.records[1].score);
            Assert.True(s.gameInProgress);
            // Re-saving the loaded session unchanged must reproduce the same bytes, so every field
            // read back must equal what was written. The former file, now ".old", is the same
            // bytes too.
            s.Save();
            Assert.Equal(saved, File.ReadAllBytes(Sav));
            Assert.Equal(saved, File.ReadAllBytes(Sav + ".old"));
        }

        [Fact]
        public void ABrokenSaveGoesToTheFirstFreeBackupAndTheGameStartsFresh()
        {
            Session s = FirstStart();
            s.difficultyMode = Session.DIFFICULTY_MODE.INSANE;
            s.Save();
            // Cut inside the ally progress, after the settings (and the chosen language) are read.
            byte[] broken = File.ReadAllBytes(Sav)[..200];
            File.WriteAllBytes(Sav, broken);
            // Backup slot 1 is already taken, so the broken file is expected at slot 2.
            File.WriteAllText(Sav + "1.bak", "older");

            TestGame.Start(keepSave: true);
            TestGame.Run("wait 1");
            Assert.Equal(broken, File.ReadAllBytes(Sav + "2.bak"));
            // The failed read left the file closed.
            using (new FileStream(Sav, FileMode.Open, FileAccess.Read, FileShare.None)) { }
            // A fresh start gives Easy and asks for the language again.
            Assert.Equal(Session.DIFFICULTY_MODE.EASY, Session.getInstance().difficultyMode);
            Assert.NotNull(TestGame.Find("LanguageMenu"));
        }

        [Fact]
        public void TheLoadingIndicatorShownAgainAfterASaveStaysUp()
        {
            FirstStart();
            Session.getInstance().Save();
            LoadingIndicator.Show("Loading");
            // The 1.5-second wait checks that the indicator is still shown after the save's own
            // handling has run.
            Assert.Contains("text PermanentCanvas/LoadingText: Loading", TestGame.Run("wait 1.5", "show"));
        }

        [Fact]
        public void AVersionZeroSaveLoadsWithTheDefaultsOfTheLaterBlocks()
        {
            TestGame.Start();
            using (var w = new BinaryWriter(File.Create(Sav)))
            {
                // The version number 0 comes first, then the language code, in BinaryWriter's
                // layout.
                w.Write(0); w.Write("en");
                w.Write(true); w.Write(0.4f); w.Write(true); w.Write(0.3f);   // music, sound
                w.Write(false); w.Write(1920); w.Write(1080);                 // screen
                w.Write(true); w.Write(0.5f); w.Write(false);                 // shake, tutorial
                for (int i = 0; i < 2; i++) { w.Write(true); w.Write(false); }
                w.Write(true);                                                // skipDeathAnim
                for (int i = 0; i < 4; i++) w.Write((short)1);                // four unlocks
                for (int i = 0; i < 25; i++) w.Write((short)2);               // 5 by 5 progress
                w.Write((byte)1); w.Write(50UL); w.Write((byte)2);
                for (int i = 0; i < 10; i++) { w.Write("OLD"); w.Write(100UL); }
            }
            TestGame.Start(keepSave: true);
            TestGame.Run("wait 1");
            Session s = Session.getInstance();
            Assert.Equal(0.4f, s.settings.musicVolume);
            // The file gives no value for this entry, so 1.0 is the expected default.
            Assert.Equal(1.0f, s.settings.vibrationAmount[1]);
            Assert.True(s.settings.skipDeathAnim);
            Assert.Equal(AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC, s.allyUnlockStatus[3]);
            // Only four unlock entries were written (indices 0 to 3), so index 4 keeps its
            // default.
            Assert.Equal(AllyDescriptor.AllyUnlockStatus.LOCKED, s.allyUnlockStatus[4]);
            Assert.Equal(2, s.allyProgress[4][4]);
            // Row 5 lies outside the 5 by 5 block written, so it stays 0.
            Assert.Equal(0, s.allyProgress[5][4]);
            Assert.Equal(Session.MAX_PARTS_TO_UNLOCK_SHIP, s.partsToUnlockShip);
            Assert.Equal(Session.DIFFICULTY_MODE.NORMAL, s.difficultyMode);
            Assert.Equal("OLD", s.leaderboard.records[9].description);
            Assert.False(s.gameInProgress);
            // The language menu is expected even though the file holds "en".
            Assert.NotNull(TestGame.Find("LanguageMenu"));
        }

        [Fact]
        public void MusicAndSoundsPlayFadeAndFollowTheSettings()
        {
            FirstStart();
            Assert.Contains("audio music: main_menu_theme volume 0.15 playing", TestGame.Run("show"));
            // New game, Easy, first ship: the tutorial intro fades the title music out.
            string screen = TestGame.Run("press Attack", "wait 0.5", "press Attack", "wait 0.5", "press Attack", "wait 0.5", "show");
            Assert.Contains("audio music: main_menu_theme volume 0.15 paused", screen);
            Assert.Contains("audio sound 0: button_confirm volume 0.2", screen);
            Assert.Contains("audio sound 1: power_up volume 0.2", screen);

            MusicHandler handler = MusicHandler.currentHandler;
            handler.StartCoroutine(MusicHandler.FadeIn(handler.musicSource, 0.25f));
            // Checked partway through the 0.25-second fade, before the volume reaches 0.15.
            Assert.Contains("audio music: main_menu_theme volume 0.06 playing", TestGame.Run("wait 0.08", "show"));
            Assert.Contains("audio music: main_menu_theme volume 0.15 playing", TestGame.Run("wait 0.5", "show"));

            Session.getInstance().settings.musicOn = false;
            Session.getInstance().Save();
            TestGame.Start(keepSave: true);
            // Music off is saved; after the restart the track plays at volume 1 but muted.
            Assert.Contains("audio music: main_menu_theme volume 1 playing muted", TestGame.Run("wait 1", "show"));
        }
    }
}
