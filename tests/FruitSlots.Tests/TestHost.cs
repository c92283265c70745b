using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using FruitSlots._SRC.FSM_PlayerFruit;
using FruitSlots.Example;
using SolreTec.Common.Device;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.LocalServer;
using UnityEngine;
using Xunit;
using ZalmeNo;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;

// The frame loop, the model and the singletons are static, as in Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FruitSlots.Tests
{
    // One test's world: a fresh frame loop, model and data folder, the stepped clock, and the scene if the test loads one.
    public class TestHost : IDisposable
    {
        public Scene Scene;

        public TestHost()
        {
            // Nothing of the last test survives: the frame loop, model and FSM are cleared, and
            // saved data goes to a folder of its own.
            FrameLoop.Reset();
            Settings.Model = new GameModel(new System.Collections.Generic.Dictionary<string, object>());
            Settings.Fsm = null;
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "FruitSlotsTests", Guid.NewGuid().ToString("N"));
        }

        public Scene Load(bool localServer = true, string tokenHex = null)
        {
            Scene = Scene.Load(localServer, tokenHex);
            return Scene;
        }

        // The scene loaded (with the local logic server) and its main FSM and player 1 in Ready.
        public static TestHost Ready()
        {
            var host = new TestHost();
            try
            {
                host.Load();
                // Ten seconds of the clock, in 100 ms frames, for the main FSM and player 1 to
                // reach Ready.
                Assert.True(StepUntil(() => Settings.Fsm.CurrentStateName == "Ready" && host.PlayerState(1) == "Ready", 10, 0.1f), "not ready");
            }
            catch
            {
                host.Dispose(); // the scene's singletons must not outlive a failed start
                throw;
            }

            System.Threading.Thread.Sleep(210); // the input states ignore presses for a while of the wall clock after they are made; the stepped clock outruns it
            return host;
        }

        public static void Step(float seconds, float dt = 0.05f)
        {
            // The 1e-4 margin absorbs float drift: Step(0.1f) takes two 0.05 frames, and no third
            // one when the sum lands just under 0.1.
            for (float t = 0; t < seconds - 1e-4f; t += dt)
            {
                FrameLoop.Step(dt);
            }
        }

        // Steps the clock until the condition holds (true) or the time is up (false); waits a little in real time too, for threads.
        public static bool StepUntil(Func<bool> condition, float seconds, float dt = 0.05f, int sleepMs = 0)
        {
            // The condition is checked before each frame and once more after the last, so a
            // condition already true steps nothing.
            for (float t = 0; t < seconds; t += dt)
            {
                if (condition())
                {
                    return true;
                }

                FrameLoop.Step(dt);
                if (sleepMs > 0)
                {
                    System.Threading.Thread.Sleep(sleepMs);
                }
            }

            return condition();
        }

        // Waits for what a thread does (a push of the server, an answer, a connection): the clock goes on no faster than real time
        // meanwhile, for up to 30 s.
        public static void WaitFor(Func<bool> done, string what)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Frames of 2 ms, each with a 2 ms sleep, keep the stepped clock at or behind real
            // time; the loop gives up after 30 s of wall time.
            while (!done() && clock.Elapsed.TotalSeconds < 30)
            {
                FrameLoop.Step(0.002f);
                System.Threading.Thread.Sleep(2);
            }

            // Checked again, so a timeout fails with the given message.
            Assert.True(done(), what);
        }

        // The result of the round being played, pushed by the server (what the main FSM's PlayStart waits for).
        public static void WaitForRoundResult()
        {
            // A result counts once its previous state's id is above the last one shown, which is 0
            // before any.
            WaitFor(() => Settings.Model.Get<PFruitSlotStates>("StateResponse").PrevState.Id > Settings.Model.Get("LastShowStateId", 0UL), "no round result");
        }

        // A player's button pressed and released (after `hold` seconds of the clock); the game reads input times from the wall clock,
        // so a press waits out its input pause (200 ms) in real time.
        public void Press(int player, ECustomInputCode key, float hold = 0)
        {
            // Players are numbered from 1.
            Scene.Players[player - 1].Buttons.Press(key, hold);
            // The hold, plus one frame for the release to be read.
            Step(hold + 0.05f);
            System.Threading.Thread.Sleep(210);
        }

        public string PlayerState(int player)
        {
            // Inactive players are searched too; an index that no player has throws.
            return Scene.Root.GetComponentsInChildren<FruitsPlayerMain>(true).First(p => p.Index == player).Fsm.CurrentStateName;
        }

        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        // GameClient's debug logic server and its round logic.
        public static GameTcpClientLocal LocalServer => (GameTcpClientLocal)typeof(GameClient).GetField("_gameTcpClient", Private).GetValue(GameClient.Instance);

        public static FruitSlotsServerLogic Logic => (FruitSlotsServerLogic)typeof(GameTcpClientLocal).GetField("_logic", Private).GetValue(LocalServer);

        // The local logic server's dice, scripted: each Next(...) takes the next value (landing sector, lucky extras, double game: 1 wins).
        public static void ScriptRandom(params int[] values)
        {
            // Swaps the private _random field by reflection; the local server must already exist.
            typeof(FruitSlotsServerLogic).GetField("_random", Private).SetValue(Logic, new ScriptedRandom(values));
        }

        private class ScriptedRandom : System.Random
        {
            private readonly Queue<int> _values;

            public ScriptedRandom(int[] values) => _values = new Queue<int>(values);

            /// <summary>
            /// When the script runs out, the lower bound is returned, as if the lowest value were
            /// drawn.
            /// </summary>
            public override int Next(int maxValue) => _values.Count > 0 ? _values.Dequeue() : 0;

            public override int Next(int minValue, int maxValue) => _values.Count > 0 ? _values.Dequeue() : minValue;
        }

        public static int FreePort()
        {
            // Bound to port 0 for a system-chosen port, which is then released for the caller to
            // use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            if (Scene != null)
            {
                // Destroy takes effect at the end of a frame; the zero-length step runs that frame
                // before the loop is reset.
                UnityEngine.Object.Destroy(Scene.Root);
                FrameLoop.Step(0);
            }

            FrameLoop.Reset();
        }
    }
}
