// The start: plays the engine's part for the game assembly (scene load, runtime-initialize methods, frame loop, input lines, printed output).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public const string DefaultScene = "Noname_MainMenu_Debug";

        public static int Main(string[] args)
        {
            var scene = DefaultScene;
            int? frames = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--frames" && i + 1 < args.Length) frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else scene = args[i];
            }

            Application.systemLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru"
                ? SystemLanguage.Russian
                : SystemLanguage.English;
            var input = Console.IsInputRedirected || frames == null ? Console.In : TextReader.Null;
            Run(scene, frames, input);
            return 0;
        }

        /// <summary>
        /// Opens the scene and runs frames: each input line is applied before the next frame,
        /// "wait N" runs N frames, "quit" or the end of input stops (with --frames, the run goes on
        /// to N frames and stops there).
        /// </summary>
        public static void Run(string scene, int? frames, TextReader input)
        {
            Scenes.RegisterAll();
            if (!UnityEngine.SceneManagement.SceneManager.HasScene(scene))
                throw new ArgumentException($"Unknown scene '{scene}'");
            EngineLoop.Boot(scene, typeof(Solbetor.Core.YuCoApplication).Assembly);

            var ran = 0;
            bool Step()
            {
                if (frames.HasValue && ran >= frames.Value) return false;
                EngineLoop.Frame();
                ran++;
                return !EngineLoop.QuitRequested;
            }

            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") return;
                if (line.StartsWith("where "))
                {
                    Where(line.Substring(6).Trim());
                    continue;
                }
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var count = 1;
                if (parts[0] == "wait")
                    count = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 1;
                else if (!EngineLoop.Input(line))
                    Console.WriteLine($"(input not understood: {line})");
                for (var i = 0; i < count; i++)
                    if (!Step()) return;
            }

            while (frames.HasValue && Step()) { }
        }

        /// <summary>
        /// The input line "where NAME" (no frame runs): prints each object of that name with its
        /// world position, rotation (Euler) and whether it is active, as the screen would show it.
        /// </summary>
        private static void Where(string name)
        {
            var found = UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsInactive.Include, FindObjectsSortMode.None).Where(t => t.name == name).ToArray();
            if (found.Length == 0) Debug.Log($"[where] {name}: none");
            foreach (var t in found)
                Debug.Log($"[where] {name} at {t.position.ToString("0.00", CultureInfo.InvariantCulture)} rot {t.eulerAngles.ToString("0", CultureInfo.InvariantCulture)}" +
                          (t.gameObject.activeInHierarchy ? " active" : " inactive"));
        }
    }
}
