// The start: does Unity's part for the game. Builds the scene (SceneBuilder), then runs frames in
// real time and, between frames, plays the lines read from standard input as the player's input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityStub;

namespace Example
{
    public static class Program
    {
        private const string Usage =
            "usage: Example [SAVE_FOLDER [SERVER_PORT [DATA_FOLDER]]]\n" +
            "input lines: click NAME | type NAME TEXT | wait SECONDS | background | foreground | quit";

        /// <summary>The game's version, as Unity's player settings give it.</summary>
        private const string GameVersion = "1.0";

        private const float FrameTime = 1f / 60f;

        /// <summary>As Unity's Maximum Allowed Timestep: a stall never makes one frame longer.</summary>
        private const float MaxFrameTime = 1f / 3f;

        private static readonly ConcurrentQueue<string> s_lines = new ConcurrentQueue<string>();
        private static volatile bool s_inputEnded;

        public static int Main(string[] args)
        {
            if (args.Length > 3 || (args.Length > 0 && (args[0] == "-h" || args[0] == "--help")))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            var saveFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
            var port = 7777;
            if (args.Length > 1 && (!int.TryParse(args[1], out port) || port <= 0 || port > 65535))
            {
                Console.Error.WriteLine("bad server port: " + args[1] + "\n" + Usage);
                return 2;
            }
            var dataFolder = args.Length > 2 ? Path.GetFullPath(args[2]) : FindDataFolder();
            if (dataFolder == null || !File.Exists(Path.Combine(dataFolder, "ActionsData.xml")))
            {
                Console.Error.WriteLine("no game data folder found" + (dataFolder != null ? " at " + dataFolder : "") + "\n" + Usage);
                return 2;
            }

            Directory.CreateDirectory(saveFolder);
            Host.PersistentDataPath = saveFolder;
            Host.Version = GameVersion;
            Host.Echo = true;

            SceneBuilder.Build(dataFolder, port);

            new Thread(ReadInput) { IsBackground = true, Name = "stdin" }.Start();

            var clock = Stopwatch.StartNew();
            var last = clock.Elapsed.TotalSeconds;
            while (!Host.QuitRequested)
            {
                string line;
                while (!Host.QuitRequested && s_lines.TryDequeue(out line))
                {
                    Handle(line);
                    // Game time run by a command is not real time of the next frame.
                    last = clock.Elapsed.TotalSeconds;
                }
                if (Host.QuitRequested)
                    break;
                if (s_inputEnded && s_lines.IsEmpty)
                {
                    Quit();
                    break;
                }

                var now = clock.Elapsed.TotalSeconds;
                Host.Frame((float)Math.Min(now - last, MaxFrameTime));
                last = now;

                var sleep = FrameTime - (clock.Elapsed.TotalSeconds - now);
                if (sleep > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(sleep));
            }
            Console.Out.Flush();
            return 0;
        }

        private static void ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                s_lines.Enqueue(line);
            s_inputEnded = true;
        }

        private static void Handle(string line)
        {
            var text = line.Trim();
            if (text.Length == 0 || text.StartsWith("#"))
                return;
            Console.WriteLine("> " + text);
            var parts = text.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var command = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            float seconds;
            switch (command)
            {
                case "click":
                    if (rest == "")
                        break;
                    Host.Click(rest);
                    return;
                case "type":
                    var nameAndText = rest.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (nameAndText.Length == 0)
                        break;
                    Host.Type(nameAndText[0], nameAndText.Length > 1 ? nameAndText[1] : "");
                    return;
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                        break;
                    Host.Run(seconds);
                    return;
                case "background":
                    Host.ApplicationPause(true);
                    return;
                case "foreground":
                    Host.ApplicationPause(false);
                    return;
                case "quit":
                    Quit();
                    return;
            }
            Console.WriteLine("? " + Usage.Substring(Usage.IndexOf("input lines", StringComparison.Ordinal)));
        }

        /// <summary>Quits as Unity does: OnApplicationQuit to every script, then a last frame.</summary>
        private static void Quit()
        {
            Host.Quit();
            Host.Frame(FrameTime);
        }

        /// <summary>The repo's data/ folder, looked for above the program and above the current directory.</summary>
        private static string FindDataFolder()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var data = Path.Combine(dir.FullName, "data");
                    if (File.Exists(Path.Combine(data, "ActionsData.xml")) && File.Exists(Path.Combine(data, "strings.json")))
                        return data;
                }
            }
            return null;
        }
    }
}
