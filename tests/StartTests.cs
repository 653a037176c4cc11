/*
 * Checks the first start and the language choice. On an empty save folder the title screen shows
 * only the language menu, with no language selected. Confirming a language writes the save, and a
 * restart on that save goes straight to the main menu. Choosing Russian translates the menu text,
 * and it is still Russian after a restart.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartAsksForTheLanguageThenTheSaveBringsBackTheMainMenu()
        {
            TestGame.Start();
            string log = TestGame.Run("wait 1");
            Assert.Contains("[scene] loading TitleScreen", log);
            Assert.NotNull(TestGame.Find("LanguageMenu"));
            Assert.Null(TestGame.Find("MainMenu"));
            Assert.Equal(Settings.SupportedLanguage.NOT_SELECTED, Session.getInstance().settings.currentLanguage);

            // Attack confirms the highlighted entry; the wait gives the save time to be written.
            TestGame.Run("press Attack", "wait 0.5");
            Assert.True(System.IO.File.Exists(Session.SAVE_FILE_PATH));

            TestGame.Start(keepSave: true);
            TestGame.Run("wait 1");
            Assert.NotNull(TestGame.Find("MainMenu"));
            Assert.Null(TestGame.Find("LanguageMenu"));
        }

        [Fact]
        public void ChoosingRussianTranslatesTheMenuAndComesBackOnTheNextStart()
        {
            TestGame.Start();
            // Pushing the axis down one step and releasing it moves the selection to Russian
            // before Attack confirms it.
            string screen = TestGame.Run("wait 1", "axis Move Vertical -1", "wait 0.1", "axis Move Vertical 0", "press Attack", "wait 0.5", "show");
            Assert.Contains("Canvas/MainMenu/NewGame/Text: Новая игра", screen);
            Assert.Equal(Settings.SupportedLanguage.RU, Session.getInstance().settings.currentLanguage);
            // A key with no translation comes back unchanged.
            Assert.Equal("unknown_key", TranslationHandler.Translate("unknown_key"));

            TestGame.Start(keepSave: true);
            screen = TestGame.Run("wait 1", "show");
            Assert.Contains("Canvas/MainMenu/Continue/Text: Продолжить", screen);
        }
    }
}
