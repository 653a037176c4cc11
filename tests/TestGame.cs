using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts the game as the host does, on a save folder of its own, and runs typed commands.
    public static class TestGame
    {
        static readonly string saveFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        static StringWriter output;
        static Host.Commands commands;

        // A new start of the program; the save folder is emptied first unless keepSave.
        public static void Start(bool keepSave = false)
        {
            if (!keepSave && Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
            Directory.CreateDirectory(saveFolder);
            Application.persistentDataPath = saveFolder;
            EngineLoop.Reset();
            Application.quitRequested = false;
            Application.openedUrls.Clear();
            foreach (Type t in typeof(Session).Assembly.GetTypes())
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly && t.Namespace == null && !t.ContainsGenericParameters && f.FieldType.IsClass && f.FieldType.Assembly == t.Assembly)
                        f.SetValue(null, null);
            Rewired.ReInput.Reset();
            output = new StringWriter();
            Debug.logged -= Log;
            Debug.logged += Log;
            commands = new Host.Commands(output);
            Host.Commands.Start(saveFolder, System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"));
        }

        static void Log(string line) { output.WriteLine(line); }

        // Runs the commands and returns what the console showed meanwhile.
        public static string Run(params string[] lines)
        {
            output.GetStringBuilder().Clear();
            foreach (var line in lines) commands.Run(line);
            return output.ToString();
        }

        // Runs the commands like Run; a script that throws fails the test.
        public static string Play(params string[] lines)
        {
            string log = Run(lines);
            Assert.DoesNotContain("EXCEPTION", log);
            return log;
        }

        // Straight into BattleScene (after a new start unless newStart is false), with the run
        // prepared the way TitleScreenMenu prepares it: one player, the level, difficulty, ship,
        // team size (-1 keeps the session's) and allies, no tutorial; Random seeded so runs repeat.
        public static MasterLevelManager Battle(int level, Session.DIFFICULTY_MODE mode, ShipDescriptor.SHIP_TYPE ship = ShipDescriptor.SHIP_TYPE.BASIC,
            int teamSize = -1, bool newStart = true, params AllyDescriptor.AType[] allies)
        {
            if (newStart) Start();
            UnityEngine.Random.InitState(level);
            TranslationHandler.getInstance().SetLanguage("en");
            Session s = Session.getInstance();
            s.settings.playTutorial = false;
            s.PrepareForGame(1, level);
            s.difficultyMode = mode;
            s.players[0].SelectShip(ship);
            foreach (var a in allies)
            {
                s.allyUnlockStatus[(int)a] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
                s.players[0].SelectAlly(s.players[0].initiallySelectedAllies.Count, a);
            }
            if (teamSize >= 0) s.players[0].maxCharactersInBattle = teamSize;
            EngineLoop.LoadScene("BattleScene");
            return MasterLevelManager.activeManager;
        }

        public static GameObject Find(string name) { return GameObject.Find(name); }
    }
}
