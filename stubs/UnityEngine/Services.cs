// Stand-in for UnityEngine's static services as the scripts use them: Application (a settable
// persistentDataPath; OpenURL and Quit are recorded and printed), Screen, Input, Cursor,
// Resources.Load<TextAsset> from the game's Resources folder, SceneManager and the attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitRequested { get; set; }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Debug.Log("[application] OpenURL " + url);
        }

        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("[application] Quit");
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Mirrors the settable width and height here, whereas Unity reports the monitor's own
        /// resolution.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        // Keys reach the game through Rewired's actions; no other key is ever down.
        public static bool GetKeyDown(KeyCode key) { return false; }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Resources
    {
        // The folder that holds the game's resources (src/Resources), set by the host.
        public static string root { get; set; } = "Resources";

        public static T Load<T>(string path) where T : Object
        {
            // Any type other than TextAsset gives null here, and each call reads the file from
            // disk again, trying the extensions in order.
            if (typeof(T) != typeof(TextAsset)) return null;
            foreach (var ext in new[] { "", ".xml", ".txt", ".bytes" })
            {
                string file = System.IO.Path.Combine(root, path + ext);
                if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = System.IO.Path.GetFileName(path) };
            }
            return null;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftControl, RightControl,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public class ExecuteInEditMode : Attribute { }

    public class ImageEffectTransformsToLDR : Attribute { }

    public class PropertyAttribute : Attribute { }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal string scene;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static AsyncOperation loading;

        public static void LoadScene(string sceneName) { EngineLoop.pendingScene = sceneName; }

        // Loads over a few frames; with allowSceneActivation off it holds at 0.9, as Unity does.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // A new call replaces any load still in progress, which then never finishes. Unity can
            // run several asynchronous loads at once.
            loading = new AsyncOperation { scene = sceneName };
            return loading;
        }

        internal static void UpdateAsync()
        {
            if (loading == null) return;
            loading.progress = Math.Min(0.9f, loading.progress + 0.3f);
            if (loading.progress >= 0.9f && loading.allowSceneActivation)
            {
                loading.progress = 1f;
                EngineLoop.pendingScene = loading.scene;
                loading = null;
            }
        }

        internal static void Reset() { loading = null; }
    }
}

namespace UnityEngine.Audio { }
