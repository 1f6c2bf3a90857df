using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: plays the Unity player's part. Registers the scene builders, loads the boot scene,
    /// runs frames and takes one command a line on standard input (README: "Playing").
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Player.Boot();
            string line;
            while (!EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null)
            {
                Player.Execute(line);
            }
            Player.Shutdown();
            return 0;
        }
    }

    /// <summary>
    /// What the host and the tests share: the boot, and the commands of a line.
    /// </summary>
    public static class Player
    {
        public static string RepoFolder { get; private set; }

        /// <summary>
        /// Points the engine at src/Resources and the save folder, registers the scenes and loads "Loading".
        /// </summary>
        public static void Boot(string saveFolder = null)
        {
            EngineHost.Reset();
            RepoFolder = findRepoFolder();
            EngineHost.ResourcesFolder = Path.Combine(RepoFolder, "src", "Resources");
            EngineHost.PersistentDataPath = saveFolder ?? Environment.GetEnvironmentVariable("GAME_SAVE_DIR")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            Scenes.RegisterAll();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
            EngineHost.Step();
        }

        public static void Shutdown()
        {
            Scenes.Shutdown();
        }

        /// <summary>
        /// Runs one command line; any line that isn't a host command goes to the developer console.
        /// </summary>
        public static void Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            switch (words[0])
            {
                case "wait":
                    EngineHost.Run(number(words, 1, 1f));
                    return;
                case "tap":
                    Pointer.Tap(argument(line));
                    EngineHost.Step();
                    return;
                case "type":
                    typeText(argument(line));
                    EngineHost.Step();
                    return;
                case "drag":
                    Pointer.Drag(words[1], number(words, 2, 0f), number(words, 3, 0f), number(words, 4, 0f));
                    return;
                case "touch":
                    Pointer.Touch(number(words, 1, 0f), number(words, 2, 0f));
                    return;
                case "key":
                    holdKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), number(words, 2, 0f));
                    return;
                case "screen":
                    Console.Write(ScreenPrinter.Describe());
                    return;
                case "help":
                    foreach (string command in ConsoleCommandManager.ListCommands())
                    {
                        Console.WriteLine(command);
                    }
                    return;
                default:
                    ConsoleCommandManager.RunCommand(line);
                    EngineHost.Step();
                    return;
            }
        }

        static void holdKey(KeyCode key, float seconds)
        {
            EngineHost.SetKey(key, true);
            EngineHost.Step();
            if (seconds > 0f)
            {
                EngineHost.Run(seconds);
            }
            EngineHost.SetKey(key, false);
            EngineHost.Step();
        }

        /// <summary>"type PATH TEXT": the text is the rest of the line after the path (it may hold spaces).</summary>
        static void typeText(string rest)
        {
            int space = rest.IndexOf(' ');
            Keyboard.Type(space < 0 ? rest : rest.Substring(0, space), space < 0 ? string.Empty : rest.Substring(space + 1));
        }

        static string argument(string line)
        {
            string trimmed = line.Trim();
            int space = trimmed.IndexOf(' ');
            return space < 0 ? string.Empty : trimmed.Substring(space + 1).Trim();
        }

        static float number(string[] words, int index, float fallback)
        {
            return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
        }

        static string findRepoFolder()
        {
            string folder = AppContext.BaseDirectory;
            while (folder != null && !File.Exists(Path.Combine(folder, "Game.sln")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            return folder ?? Directory.GetCurrentDirectory();
        }
    }
}
