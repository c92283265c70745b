/*
 * Drives whole rounds through the loaded scene: TestHost loads it, steps the frame clock, scripts
 * the local server's random draws and presses players' buttons, while the helpers read the main
 * FSM's state, the model's bets and balances and the reels' images. ReadyHost waits for Ready and
 * moves reel i to x = i, so a star's x tells which reel it reached. The round tests follow the
 * main FSM from Init through the spin and win back to Ready. The player tests follow one player's
 * states through betting, waiting, cancelling, losing and errors, and the rule tests cover bet
 * limits, held buttons and selector wrapping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using FruitSlots._SRC;
using FruitSlots._SRC.Data;
using FruitSlots._SRC.Field;
using SolreTec.Common.SingleGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalmeNo;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Tools;
using ZalmeNo.Tools.Anims.VFX;
using Key = SolreTec.Common.Device.ECustomInputCode;

namespace FruitSlots.Tests
{
    // The round as the main FSM plays it, and a player's bets and round, through the scene and its buttons.
    // Server sectors (reel = 23 - sector): 9 is Cherry x3, 0 is Triple, 14 is lucky.
    public class GameFlowTests
    {
        private static string Main => Settings.Fsm.CurrentStateName;

        // The scene loaded and in Ready; reel i stands at x = i.
        private static TestHost ReadyHost()
        {
            TestHost host = TestHost.Ready();
            PlaceReels(host);
            return host;
        }

        private static void PlaceReels(TestHost host)
        {
            for (int i = 0; i < 24; i++)
            {
                // Reel positions come from the scene's layout; placing reel i at x = i lets the
                // star test compare positions with reel indices directly.
                Reel(host, i).transform.position = new Vector3(i, 0, 0);
            }
        }

        /// <summary>
        /// Includes inactive objects, because the searched parts may be hidden when looked up;
        /// First throws if no component has the name.
        /// </summary>
        private static T Find<T>(TestHost host, string name) where T : Component =>
            host.Scene.Root.GetComponentsInChildren<T>(true).First(c => c.name == name);

        /// <summary>
        /// Searches from the parent of player 1's buttons, so the name resolves inside that
        /// player's part and not another player's copy.
        /// </summary>
        private static T PlayerPart<T>(TestHost host, string name) where T : Component =>
            host.Scene.Players[0].Buttons.transform.parent.GetComponentsInChildren<T>(true).First(c => c.name == name);

        private static ReelSector Reel(TestHost host, int index) => host.Scene.Reels[index];

        /// <summary>
        /// A reel counts as lit while its Background image has any alpha.
        /// </summary>
        private static bool Lit(TestHost host, int index) => Reel(host, index).GetComponentsInChildren<Image>(true).First(i => i.name == "Background").color.a > 0;

        /// <summary>
        /// A won reel is one whose Frame image has a sprite; the indices come back in ascending
        /// order, so they can be compared with a fixed array.
        /// </summary>
        private static int[] WonReels(TestHost host) => Enumerable.Range(0, 24)
            .Where(i => Reel(host, i).GetComponentsInChildren<Image>(true).First(im => im.name == "Frame").sprite != null).ToArray();

        private static bool AnyLit(TestHost host) => Enumerable.Range(0, 24).Any(i => Lit(host, i));

        /// <summary>
        /// Reads 0 both when the bets dictionary is absent and when it has no entry for the fruit.
        /// </summary>
        private static int Bet(EFruitsType fruit) =>
            Settings.Model.Get<Dictionary<EFruitsType, int>>("P1PlayerBets")?.GetValueOrDefault(fruit) ?? 0;

        private static long Balance => Settings.Model.GetLong("P1BalanceReal");

        private static bool Shown(TestHost host, string anim) => PlayerPart<AxAnim>(host, anim).IsPlaying;

        // Cherry x1 placed from Ready: FirstButton bets on the selected sector 1, Cherry; Up selects Start (before it: 101, 102).
        private static void BetOneCherryAndStart(TestHost host, int player = 1)
        {
            host.Press(player, Key.FirstButton);
            host.Press(player, Key.ScrollMoveUp);
            // Checked before the second press, so a wrong selection fails here and not as a wrong
            // bet later.
            Assert.Equal(102, Settings.Model.GetInt($"P{player}SelectSector"));
            host.Press(player, Key.FirstButton);
        }

        [Fact]
        public void MainFsm_PlaysARound_InitReadyPlayStartPlayStopWinReady()
        {
            using var host = new TestHost();
            // Load is used instead of ReadyHost so that the Init state and the loading bar can be
            // seen before Ready.
            host.Load();
            Image bar = Find<Image>(host, "LoadingBar");
            TestHost.Step(0.1f);
            Assert.Equal("Init", Main);
            // Only 0.1 s in, the bar must not have passed half, which shows it fills over the
            // loading time and not all at once.
            Assert.InRange(bar.fillAmount, 0f, 0.5f);
            Assert.True(TestHost.StepUntil(() => Main == "Ready", 3));
            Assert.Equal(10, Settings.Model.GetInt("BetCost")); // from the server's info
            Assert.True(Time.time >= 1f, "Ready before the 1 s loading screen ended");
            Assert.Equal(1f, bar.fillAmount);

            // Placed only now because ReadyHost was not used and the reels' positions are set
            // after loading.
            PlaceReels(host);
            Assert.NotEqual("", host.Scene.Timer.text); // Ready counts down to the spin
            var statuses = new List<EFruitGameStatus> { EFruitGameStatus.Bet };
            // The list starts with Bet, the status already held in Ready, because the handler
            // hears only later changes.
            Settings.Model.EventManager.AddAction<EFruitGameStatus>(Constants.OnChanged("GameStatus"), statuses.Add);

            TestHost.ScriptRandom(14, 2, 9, 0); // lucky landing (reel 9), two extras: sectors 9 and 0 (reels 14, 23)
            Assert.True(TestHost.StepUntil(() => Main != "Ready", 20, 0.1f));
            Assert.True(Time.time >= 19.9f, "the spin started before the round's 20 s");
            // A short step into the spin is enough for the reel lights to start, while no won reel
            // is marked yet.
            TestHost.Step(0.05f);
            Assert.True(AnyLit(host), "no reel lights while spinning");
            Assert.Empty(WonReels(host));

            TestHost.WaitForRoundResult();
            Assert.True(TestHost.StepUntil(() => Main == "Win", 10));
            // With reel = 23 - sector, landing sector 14 is reel 9, and the extra sectors 9 and 0
            // are reels 14 and 23.
            Assert.Equal(new[] { 9, 14, 23 }, WonReels(host));
            // a star flew from the landing reel to each extra one
            Assert.Equal(new[] { 14f, 23f }, host.Scene.Stars.Select(s => s.transform.position.x).Where(x => x > 0).OrderBy(x => x));

            Assert.True(TestHost.StepUntil(() => Main == "Ready", 5, 0.1f));
            Assert.Empty(WonReels(host));
            Assert.Equal(new[] { EFruitGameStatus.Bet, EFruitGameStatus.PlayStart, EFruitGameStatus.PlayStop, EFruitGameStatus.Win, EFruitGameStatus.Bet },
                statuses);
        }

        [Fact]
        public void MainFsm_AfterTenQuietSecondsOfReady_FieldIdles()
        {
            DateTime loaded = DateTime.Now; // the idle wait is on the wall clock, from Ready's entering
            using var host = ReadyHost();
            // real time passes (0.1 s a step) at twice the clock's pace, so the round (20 s of the clock) does not come first
            Assert.True(TestHost.StepUntil(() => Settings.Model.GetBool("FieldIdleActive"), 15, 0.05f, 100), "the field never idled");
            // The StepUntil above returns once the field idles; this then checks the idle did not
            // start early on the wall clock.
            Assert.True((DateTime.Now - loaded).TotalSeconds >= 10, "the field idled before ten seconds of Ready");
            Assert.Equal("Ready", Main);
            TestHost.Step(0.3f);
            Assert.True(AnyLit(host), "the idle animation lights no reel");
            // Idling ends when Ready does, so it is checked once the next spin has begun.
            Assert.True(TestHost.StepUntil(() => Main != "Ready", 20, 0.1f));
            Assert.False(Settings.Model.GetBool("FieldIdleActive"), "the field still idles after Ready");
        }

        // The server's restart event: the main FSM reloads (Reload clears the request) and starts over from Init.
        [Fact]
        public void MainFsm_ServersRestartEvent_ReloadsThroughInitToReady()
        {
            using var host = ReadyHost();
            // The event goes straight into the local server's receive path, as if the server had
            // pushed it.
            TestHost.LocalServer.OnReceiveEvent(TestHost.Logic.Restart());
            TestHost.WaitFor(() => Main != "Ready", "no reload");
            Assert.Equal("Init", Main);
            // The request is cleared by the reload, so it cannot trigger a second reload on the
            // next pass through Ready.
            Assert.False(Settings.Model.GetBool("ReloadRequested"));
            Assert.True(TestHost.StepUntil(() => Main == "Ready", 5));
        }

        [Fact]
        public void Player_BetDuringWin_WaitsNextRound_LoseStateThenReady()
        {
            using var host = ReadyHost();
            TestHost.ScriptRandom(9, 0); // round 1 any; round 2 lands on Triple: the Cherry bet loses
            Assert.True(TestHost.StepUntil(() => Main != "Ready", 25, 0.1f));
            TestHost.WaitForRoundResult();
            Assert.True(TestHost.StepUntil(() => Main == "Win", 10));
            BetOneCherryAndStart(host);
            // A bet placed while the round's win is still shown is held for the next round, and
            // the player is not marked ready.
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "WaitNextRound", 1));
            Assert.Equal("Win", Main);
            // The bet's 10 cents are taken when it is placed: 10000 - 10 = 9990.
            Assert.Equal(9990, Balance);
            Assert.False(Settings.Model.GetBool("P1PlayerIsReady"));

            // Once the main FSM is in Ready again, the held bet joins the new round and the player
            // is marked ready.
            Assert.True(TestHost.StepUntil(() => Main == "Ready", 5, 0.1f));
            TestHost.Step(0.05f);
            Assert.Equal("WaitGameOrCancel", host.PlayerState(1));
            Assert.True(Settings.Model.GetBool("P1PlayerIsReady"));

            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "Play", 20, 0.1f));
            TestHost.WaitForRoundResult();
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "LoseState", 10));
            Assert.True(TestHost.StepUntil(() => host.Scene.Players[0].Status == "Lose", 1));
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) != "LoseState", 6, 0.1f));
            Assert.Equal("Ready", host.PlayerState(1));
            Assert.Equal("Ready", Main);
            // The losing bet is not returned, so the balance stays 9990.
            Assert.Equal(9990, Balance);
            Assert.Equal(102, Settings.Model.GetInt("P1SelectSector")); // the kept bet: back on Start, not on the cancel button
        }

        [Fact]
        public void Player_CancelsWhileWaiting_BetRefunded()
        {
            using var host = ReadyHost();
            BetOneCherryAndStart(host);
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "WaitGameOrCancel", 1));
            // The bet left the balance on entering the wait, so the refund below must restore
            // exactly 10000.
            Assert.Equal(9990, Balance);

            host.Press(1, Key.Button);
            // The cancel press moves to WaitCancelBet at once, before any step; the refund arrives
            // during the following steps.
            Assert.Equal("WaitCancelBet", host.PlayerState(1));
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "Ready", 1));
            Assert.Equal(10000, Balance);
            Assert.Equal("Ready", Main);

            // player 2 bets, then a pushed round holds another player's bet and not player 2's: nothing to cancel, back to Ready
            BetOneCherryAndStart(host, 2);
            Assert.True(TestHost.StepUntil(() => host.PlayerState(2) == "WaitGameOrCancel", 1));
            // The clone is edited and set as a new value, so the model's stored round is not
            // changed in place.
            PFruitSlotState round = Settings.Model.Get<PFruitSlotState>("NextState").Clone();
            // Single also asserts that the round holds exactly player 2's one bet before it is
            // moved to place 1.
            round.Bets.Single().PlaceId = 1;
            Settings.Model.Set("NextState", round);
            host.Press(2, Key.Button);
            Assert.Equal("Ready", host.PlayerState(2));
            // With no bet of player 2 in the round, nothing is refunded and its balance stays at
            // 10000 - 10.
            Assert.Equal(9990, Settings.Model.GetLong("P2BalanceReal"));
        }

        [Fact]
        public void Player_BetOverTheBalance_ShowsBalanceErrorAndReturns()
        {
            using var host = ReadyHost();
            // P1Balance = the server's balance + the client's offset: 35 - 15 holds two bets (10 each), not three
            Settings.Model.Set("P1BalanceReal", 35L);
            Settings.Model.Set("P1BalanceOffset", -15L);
            host.Press(1, Key.FirstButton);
            host.Press(1, Key.FirstButton);
            Assert.Equal(2, Bet(EFruitsType.Cherry));

            // The third bet would need 30 cents of the 20 available, so it is refused and player 1
            // goes to Error.
            host.Press(1, Key.FirstButton);
            Assert.Equal("Error", host.PlayerState(1));
            Assert.Equal("Ready", Settings.Model.GetString("NextErrorState"));
            Assert.Equal("Not enough balance", host.Scene.Players[0].Error.text);
            Assert.True(Shown(host, "ErrorPopup"));
            // The refused press leaves the placed bets as they were.
            Assert.Equal(2, Bet(EFruitsType.Cherry));

            // Error returns on its own to the state named in NextErrorState and hides the popup.
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "Ready", 2));
            Assert.False(Shown(host, "ErrorPopup"));
        }

        [Fact]
        public void Rule_BetLimits_AtMost99PerFruit_TakingAwayStopsAt0_ClearEmpties()
        {
            using var host = ReadyHost();
            // Taking a bet away from an empty sector leaves it at 0 instead of going negative.
            host.Press(1, Key.SecondButton);
            Assert.Equal(0, Bet(EFruitsType.Cherry));
            Assert.Equal(0, Settings.Model.GetInt("P1TotalBetCount"));

            // Set directly to 98 so that two presses test the limit: the first reaches 99, the
            // second is ignored.
            Settings.Model.Set("P1PlayerBets", new Dictionary<EFruitsType, int> { [EFruitsType.Cherry] = 98 });
            host.Press(1, Key.FirstButton);
            host.Press(1, Key.FirstButton);
            Assert.Equal(99, Bet(EFruitsType.Cherry));
            Assert.Equal(99, Settings.Model.GetInt("P1TotalBetCount"));
            // Pressing at the limit is ignored quietly, with no move to the Error state.
            Assert.Equal("Ready", host.PlayerState(1));

            host.Press(1, Key.ScrollMoveUp); // Start
            host.Press(1, Key.ScrollMoveUp); // Clear
            Assert.Equal(101, Settings.Model.GetInt("P1SelectSector"));
            host.Press(1, Key.FirstButton);
            Assert.Equal(0, Bet(EFruitsType.Cherry));
            Assert.Equal(0, Settings.Model.GetInt("P1TotalBetCount"));
        }

        [Fact]
        public void Rule_HoldingFirstButton_AddsOneBetEachCheckAfter400msUntilReleased()
        {
            using var host = ReadyHost();
            var clock = Stopwatch.StartNew(); // the press times are on the wall clock, the checks (every 0.25 s) on the frame clock
            host.Scene.Players[0].Buttons.Press(Key.FirstButton, 2); // released after 2 s of the frame clock
            var counts = new List<(long ms, int bets)>();
            // Each pass sleeps 50 ms and steps the frame clock 0.05 s, so both clocks advance
            // together; the loop stops at two bets or after 30 s of the wall clock.
            while (Bet(EFruitsType.Cherry) < 2 && clock.Elapsed.TotalSeconds < 30)
            {
                Thread.Sleep(50);
                FrameLoop.Step(0.05f);
                counts.Add((clock.ElapsedMilliseconds, Bet(EFruitsType.Cherry)));
            }

            Assert.Equal(2, Bet(EFruitsType.Cherry));
            Assert.True(counts.First(c => c.bets > 0).ms >= 400, "a held button added a bet before 400 ms");
            // Consecutive samples differ by 0 or 1, so no single check ever added two bets.
            Assert.All(counts.Zip(counts.Skip(1)), p => Assert.InRange(p.Second.bets - p.First.bets, 0, 1));

            // The held button's LongPress is read from the model to wait for its release on the
            // frame clock.
            LongPress firstButton = Settings.Model.Get<Dictionary<Key, LongPress>>("P1LongPresses")[Key.FirstButton];
            Assert.True(TestHost.StepUntil(() => !firstButton.IsPressed, 2), "not released");
            int bets = Bet(EFruitsType.Cherry);
            TestHost.StepUntil(() => false, 1, 0.05f, 50); // no longer held: the checks add nothing
            Assert.Equal(bets, Bet(EFruitsType.Cherry));
        }

        [Fact]
        public void Rule_ScrollWrapsAroundTheSelectableSectors()
        {
            using var host = ReadyHost();
            host.Press(1, Key.ScrollMoveUp); // before the first bet sector: the last (8, Bar)
            Assert.Equal(8, Settings.Model.GetInt("P1SelectSector"));
            // The selector animation follows the selection: Sector8Selector plays while sector 8
            // is selected.
            Assert.True(Shown(host, "Sector8Selector"));
            host.Press(1, Key.ScrollMoveDown); // past the last: the first (1, Cherry)
            Assert.Equal(1, Settings.Model.GetInt("P1SelectSector"));
            // Moving the selection to sector 1 starts its selector and stops the one on sector 8.
            Assert.True(Shown(host, "Sector1Selector"));
            Assert.False(Shown(host, "Sector8Selector"));
        }
    }
}
