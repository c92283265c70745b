// Does the host's part: what Unity does when it loads the FruitSlots scene, then its frame loop, on the Unity stand-in.
// Typed lines press the players' buttons: "<player> <key>" (key: an ECustomInputCode name) or "<player> <key> hold <seconds>";
// other lines go to the game server stand-in as operator/cash desk commands (cashin 1 500, jackpot 2 1000, restart ...); "quit" ends.
// Once a second it prints what the screen shows: a line for the main state, a line a player.
// --local plays with GameClient's debug logic server instead of the server stand-in; if the game server's port is taken, it plays with
// the server there (operator commands are then typed to that server).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using FruitSlotsServer;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using SolreTec;
using SolreTec.Common.Device;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FruitSlots.Example
{
    public static class Program
    {
        /// <summary>
        /// One typed line is taken at most every 0.3 s of frame time, so lines pasted together are
        /// played out one after another.
        /// </summary>
        private const float InputPace = 0.3f; // the game takes a button at most every 200 ms

        public static void Main(string[] args)
        {
            var log = (Hierarchy)LogManager.GetRepository(typeof(Program).Assembly);
            log4net.Config.BasicConfigurator.Configure(log);
            log.Root.Level = Level.Info;

            bool local = args.Contains("--local");
            GameServer server = null;
            if (!local)
            {
                int port = Cfg.ServerConnectionConfig[UrlType.Local].PortTcp;
                server = new GameServer(port, Cfg.HttpPort, Cfg.RoundSeconds * 1000L, Cfg.StartBalance);
                try
                {
                    server.Start();
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                    Console.WriteLine($"Port {port} is taken: playing with the game server there");
                    server = null;
                }
            }

            // Console.ReadLine blocks, so input is read on its own thread and the frame loop keeps
            // stepping while nobody types.
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                // When input ends, the loop stops once every queued line has been taken, because
                // IsCompleted is true only when the collection is both completed and empty.
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Scene scene = Scene.Load(local);
            var clock = Stopwatch.StartNew();
            float nextInput = 0, nextPrint = 1;
            while (!lines.IsCompleted)
            {
                // Passes the wall-clock time that the frame clock has not yet had. For example,
                // stopwatch 5.02 s and Time.time 5.00 s give a 0.02 s step.
                FrameLoop.Step((float)clock.Elapsed.TotalSeconds - Time.time);
                if (Time.time >= nextInput && lines.TryTake(out string line))
                {
                    nextInput = Time.time + InputPace;
                    if (line.Trim() == "quit")
                        break;
                    Input(scene, server, line);
                }

                if (Time.time >= nextPrint)
                {
                    // Adding 1 rather than setting Time.time + 1 keeps the prints on whole seconds
                    // even when a frame lands late.
                    nextPrint += 1;
                    Print(scene);
                }

                Thread.Sleep(20);
            }

            UnityEngine.Object.Destroy(scene.Root);
            // In Unity, Destroy takes effect at the end of a frame, so one more zero-length step
            // runs before the server is disposed.
            FrameLoop.Step(0);
            server?.Dispose();
        }

        private static void Input(Scene scene, GameServer server, string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float hold = 0;
            // Players are numbered from 1. Seconds parse with the invariant culture ("1.5", not
            // "1,5"). A four-word line whose third word is not "hold" presses with no hold. A
            // "hold" line with bad seconds goes to the server instead.
            if (words.Length >= 2 && int.TryParse(words[0], out int player) && player >= 1 && player <= scene.Players.Length
                && Enum.TryParse(words[1], true, out ECustomInputCode key)
                && (words.Length != 4 || words[2] != "hold" || float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out hold)))
            {
                scene.Players[player - 1].Buttons.Press(key, hold);
            }
            else if (server == null || !server.Command(line))
            {
                Console.WriteLine($"? {line}");
            }
        }

        private static void Print(Scene scene)
        {
            string sceneName = SceneManager.GetActiveScene().name;
            // The idle field takes the place of the lamp part.
            bool idle = ZalmeNo.Settings.Model?.GetBool("FieldIdleActive") ?? false;
            int stars = scene.StarsInFlight;
            Console.WriteLine($"[{Time.time,6:0.0}s] {ZalmeNo.Settings.Fsm?.CurrentStateName} timer {scene.Timer.text}"
                + $" jackpots {string.Join(", ", scene.Jackpots.Where(j => j.gameObject.activeSelf).Select(j => j.text))}"
                + Part("scene", sceneName != scene.Root.name ? sceneName : null)
                + (idle ? " | idle field" : Part("lamp", scene.Lamp))
                + Part("stop", scene.Stop)
                + Part("stars", stars > 0 ? stars.ToString() : null));
            for (int i = 0; i < scene.Players.Length; i++)
            {
                PlayerView p = scene.Players[i];
                Console.WriteLine($"  P{i + 1} balance {p.Balance.text} | win {p.Win.text} | {p.TotalBet.text} | {p.Start.text} | {p.Tooltip.text} | {p.Status} | on {p.Selected}"
                    + Part("bets", p.Bets)
                    + Part("risk", p.RiskGame.activeSelf ? p.Double.text : null)
                    + Part("popup", p.Popup)
                    + Part("", p.WinPopup)
                    + Part("", p.Error.gameObject.activeInHierarchy ? p.Error.text : null));
            }
        }

        // " | label value" when there is a value to show.
        private static string Part(string label, string value) => string.IsNullOrEmpty(value) ? "" : $" | {label}{(label == "" ? "" : " ")}{value}";
    }
}
