using System;
using System.IO;
using UnityEngine;

namespace Host
{
    // Plays the Unity player's part: starts the loading screen and runs the frames that the typed
    // commands ask for. Usage: dotnet run --project host [SAVE_FOLDER] < commands
    static class Program
    {
        static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            string saveFolder = args.Length > 0 ? args[0] : System.IO.Path.Combine(Directory.GetCurrentDirectory(), "save");
            Commands.Start(saveFolder, System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"));
            var commands = new Commands(Console.Out);
            string line;
            while (!commands.quit && !Application.quitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                try
                {
                    commands.Run(line);
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException)
                {
                    Console.WriteLine("? " + e.Message);
                }
            }
            return 0;
        }
    }
}
