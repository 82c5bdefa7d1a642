using System;
using System.Diagnostics;
using System.IO;

namespace Follower.Tests
{
    /// <summary>
    /// Runs the built example in a folder of its own with typed commands, and returns what it printed.
    /// </summary>
    static class Game
    {
        // What `look` prints for the player, and for the first form of the pet above them.
        public const string Player = "Player at (2, 0, 5) scale (1, 1, 1)\n";
        public const string Pet = "dronefleshsnakeeye(Clone) at (2, 3, 5) scale (1, 1, 1), enemy PlayerDrone";
        // The second form, the game's Drone.
        public const string Drone = "Drone(Clone) at (2, 3, 5) scale (1, 1, 1), enemy PlayerDrone";

        public static readonly string Built = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("example", "bin"));

        /// <summary>
        /// A new folder, with the saved settings that it starts from, such as "maincode.creds=5000".
        /// </summary>
        public static string Folder(string settings = "")
        {
            var folder = Directory.CreateTempSubdirectory("follower").FullName;
            Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
            File.WriteAllText(Path.Combine(folder, "BepInEx", "config", "examplemods.follower.cfg"), settings);
            return folder;
        }

        public static string Run(string folder, string commands, string program = null)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(program ?? Built, "Example.dll") + "\"")
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using var process = Process.Start(start);
            process.StandardInput.Write(commands + "\nquit\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        public static string Play(string commands, string settings = "") => Run(Folder(settings), commands);
    }
}
