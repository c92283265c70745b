using System.Collections.Generic;
using System.Linq;
using FruitSlots._SRC;
using FruitSlots._SRC.FSM_PlayerFruit;
using FruitSlots.Example;
using TMPro;
using UnityEngine;
using ZalmeNo.Internal.Proto.QuadaNia;
using Xunit;
using Key = SolreTec.Common.Device.ECustomInputCode;

namespace FruitSlots.Tests
{
    // A player's win (popup, formula, lit sectors, win counter), the risk game on it, the buttons it bans, and the
    // player's views; through the scene and player 1's buttons, the local server's dice scripted. Landing on server sector 9
    // pays Cherry x3: one bet (10 cents) on Cherry wins 30 cents (3 bet units); the balance goes 10000 -> 9990 -> 10020.
    public class GameWinTests
    {
        /// <summary>
        /// Fsm can be null before the scene is loaded.
        /// </summary>
        private static string MainState => ZalmeNo.Settings.Fsm?.CurrentStateName;

        /// <summary>
        /// An empty list when the model has no active sectors yet.
        /// </summary>
        private static List<int> ActiveSectors => ZalmeNo.Settings.Model.GetList("P1ActiveSectors", new List<int>());

        private static long BalanceReal => ZalmeNo.Settings.Model.GetLong("P1BalanceReal");

        // A named object of player 1's part of the scene (its views' animations and texts).
        private static GameObject Obj(TestHost host, string name)
        {
            // Index 1 picks player 1's part among the players.
            return host.Scene.Root.GetComponentsInChildren<FruitsPlayerMain>(true).First(p => p.Index == 1)
                .GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        }

        // Player 1 bets one on Cherry (the selected sector 1) and presses Start (102, one scroll up).
        private static void BetCherryAndStart(TestHost host)
        {
            host.Press(1, Key.FirstButton);
            host.Press(1, Key.ScrollMoveUp);
            host.Press(1, Key.FirstButton);
            // On failure the message is the state the player is in.
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "WaitGameOrCancel", 2, 0.1f), host.PlayerState(1));
        }

        // The round (20 s) runs out and is played.
        private static void PlayUntil(TestHost host, string playerState)
        {
            Assert.True(TestHost.StepUntil(() => MainState != "Ready", 25, 0.1f), "no round");
            TestHost.WaitForRoundResult();
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == playerState, 15, 0.1f), host.PlayerState(1));
        }

        /// <summary>
        /// The caller's using does not cover the host until it is returned, so a failed setup
        /// disposes it here.
        /// </summary>
        private static TestHost WinIntoRiskGame(params int[] dice)
        {
            TestHost host = TestHost.Ready();
            try
            {
                // The first die lands the spin; any further ones are used by the risk game.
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
            // Records each distinct state; Count > 1 keeps a trace that starts in the target state
            // from ending before it changes.
            TestHost.StepUntil(() =>
            {
                if (states.Last() != host.PlayerState(1))
                {
                    states.Add(host.PlayerState(1));
                }

                return states.Count > 1 && states.Last() == until;
            }, seconds, 0.1f);
            // Press times are on the wall clock, so wall time passes before the caller's next
            // press.
            System.Threading.Thread.Sleep(210);
            return states;
        }

        // A bet and its win as the player's views show them: balance, bet count, start and total bet texts, sector highlights, wait
        // plate and status; then the win popup, the formula, the won sector and the win counter; then the risk game on the win.
        [Fact]
        public void Player_BetsAndWins_TheViewsFollowThenTheRiskGameOpens()
        {
            using TestHost host = TestHost.Ready();
            PlayerView view = host.Scene.Players[0];
            TestHost.ScriptRandom(9); // Cherry x3
            Assert.True(TestHost.StepUntil(() => view.Balance.text == "100.00" && view.Status == "Ready", 2, 0.1f), $"{view.Balance.text} {view.Status}");
            Assert.Equal("Start", view.Start.text);

            host.Press(1, Key.FirstButton);
            host.Press(1, Key.FirstButton);
            host.Press(1, Key.FirstButton);
            // Three bets added and one taken away leave 2.
            host.Press(1, Key.SecondButton);
            Assert.Equal(2, ZalmeNo.Settings.Model.Get<Dictionary<EFruitsType, int>>("P1PlayerBets")[EFruitsType.Cherry]);
            // The sector's count is shown with two digits.
            Assert.Equal("02", Obj(host, "Sector1").GetComponentsInChildren<TMP_Text>(true).First(t => t.name == "Count").text);
            Assert.Equal("Start (2)", view.Start.text);
            // The total bet text shows the number of bets, not money.
            Assert.Equal("Total bet: 2", view.TotalBet.text);

            host.Press(1, Key.ScrollMoveUp);
            Assert.Equal(102, ZalmeNo.Settings.Model.GetInt("P1SelectSector"));
            Assert.True(Obj(host, "Sector102Selector").activeSelf);
            Assert.True(Obj(host, "Sector102Active").activeSelf);
            Assert.False(Obj(host, "WaitPlateAnim").activeSelf);
            host.Press(1, Key.FirstButton);
            // WaitBet comes at once, before the server accepts the bet.
            Assert.Equal("WaitBet", host.PlayerState(1));
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "WaitGameOrCancel", 2, 0.1f), host.PlayerState(1));
            // 10000 - 2 bets x 10.
            Assert.Equal(9980, BalanceReal);
            Assert.True(TestHost.StepUntil(() => view.Balance.text == "99.80" && view.Status == "Wait", 2, 0.1f), $"{view.Balance.text} {view.Status}");
            Assert.True(Obj(host, "WaitPlateAnim").activeSelf);
            Assert.True(Obj(host, "ReadyText").activeSelf);
            Assert.False(Obj(host, "WaitText").activeSelf);
            Assert.True(Obj(host, "Sector1Active").activeSelf);
            Assert.False(Obj(host, "Sector2Active").activeSelf);
            Assert.True(Obj(host, "Sector120Selector").activeSelf);

            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "Play", 25, 0.1f), host.PlayerState(1));
            Assert.Contains(MainState, new[] { "PlayStart", "PlayStop" }); // the spin has started
            TestHost.WaitForRoundResult();
            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) == "WinState", 15, 0.1f), host.PlayerState(1));
            Assert.Equal("Win", MainState);
            Assert.Equal(10040, BalanceReal); // 9980 + 2 bets x 3 x 10
            Assert.True(TestHost.StepUntil(() => Obj(host, "YouWin").activeSelf, 1, 0.05f), "win popup");
            Assert.False(Obj(host, "BigWin").activeSelf);
            // Bets x multiplier x bet cost in money: 2 x 3 x 0.10 = 0.60.
            Assert.Equal("2×3×0.10=0.60", view.Tooltip.text);
            Assert.True(TestHost.StepUntil(() => view.Status == "Win", 1, 0.05f), view.Status);
            // The win counter is in bet units: 2 x 3 = 6.
            Assert.True(TestHost.StepUntil(() => Obj(host, "Sector1Win").activeSelf && view.Win.text == "6", 2, 0.05f),
                $"won sector lit, win counter {view.Win.text}");
            Assert.False(Obj(host, "Sector2Win").activeSelf);

            Assert.True(TestHost.StepUntil(() => host.PlayerState(1) != "WinState", 8, 0.1f));
            Assert.Equal("ReadyHilo", host.PlayerState(1));
            Assert.Equal("Ready", MainState);
            // The win in cents: 6 units x 10.
            Assert.Equal(60, ZalmeNo.Settings.Model.GetLong("P1Win"));
        }

        [Fact]
        public void RiskGameStartsOnTakeWhichBanksTheWin()
        {
            using TestHost host = WinIntoRiskGame(9);
            PlayerView view = host.Scene.Players[0];
            // The win of 3 units is not banked yet: the balance still shows 9990 cents.
            Assert.True(TestHost.StepUntil(() => view.Win.text == "3" && view.Balance.text == "99.90", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");
            // The risk game opens with its first option selected; Submit on it takes the win.
            Assert.True(Obj(host, "Sector115Selector").activeSelf);
            Assert.True(Obj(host, "RiskGame").activeSelf);
            Assert.Equal("Risk game", view.Tooltip.text);

            host.Press(1, Key.Submit);

            Assert.Equal("Ready", host.PlayerState(1));
            // 9990 + 30 = 10020 cents, shown as 100.20, and the win counter drops to 0.
            Assert.True(TestHost.StepUntil(() => view.Balance.text == "100.20" && view.Win.text == "0", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");
            Assert.False(Obj(host, "RiskGame").activeSelf);
        }

        [Fact]
        public void RiskGuessWinDoublesBackToRiskGameLoseEndsAtReady()
        {
            using TestHost host = WinIntoRiskGame(9, 1, 0);
            PlayerView view = host.Scene.Players[0];
            host.Press(1, Key.VerticalUp);
            host.Press(1, Key.VerticalUp);
            Assert.Equal(new[] { "ReadyHilo", "WaitRiskHilo", "RiskResultHilo", "RiskWin", "ReadyHilo" }, PressAndTrace(host, Key.Submit, "ReadyHilo")); // Red: won
            // A won guess doubles the win: 3 units become 6.
            Assert.True(TestHost.StepUntil(() => view.Win.text == "6", 2, 0.1f), view.Win.text);

            host.Press(1, Key.VerticalUp);
            Assert.Equal(new[] { "ReadyHilo", "WaitRiskHilo", "RiskResultHilo", "RiskLose", "Ready" }, PressAndTrace(host, Key.Submit, "Ready")); // Black: lost
            // A lost guess drops the win; the balance keeps its 9990 cents.
            Assert.True(TestHost.StepUntil(() => view.Win.text == "0" && view.Balance.text == "99.90", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");
        }

        // Rules: Half is banned once the win is one bet unit, Double while the doubled win would exceed the balance. Player 1 is
        // left 10 cents (a cash-out from the server), bets them and wins 30: doubling (60) is over the balance (30); Half makes the
        // win 10 (one unit, so Half is banned) and shows 20 of the balance; Double, back to 30, fits.
        [Fact]
        public void RiskHalfAndDoubleChangeTheWinAndAreBannedWhenTheyCannotApply()
        {
            using TestHost host = TestHost.Ready();
            PlayerView view = host.Scene.Players[0];
            // Leaves 10 cents, exactly one bet.
            CashOut(1, 9990);
            TestHost.WaitFor(() => BalanceReal == 10, "no cash-out");
            TestHost.ScriptRandom(9);
            BetCherryAndStart(host);
            PlayUntil(host, "ReadyHilo");
            Assert.True(TestHost.StepUntil(() => view.Win.text == "3" && view.Balance.text == "0.00", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");
            // 111 is Half and 112 is Double: Half is allowed at 3 units, Double is not.
            Assert.Contains(111, ActiveSectors);
            Assert.DoesNotContain(112, ActiveSectors);

            for (int i = 0; i < 4; i++)
            {
                host.Press(1, Key.VerticalUp); // Take -> Black -> Red -> Double -> Half
            }

            host.Press(1, Key.Submit);
            // Half leaves a win of 1 unit and moves 20 cents to the balance.
            Assert.True(TestHost.StepUntil(() => view.Win.text == "1" && view.Balance.text == "0.20", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");
            Assert.DoesNotContain(111, ActiveSectors);
            Assert.True(Obj(host, "Sector111Disabled").activeSelf);
            Assert.Contains(112, ActiveSectors);

            host.Press(1, Key.VerticalDown); // Double
            host.Press(1, Key.Submit);
            // Double takes back the 20 cents: 3 units, balance 0.00, and Double is banned again.
            Assert.True(TestHost.StepUntil(() => view.Win.text == "3" && view.Balance.text == "0.00", 2, 0.1f), $"{view.Win.text} {view.Balance.text}");
            Assert.DoesNotContain(112, ActiveSectors);
            Assert.Equal("ReadyHilo", host.PlayerState(1));
        }

        // The device's jackpots, from the server's responses and pushes: shown in their order, a keyed one left out, a spare view hidden.
        [Fact]
        public void JackpotsViewFollowsThePushedJackpots()
        {
            using TestHost host = TestHost.Ready();
            // A hidden view reads as "hidden" instead of its leftover text.
            static string Shown(TMP_Text jackpot) => jackpot.gameObject.activeSelf ? jackpot.text : "hidden";
            Assert.Equal(new[] { "50.00", "500.00", "hidden" }, host.Scene.Jackpots.Select(Shown));

            var jackpots = new PEventJackpots
            {
                Jackpots =
                {
                    new PEventJackpot { JackpotName = "Grand", Accumulate = 100000, Order = 3 },
                    new PEventJackpot { JackpotName = "Room", Accumulate = 1, Order = 1, JpKey = "room" },
                    new PEventJackpot { JackpotName = "Mini", Accumulate = 6000, Order = 1 },
                    new PEventJackpot { JackpotName = "Major", Accumulate = 51000, Order = 2 }
                }
            };
            TestHost.LocalServer.OnReceiveEvent(new PClientResponse { Device = new PDevice { Jackpots = jackpots } });
            TestHost.WaitFor(() => host.Scene.Jackpots[2].gameObject.activeSelf, "no jackpots pushed");
            // Accumulate is in cents and the views follow Order: Mini 6000 is 60.00, Major 51000
            // is 510.00, Grand 100000 is 1000.00; Room, which has a JpKey, is not shown.
            Assert.Equal(new[] { "60.00", "510.00", "1000.00" }, host.Scene.Jackpots.Select(Shown));
        }

        // The server takes money from the place, as the cash desk does, and pushes it.
        private static void CashOut(uint place, long cents)
        {
            TestHost.LocalServer.OnReceiveEvent(TestHost.Logic.CashOut(place, cents));
        }
    }
}
