// The start of the game as a player runs it: `dotnet run --project example`. It does the host's
// part only: it starts the game-server stand-in, builds the boot scene, runs the frame loop and
// reads the player's lines from standard input, printing after each what the phone shows:
//   tap ID        tap the visible button with that id
//   hold ID SECONDS  hold a finger on that button, then lift it (a tap)
//   back          the back key
//   pause, resume leave the app and come back
//   wait SECONDS  let time pass
//   quit          leave the game (paused, then quit)
// Time runs as on a phone: frames are paced to the clock, and none run while the app is paused.
// At the end of input it leaves as Android does: the app is paused, then quit.
using System;
using System.Globalization;
using System.Diagnostics;
using System.IO;
using System.Threading;
using aldetor.brabemex;
using stubs.server;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.example
{
    public static class Program
    {
        public static int Main()
        {
            BrabeMexConfig config = Resources.Load<BrabeMexConfig>("BrabeMexconfig");
            string store = Path.Combine(Application.persistentDataPath, "server", "users.json");
            using (GameServer server = new GameServer(config.BaseURL, config.Auth, config.GameDB, store))
            {
                server.Start();
                Scenes.Start();
                run(1f);
                Console.WriteLine(Phone.Describe());
                string line;
                while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
                {
                    if (!Play(line))
                    {
                        Console.WriteLine("unknown input: " + line);
                    }
                    if (!EngineLoop.QuitRequested)
                    {
                        Console.WriteLine(Phone.Describe());
                    }
                }
                if (!EngineLoop.QuitRequested)
                {
                    leave();
                }
                EngineLoop.Frame();
            }
            return 0;
        }

        /// <summary>
        /// Does what one line of input says, then lets a moment pass as a finger would.
        /// </summary>
        private static bool Play(string _line)
        {
            string[] words = _line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            float seconds;
            switch (words[0])
            {
                case "tap":
                    if (words.Length != 2 || !Phone.Tap(words[1]))
                    {
                        return false;
                    }
                    break;
                case "hold":
                    Button held = words.Length == 3 ? Phone.Find(words[1]) : null;
                    if (held == null || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        return false;
                    }
                    held.SetPressed(true);
                    run(seconds);
                    held.SetPressed(false);
                    held.onClick.Invoke();
                    break;
                case "back":
                    EngineLoop.PressKey(KeyCode.Escape);
                    break;
                case "pause":
                    paused = true;
                    EngineLoop.SetPaused(true);
                    return true;
                case "resume":
                    paused = false;
                    EngineLoop.SetPaused(false);
                    break;
                case "wait":
                    if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        return false;
                    }
                    run(seconds);
                    return true;
                case "quit":
                    leave();
                    return true;
                default:
                    return false;
            }
            run(0.5f);
            return true;
        }

        private static bool paused;

        /// <summary>
        /// Leaves as Android does: the app is paused, then quit.
        /// </summary>
        private static void leave()
        {
            if (!paused)
            {
                EngineLoop.SetPaused(true);
            }
            Application.Quit();
        }

        private static void run(float _seconds)
        {
            if (paused)
            {
                Thread.Sleep(TimeSpan.FromSeconds(_seconds));
                return;
            }
            Stopwatch clock = Stopwatch.StartNew();
            int frames = (int)Math.Ceiling(_seconds / EngineLoop.FrameTime);
            for (int i = 1; i <= frames && !EngineLoop.QuitRequested; ++i)
            {
                EngineLoop.Frame();
                double ahead = i * EngineLoop.FrameTime * 1000 - clock.ElapsedMilliseconds;
                if (ahead > 0)
                {
                    Thread.Sleep((int)ahead);
                }
            }
        }
    }
}
