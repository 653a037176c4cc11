using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    static partial class Scenes
    {
        static void BuildTitle()
        {
            GameObject holder = Obj("MusicHolder");
            MusicHolder clips = holder.Add<MusicHolder>();
            clips.mainMenuTheme = Clip("main_menu_theme");
            clips.confirmSound = Clip("button_confirm");
            clips.cancelSound = Clip("button_cancel");

            GameObject canvas = UI("Canvas", null);
            GameObject titleObject = UI("TitleScreenMenu", canvas.transform);
            TitleScreenMenu title = titleObject.Add<TitleScreenMenu>();

            GameObject main = UI("MainMenu", canvas.transform);
            title.mainMenu = main;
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
            Menu(language, 0,
                Button<Button>("English", language.transform, "English", title.SelectEnglish),
                Button<Button>("Russian", language.transform, "Русский", title.SelectRussian));

            title.modeDescription = Label("ModeDescription", canvas.transform, "");
            title.fullScreenBlocker = Picture("FullScreenBlocker", canvas.transform);
            title.loadingText = Label("LoadingText", canvas.transform, "");

            GameObject toast = UI("ToastPanel", canvas.transform);
            ToastPanel toastPanel = toast.Add<ToastPanel>();
            toastPanel.img = toast.Add<Image>();
            toastPanel.toastText = Label("ToastText", toast.transform, "");
            toastPanel.closeBtn = Picture("CloseButton", toast.transform);

            GameObject modal = UI("ModalQuestionPanel", canvas.transform);
            ModalQuestionPanel question = modal.Add<ModalQuestionPanel>();
            question.questionText = Label("QuestionText", modal.transform, "");
            question.yesButton = Button<Button>("Yes", modal.transform, "", question.ClickYes);
            question.noButton = Button<Button>("No", modal.transform, "", question.ClickNo);
            question.activeMenu = Menu(UI("Choices", modal.transform), 0, question.yesButton, question.noButton);
        }
    }
}
