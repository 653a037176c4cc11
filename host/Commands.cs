using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The typed commands: the player's hands on the controller, and a look at the screen.
    //   press ACTION [PLAYER]      down for one frame, then up
    //   hold ACTION [PLAYER]       down until release
    //   release ACTION [PLAYER]
    //   axis ACTION VALUE [PLAYER] e.g. "axis Move Vertical -1"; stays until set again
    //   wait SECONDS               run the game for that much game time (frames of 0.02 s)
    //   show                       the active scene, every active UI text, hp on screen
    //   quit
    public partial class Commands
    {
        readonly TextWriter output;
        public bool quit;

        public Commands(TextWriter output) { this.output = output; }

        // Sets up the player's folders and scenes, then loads the loading screen.
        public static void Start(string saveFolder, string resourcesFolder)
        {
            Directory.CreateDirectory(saveFolder);
            Application.persistentDataPath = System.IO.Path.GetFullPath(saveFolder);
            UnityEngine.Resources.root = resourcesFolder;
            Scenes.RegisterAll();
            EngineLoop.LoadScene(Scenes.Loading);
        }

        public void Run(string line)
        {
            var words = new List<string>(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (words.Count == 0 || words[0].StartsWith("#")) return;
            string verb = words[0].ToLowerInvariant();
            words.RemoveAt(0);
            switch (verb)
            {
                case "press":
                    Input(words, out Player p, out string action);
                    p.SetButton(action, true);
                    EngineLoop.Step();
                    p.SetButton(action, false);
                    break;
                case "hold":
                    Input(words, out p, out action);
                    p.SetButton(action, true);
                    break;
                case "release":
                    Input(words, out p, out action);
                    p.SetButton(action, false);
                    break;
                case "axis":
                    int at = words.FindIndex(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
                    if (at < 1) throw new ArgumentException("axis ACTION VALUE [PLAYER]");
                    float value = float.Parse(words[at], CultureInfo.InvariantCulture);
                    int player = at + 1 < words.Count ? int.Parse(words[at + 1]) : 0;
                    ReInput.players.GetPlayer(player).SetAxis(string.Join(" ", words.GetRange(0, at)), value);
                    break;
                case "wait":
                    EngineLoop.Run(float.Parse(words[0], CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    quit = true;
                    break;
                default:
                    throw new ArgumentException("unknown command: " + verb);
            }
        }

        static void Input(List<string> words, out Player player, out string action)
        {
            int p = 0;
            if (words.Count > 1 && int.TryParse(words[words.Count - 1], out p)) words.RemoveAt(words.Count - 1);
            player = ReInput.players.GetPlayer(p);
            action = string.Join(" ", words);
        }

        void Show()
        {
            output.WriteLine("scene: " + EngineLoop.activeScene);
            foreach (var go in EngineLoop.Objects())
            {
                if (!go.activeInHierarchy) continue;
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled && text.text.Length > 0)
                    output.WriteLine("text " + PathOf(go.transform) + ": " + text.text.Replace("\n", "\\n"));
            }
            // The control the menus last selected, as a selection indicator shows it on screen.
            if (Selectable.current != null && Selectable.current.gameObject.activeInHierarchy)
                output.WriteLine("selected " + PathOf(Selectable.current.transform));
            ShowBattle();
            ShowAudio();
        }

        // The hp of ships and enemies on screen (CommandsBattle.cs) and what the audio sources
        // play (CommandsAudio.cs).
        partial void ShowBattle();
        partial void ShowAudio();

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
        }
    }
}
