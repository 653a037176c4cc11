using System.Collections.Generic;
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

        [Fact]
        public void TheDialogBoxTypesTheTranslatedLineWithPausesSlowsTimeAndCloses()
        {
            TestGame.Start();
            TestGame.Run("wait 1");
            TranslationHandler.getInstance().SetLanguage("en");
            DialogBox db = null;
            Sprite robo = new Sprite("robo_normal");
            EngineLoop.Build(() =>
            {
                var go = new GameObject("DialogBox");
                go.SetActive(false);
                db = go.AddComponent<DialogBox>();
                db.dialogText = new GameObject("Text").AddComponent<Text>();
                db.charName = new GameObject("Name").AddComponent<Text>();
                db.mascotImage = new GameObject("Portrait").AddComponent<Image>();
                db.activeBg = new GameObject("ActiveBg").AddComponent<Image>();
                db.activeFg = new GameObject("ActiveFg").AddComponent<Image>();
                db.portraitOverlay = new GameObject("PortraitOverlay").AddComponent<Image>();
                db.textOverlay = new GameObject("TextOverlay").AddComponent<Image>();
                db.dialogBg = new GameObject("Bg").AddComponent<Image>();
                db.portraitList = new[] { new DialogBox.CharacterPortrait { portraitName = "robo_normal", sprite = robo } };
                db.possibleShowSounds = new AudioClip[0];
            });
            bool closed = false;
            // As LevelEvents.advanceDialogs does, the close of one line shows the next.
            db.Show("robo_normal", "robo_name", "robo_death_1", () => db.Show("robo_normal", "p2_name", "p2_name", () => closed = true), true);
            Assert.Equal("Robot", db.charName.text);
            Assert.Same(robo, db.mascotImage.sprite);

            EngineLoop.Run(1.1f);
            Assert.Equal("Systems failing...", db.dialogText.text);
            Assert.Equal(0.6f, Time.timeScale, 2);
            EngineLoop.Run(1.1f);
            Assert.Equal("Systems failing... I am going down!", db.dialogText.text);
            Assert.False(closed);

            EngineLoop.Run(1f + Session.getInstance().settings.dialogueDuration * 2 + 2f);
            Assert.Equal("Player 2", db.dialogText.text);
            Assert.Equal(1f, Time.timeScale);
            EngineLoop.Run(1f + Session.getInstance().settings.dialogueDuration * 2 + 2f);
            Assert.True(closed);
            Assert.False(db.gameObject.activeSelf);
        }
    }
}
