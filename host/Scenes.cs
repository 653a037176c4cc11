/*
 * Registers each scene's builder under its scene name and builds the loading scene. That scene
 * holds a canvas with a loading indicator, a MusicHandler with one music source and eight more
 * sources on a child, and the loading screen's progress bar and icon.
 */
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    // The game's scenes, built in code with the objects the scripts read, wired as the editor
    // would wire them. Art is blank.
    static partial class Scenes
    {
        public const string Loading = "LoadingScreen";

        public static void RegisterAll()
        {
            // These names must match the scene names the game loads; BattleScene is also the name
            // ShowBattle checks.
            EngineLoop.RegisterScene(Loading, BuildLoading);
            EngineLoop.RegisterScene("TitleScreen", BuildTitle);
            EngineLoop.RegisterScene("BattleScene", BuildBattle);
        }

        static void BuildLoading()
        {
            GameObject canvas = UI("PermanentCanvas", null);
            canvas.Add<Canvas>();
            canvas.Add<PermanentCanvas>();
            LoadingIndicator indicator = canvas.Add<LoadingIndicator>();
            // The indicator reads the Canvas added just above, so the Canvas must be added first.
            indicator.parentCanvas = canvas.GetComponent<Canvas>();
            indicator.loadingIcon = Picture("LoadingIcon", canvas.transform, false).gameObject;
            indicator.loadingText = Label("LoadingText", canvas.transform, "");
            // The icon and the text both start hidden.
            indicator.loadingText.gameObject.SetActive(false);
            indicator.unscaledTime = true;

            GameObject music = Obj("MusicHandler");
            MusicHandler handler = music.Add<MusicHandler>();
            handler.musicSource = music.Add<AudioSource>();
            GameObject soundPlayer = Obj("SoundPlayer", music.transform);
            // Eight AudioSources share one child object, apart from the music source on the
            // handler's own object.
            for (int i = 0; i < 8; i++) soundPlayer.Add<AudioSource>();

            GameObject screen = UI("LoadingScreen", null);
            LoadingScreen loading = screen.Add<LoadingScreen>();
            GameObject bar = UI("ProgressBar", screen.transform);
            loading.progressBarFront = Picture("ProgressBarFront", bar.transform);
            loading.loadIcon = Picture("LoadIcon", screen.transform);
        }
    }
}
