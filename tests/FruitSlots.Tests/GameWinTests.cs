using System.Collections.Generic;
using System.Linq;
using FruitSlots._SRC.FSM_PlayerFruit;
using FruitSlots.Example;
using UnityEngine;
using ZalmeNo.Internal.Proto.QuadaNia;
using Xunit;
using Key = SolreTec.Common.Device.ECustomInputCode;

namespace FruitSlots.Tests
{
    // Issue 6: a player's win (popup, formula, lit sectors, win counter), the risk game on it, the buttons it bans, and the
    // player's views; through the scene and player 1's buttons, the local server's dice scripted. Landing on server sector 9
    // pays Cherry x3: one bet (10 cents) on Cherry wins 30 cents (3 bet units); the balance goes 10000 -> 9990 -> 10020.
    public class GameWinTests
    {
        private static string MainState => ZalmeNo.Settings.Fsm?.CurrentStateName;

        private static List<int> ActiveSectors => ZalmeNo.Settings.Model.GetList("P1ActiveSectors", new List<int>());

        private static TestHost Start()
        {
            var host = new TestHost();
            try
            {
                host.Load();
                Assert.True(TestHost.StepUntil(() => MainState == "Ready" && host.PlayerState(1) == "Ready", 10, 0.1f), "not ready");
            }
            catch
            {
                host.Dispose(); // the scene's singletons must not outlive a failed start
                throw;
            }

            System.Threading.Thread.Sleep(210); // the player's input pause counts from its states' making, on the wall clock
            return host;
        }

        // A named object of player 1's part of the scene (its views' animations and texts).
        private static GameObject Obj(TestHost host, string name)
        {
            return host.Scene.Root.GetComponentsInChildren<FruitsPlayerMain>(true).First(p => p.Index == 1)
                .GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        }

        // Player 1 bets one on Cherry (the selected sector 1) and presses Start (102, one scroll up).
        private static void BetCherryAndStart(TestHost host)
        {
            host.Press(1, Key.FirstButton);
            host.Press(1, Key.ScrollMoveUp);
            host.Press(1, Key.FirstButton);
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "WaitGameOrCancel", 2, 0.1f), host.PlayerState(1));
        }

        // A push of the server (a round's result, a cash-out) comes through the thread pool: wait for it in real time (up to 2.5 s),
        // the clock nearly still.
        private static void AwaitPush(System.Func<bool> arrived, string what)
        {
            Assert.True(TestHost.StepUntil(arrived, 5, 0.01f, 5), what);
        }

        // The round (20 s) runs out and is played.
        private static void PlayUntil(TestHost host, string playerState)
        {
            Assert.True(TestHost.StepUntil(() => MainState != "Ready", 25, 0.1f), "no round");
            AwaitPush(() => ZalmeNo.Settings.Model.Get<PFruitSlotStates>("StateResponse").PrevState.Sectors.Count > 0, "no round result");
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == playerState, 15, 0.1f), host.PlayerState(1));
        }

        private static TestHost WinIntoRiskGame(params int[] dice)
        {
            TestHost host = Start();
            try
            {
                TestHost.ScriptRandom(dice);
                BetCherryAndStart(host);
                PlayUntil(host, "ReadyHilo");
                return host;
            }
            catch
            {
                host.Dispose();
                throw;
            }
        }

        // Presses player 1's button and steps until it is in the state: the states it went through, from the one it was in.
        private static List<string> PressAndTrace(TestHost host, Key key, string until, float seconds = 6)
        {
            var states = new List<string> { host.PlayerState(1) };
            host.Scene.Players[0].Buttons.Press(key);
            TestHost.StepUntil(() =>
            {
                if (states.Last() != host.PlayerState(1))
                {
                    states.Add(host.PlayerState(1));
                }

                return states.Count > 1 && states.Last() == until;
            }, seconds, 0.1f);
            System.Threading.Thread.Sleep(210);
            return states;
        }

        [Fact]
        public void WinShowsPopupFormulaLitSectorAndCounter()
        {
            using TestHost host = Start();
            TestHost.ScriptRandom(9);
            BetCherryAndStart(host);

            PlayUntil(host, "WinState");
            Assert.True(TestHost.StepUntil(() => Obj(host, "YouWin").activeSelf, 1, 0.05f), "win popup");
            Assert.False(Obj(host, "BigWin").activeSelf);
            Assert.Equal("1×3×0.10=0.30", host.Scene.Players[0].Tooltip.text);
            Assert.True(TestHost.StepUntil(() => host.Scene.Players[0].Status == "Win", 1, 0.05f), host.Scene.Players[0].Status);

            Assert.True(TestHost.StepUntil(() => Obj(host, "Sector1Win").activeSelf && host.Scene.Players[0].Win.text == "3", 2, 0.05f),
                $"won sector lit, win counter {host.Scene.Players[0].Win.text}");
            Assert.False(Obj(host, "Sector2Win").activeSelf);
        }

        [Fact]
        public void RiskGameStartsOnTakeWhichBanksTheWin()
        {
            using TestHost host = WinIntoRiskGame(9);
            PlayerView view = host.Scene.Players[0];
            Assert.True(TestHost.StepUntil(() => view.Win.text == "3" && view.Balance.text == "99.90", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");
            Assert.True(Obj(host, "Sector115Selector").activeSelf);
            Assert.True(Obj(host, "RiskGame").activeSelf);
            Assert.Equal("Risk game", view.Tooltip.text);

            host.Press(1, Key.Submit);

            Assert.Equal("Ready", host.PlayerState(1));
            Assert.True(TestHost.StepUntil(() => view.Balance.text == "100.20" && view.Win.text == "0", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");
            Assert.False(Obj(host, "RiskGame").activeSelf);
        }

        [Fact]
        public void RiskDoubleAndHalfChangeTheWin()
        {
            using TestHost host = WinIntoRiskGame(9);
            PlayerView view = host.Scene.Players[0];
            for (int i = 0; i < 3; i++)
            {
                host.Press(1, Key.VerticalUp); // Take -> Black -> Red -> Double
            }

            host.Press(1, Key.Submit);
            Assert.True(TestHost.StepUntil(() => view.Win.text == "6" && view.Balance.text == "99.60", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");

            host.Press(1, Key.VerticalUp); // Half
            host.Press(1, Key.Submit);
            Assert.True(TestHost.StepUntil(() => view.Win.text == "3" && view.Balance.text == "99.90", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");
            Assert.Equal("ReadyHilo", host.PlayerState(1));
        }

        [Fact]
        public void RiskGuessWinDoublesBackToRiskGameLoseEndsAtReady()
        {
            using TestHost host = WinIntoRiskGame(9, 1, 0);
            PlayerView view = host.Scene.Players[0];
            host.Press(1, Key.VerticalUp);
            host.Press(1, Key.VerticalUp);
            Assert.Equal(new[] { "ReadyHilo", "WaitRiskHilo", "RiskResultHilo", "RiskWin", "ReadyHilo" }, PressAndTrace(host, Key.Submit, "ReadyHilo")); // Red: won
            Assert.True(TestHost.StepUntil(() => view.Win.text == "6", 2, 0.1f), view.Win.text);

            host.Press(1, Key.VerticalUp);
            Assert.Equal(new[] { "ReadyHilo", "WaitRiskHilo", "RiskResultHilo", "RiskLose", "Ready" }, PressAndTrace(host, Key.Submit, "Ready")); // Black: lost
            Assert.True(TestHost.StepUntil(() => view.Win.text == "0" && view.Balance.text == "99.90", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");
        }

        // Rules: Half is banned once the win is one bet unit, Double while the doubled win would exceed the balance. Player 1 is
        // left 10 cents (a cash-out from the server), bets them and wins 30: doubling (60) is over it, doubling the half (20) is not.
        [Fact]
        public void RiskButtonsHalfAndDoubleAreBannedWhenTheyCannotApply()
        {
            using TestHost host = Start();
            CashOut(1, 9990);
            AwaitPush(() => ZalmeNo.Settings.Model.GetLong("P1BalanceReal") == 10, "no cash-out");
            TestHost.ScriptRandom(9);
            BetCherryAndStart(host);
            PlayUntil(host, "ReadyHilo");

            Assert.Contains(111, ActiveSectors);
            Assert.DoesNotContain(112, ActiveSectors);

            for (int i = 0; i < 4; i++)
            {
                host.Press(1, Key.VerticalUp); // Half
            }

            host.Press(1, Key.Submit);
            Assert.True(TestHost.StepUntil(() => host.Scene.Players[0].Win.text == "1", 2, 0.1f), host.Scene.Players[0].Win.text);
            Assert.DoesNotContain(111, ActiveSectors);
            Assert.True(Obj(host, "Sector111Disabled").activeSelf);
            Assert.Contains(112, ActiveSectors); // 20 cents fit the 30
        }

        // The views of a bet and of the device: balance, start and total bet texts, sector highlights, wait plate, status, jackpots.
        [Fact]
        public void ViewsShowTheBetAndTheJackpots()
        {
            using TestHost host = Start();
            PlayerView view = host.Scene.Players[0];
            Assert.True(TestHost.StepUntil(() => view.Balance.text == "100.00", 2, 0.1f), view.Balance.text);
            Assert.True(TestHost.StepUntil(() => view.Status == "Ready", 1, 0.1f), view.Status);
            Assert.Equal("Start", view.Start.text);
            Assert.Equal(new[] { "50.00", "500.00" }, host.Scene.Jackpots.Take(2).Select(j => j.gameObject.activeSelf ? j.text : "hidden"));
            Assert.False(host.Scene.Jackpots[2].gameObject.activeSelf);

            host.Press(1, Key.FirstButton);
            host.Press(1, Key.FirstButton);
            Assert.Equal("Start (2)", view.Start.text);
            Assert.Equal("Total bet: 2", view.TotalBet.text);
            host.Press(1, Key.ScrollMoveUp);
            Assert.True(Obj(host, "Sector102Selector").activeSelf);
            Assert.True(Obj(host, "Sector102Active").activeSelf);
            Assert.False(Obj(host, "WaitPlateAnim").activeSelf);

            host.Press(1, Key.FirstButton);
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "WaitGameOrCancel", 2, 0.1f), host.PlayerState(1));
            Assert.True(TestHost.StepUntil(() => view.Balance.text == "99.80" && view.Status == "Wait", 2, 0.1f), $"{view.Balance.text} {view.Status}");
            Assert.True(Obj(host, "WaitPlateAnim").activeSelf);
            Assert.True(Obj(host, "ReadyText").activeSelf);
            Assert.False(Obj(host, "WaitText").activeSelf);
            Assert.True(Obj(host, "Sector1Active").activeSelf);
            Assert.False(Obj(host, "Sector2Active").activeSelf);
            Assert.True(Obj(host, "Sector120Selector").activeSelf);
            Assert.Equal("Total bet: 2", view.TotalBet.text);
        }

        // The server takes money from the place, as the cash desk does, and pushes it.
        private static void CashOut(uint place, long cents)
        {
            TestHost.LocalServer.OnReceiveEvent(TestHost.Logic.CashOut(place, cents));
        }
    }
}
