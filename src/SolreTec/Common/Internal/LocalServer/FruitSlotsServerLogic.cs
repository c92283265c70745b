/*
 * Handle answers one client request and Update advances rounds. Both first call Begin, so the open
 * round and the last played round exist, and both end in Finish, which attaches every place's
 * balance and the jackpot list. Bets collect in the open round. Once its NextTime has passed,
 * Update plays it, keeps it as the previous round and opens the next one, so clients read the
 * landed sectors and wins from PrevState. Balances move on bets, cancels, wins, the double game
 * and cash events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace SolreTec.Common.Internal.LocalServer
{
    // The game server's round logic as the client sees it, shared by GameTcpClientLocal and the server stand-in (stubs/GameServer):
    // places' balances, bets on the round taking bets, a round played every roundMs, the double game, cash desk/operator events.
    // Not thread-safe: the caller serializes calls.
    public class FruitSlotsServerLogic
    {
        /// <summary>
        /// Cost of one bet unit; a bet's total is its units times this cost.
        /// </summary>
        public const ulong DefaultBetCost = 10;
        public const string DefaultValueFormat = "{0:0.00}";
        private const int Places = 5;
        private const string StateName = "fruit_slots";
        private const string Language = "en";

        // The field as Reels.Initialize() lays it out: reel r = 23 - server sector; fruit IconIndexes[r] (8, 9: lucky), multiplier MultSecs[r].
        private static readonly int[] IconIndexes = { 5, 7, 2, 2, 3, 3, 1, 6, 6, 8, 3, 5, 5, 7, 0, 0, 3, 1, 1, 4, 4, 9, 3, 7 };
        /// <summary>
        /// A reel's own multiplier; 0 means the fruit's entry in FruitMulti applies.
        /// </summary>
        private static readonly int[] MultSecs = { 0, 0, 50, 0, 0, 3, 0, 0, 3, 0, 0, 3, 0, 0, 3, 0, 0, 3, 0, 3, 0, 0, 0, 3 };
        // The multiplier of a fruit's plain sectors (MultSecs 0), by fruit: about 0.95 return for each fruit but Banana.
        private static readonly int[] FruitMulti = { 20, 10, 2, 5, 20, 10, 20, 10 };

        private readonly long _roundMs;
        private readonly ulong _betCost;
        private readonly string _valueFormat;
        private readonly string _bannerUrl;
        private readonly string _logoUrl;
        /// <summary>
        /// Balance per place id; ids that were never seeded read as 0.
        /// </summary>
        private readonly Dictionary<uint, long> _balances = new Dictionary<uint, long>();
        private readonly Random _random = new Random();
        /// <summary>
        /// Sent as clones with every response.
        /// </summary>
        private readonly PEventJackpot[] _jackpots =
        {
            new PEventJackpot { JackpotId = 1, JackpotName = "Mini", Accumulate = 5000, Order = 1 },
            new PEventJackpot { JackpotId = 2, JackpotName = "Major", Accumulate = 50000, Order = 2 }
        };
        /// <summary>
        /// _current is the open round taking bets and _prev the round played last; both stay null
        /// until Begin.
        /// </summary>
        private PFruitSlotState _current;
        private PFruitSlotState _prev;
        /// <summary>
        /// Bet ids keep rising across rounds and start at 1.
        /// </summary>
        private ulong _lastBetId;

        public FruitSlotsServerLogic(long roundMs, long startBalance, ulong betCost = DefaultBetCost, string valueFormat = DefaultValueFormat,
                                     string bannerUrl = "", string logoUrl = "")
        {
            _roundMs = roundMs;
            _betCost = betCost;
            _valueFormat = valueFormat;
            // Null URLs become empty strings, so the info messages always carry a value.
            _bannerUrl = bannerUrl ?? "";
            _logoUrl = logoUrl ?? "";
            // Seeds places 1 to 5 with startBalance.
            for (uint place = 1; place <= Places; place++)
            {
                _balances[place] = startBalance;
            }
        }

        public PClientResponse Handle(PClientRequest req, long nowMs)
        {
            Begin(nowMs);
            // Echoes the request's transaction, module and place so the client can match the
            // answer.
            var res = new PClientResponse { Trx = req.Trx, Module = req.Module, PlaceId = req.PlaceId };
            if (req.FruitSlots != null)
            {
                res.FruitSlots = new PFruitSlotGameResponse();
                if (req.FruitSlots.Info != null)
                {
                    res.FruitSlots.Info = new PFruitSlotInfo
                    {
                        Bet = _betCost, StateName = StateName, ValueFormat = _valueFormat, Language = Language, BannerUrl = _bannerUrl, DisableLogo = false
                    };
                }

                // When one request holds both a bet and a cancel, the cancel runs second and its
                // status is the one returned.
                if (req.FruitSlots.PlaceBet != null)
                {
                    res.FruitSlots.Status = PlaceBet(req.FruitSlots.PlaceBet);
                }

                if (req.FruitSlots.CancelBet != null)
                {
                    res.FruitSlots.Status = CancelBet(req.FruitSlots.CancelBet);
                }

                // The states go with every fruit-slot reply, even one that asked for nothing else.
                res.FruitSlots.States = States(nowMs);
            }

            if (req.Double != null)
            {
                res.Double = Double(req.Double.Bet);
            }

            if (req.Pilot != null)
            {
                // Pilot requests always get Ok and fixed info, echoing their own transaction.
                res.Pilot = new PPilotGameResponse
                {
                    Trx = req.Pilot.Trx,
                    Status = PPilotStatus.Ok,
                    Info = new PPilotInfo
                    {
                        ValueFormat = _valueFormat, LogoUrl = _logoUrl, Bets = { 10, 20, 50, 100 }, StateName = StateName, Language = Language
                    }
                };
            }

            return Finish(res);
        }

        // Plays the current round when its time has come; returns the push of the new states, else null.
        public PClientResponse Update(long nowMs)
        {
            Begin(nowMs);
            // Nothing happens before the round is due. After a long gap only one round is played
            // and the next is timed from now, so missed rounds are skipped.
            if (nowMs < _current.NextTime)
            {
                return null;
            }

            Play(_current);
            _prev = _current;
            // The new round opens with no bets, its id one past the played round's.
            _current = new PFruitSlotState { Id = _prev.Id + 1, NextTime = nowMs + _roundMs, CurrentTime = nowMs };
            return Finish(new PClientResponse
            {
                Module = PModule.PGamesFruitSlot,
                FruitSlots = new PFruitSlotGameResponse { States = States(nowMs) }
            });
        }

        public PClientResponse CashIn(uint place, long amount)
        {
            return Event(place, amount, new PGameEvent { Balance = new PGameEventBalance { Place = place, Amount = amount } });
        }

        public PClientResponse CashOut(uint place, long amount)
        {
            // CashOut debits by passing a negative amount; both cash calls report the change as an
            // event.
            return Event(place, -amount, new PGameEvent { Balance = new PGameEventBalance { Place = place, Amount = -amount } });
        }

        public PClientResponse Jackpot(uint place, long amount)
        {
            // Always names the first jackpot, Mini, as the one won.
            return Event(place, amount, new PGameEvent
            {
                Jackpot = new PGameEventJackpot { Jackpot = _jackpots[0].Clone(), Amount = amount, Place = place }
            });
        }

        public PClientResponse FinalBonus(uint place, long amount)
        {
            return Event(place, amount, new PGameEvent { FinalBonus = new PGameEventFinalBonus { Place = place, Amount = amount } });
        }

        public PClientResponse Restart()
        {
            // Place 0 with credit 0 touches no balance, so no entry for place 0 is created.
            return Event(0, 0, new PGameEvent { Restart = new PGameEventRestart { Ok = true } });
        }

        private void Begin(long nowMs)
        {
            // Runs only on first use, setting up the opening rounds from the clock.
            if (_current == null)
            {
                // round ids go on from the clock, so a restarted server goes on past the ids it played (the client waits for a round
                // past the last it showed); they start at 1: the client takes a last shown id of 0 for "none shown yet"
                _prev = new PFruitSlotState { Id = 1 + (ulong)(nowMs / _roundMs) };
                // With roundMs 20000 and nowMs 100000, prev gets id 6 and the open round gets id
                // 7, due at 120000.
                _current = new PFruitSlotState { Id = _prev.Id + 1, NextTime = nowMs + _roundMs, CurrentTime = nowMs };
            }
        }

        private long Balance(uint place)
        {
            // An unknown place reads as 0 without adding an entry.
            return _balances.GetValueOrDefault(place);
        }

        private PFruitSlotsStatus PlaceBet(PFruitSlotBet bet)
        {
            // Only the open round takes bets; a bet for any other state id is refused.
            if (bet.StateId != _current.Id)
            {
                return PFruitSlotsStatus.PFruitSlotStatusWrongState;
            }

            // One bet per place per round; a second one is refused until the first is cancelled.
            if (_current.Bets.Any(b => b.PlaceId == bet.PlaceId))
            {
                return PFruitSlotsStatus.PFruitSlotStatusWrongBetState;
            }

            // Units times cost: counts of 1 and 3 with cost 10 give a total of 40.
            ulong total = (ulong)bet.Places.Sum(p => (long)p.BetCount) * _betCost;
            if ((long)total > Balance(bet.PlaceId))
            {
                return PFruitSlotsStatus.PFruitSlotStatusInsufficientBalance;
            }

            // The stake is debited at once, and the stored copy gets the next bet id and the
            // total, which CancelBet refunds.
            _balances[bet.PlaceId] = Balance(bet.PlaceId) - (long)total;
            PFruitSlotBet placed = bet.Clone();
            placed.Id = ++_lastBetId;
            placed.TotalBet = total;
            _current.Bets.Add(placed);
            // Marks the round as having bets to play.
            _current.ShouldStart = true;
            return PFruitSlotsStatus.PFruitSlotStatusOk;
        }

        private PFruitSlotsStatus CancelBet(PFruitSlotBet bet)
        {
            // Searches only the open round, so bets of a played round can't be cancelled.
            PFruitSlotBet placed = _current.Bets.FirstOrDefault(b => b.Id == bet.Id);
            if (placed == null)
            {
                return PFruitSlotsStatus.PFruitSlotStatusNotFoundBet;
            }

            _balances[placed.PlaceId] = Balance(placed.PlaceId) + (long)placed.TotalBet;
            _current.Bets.Remove(placed);
            // Cleared again once the last bet is gone.
            _current.ShouldStart = _current.Bets.Count > 0;
            return PFruitSlotsStatus.PFruitSlotStatusOk;
        }

        private PDoubleGameResponse Double(PDoubleGameBet bet)
        {
            // A missing bet or a stake above the balance is refused with NotEnoughMoney.
            if (bet == null || (long)bet.Bet > Balance(bet.PlaceId))
            {
                return new PDoubleGameResponse { Status = PDoubleGameStatus.NotEnoughMoney };
            }

            // Even odds between losing the stake and winning twice it: a stake of 50 changes the
            // balance by -50 or +50.
            ulong win = _random.Next(2) == 0 ? 0 : bet.Bet * 2;
            _balances[bet.PlaceId] = Balance(bet.PlaceId) + (long)win - (long)bet.Bet;
            return new PDoubleGameResponse { Bet = new PDoubleGameBet { Bet = bet.Bet, PlaceId = bet.PlaceId, Win = win } };
        }

        // Lands on a random sector; a lucky one pays 2-4 random other sectors instead. Wins are credited.
        private void Play(PFruitSlotState state)
        {
            // Server sector 0 to 23; its reel is 23 - sector.
            uint landing = (uint)_random.Next(24);
            state.Sectors.Add(landing);
            var paying = new List<uint>();
            // Lucky icons are the only ones at index 8 or above.
            if (IconIndexes[23 - landing] >= 8)
            {
                // Between 2 and 4 sectors, since the upper bound of Next is exclusive.
                int count = _random.Next(2, 5);
                // Draws until it has that many distinct non-lucky sectors; 22 of the 24 sectors
                // are non-lucky, so the loop ends.
                while (paying.Count < count)
                {
                    uint sector = (uint)_random.Next(24);
                    if (IconIndexes[23 - sector] < 8 && !paying.Contains(sector))
                    {
                        paying.Add(sector);
                    }
                }

                // Sectors then holds the landing sector followed by the paying ones; a plain
                // landing sends only itself.
                state.Sectors.Add(paying);
            }
            else
            {
                paying.Add(landing);
            }

            foreach (PFruitSlotBet bet in state.Bets)
            {
                foreach (PFruitSlotBetPlace place in bet.Places)
                {
                    // Sums the multipliers of every paying sector that shows this bet's symbol,
                    // giving 0 when none does. The paying list never holds a lucky sector, so
                    // Multi only indexes FruitMulti with 0 to 7.
                    place.Multi = paying.Where(s => IconIndexes[23 - s] == place.Symbol).Sum(Multi);
                    // Two units at multiplier 10 with cost 10 win 200.
                    place.Win = place.BetCount * (ulong)place.Multi * _betCost;
                }

                bet.TotalWin = (ulong)bet.Places.Sum(p => (long)p.Win);
                // Winnings are credited when the round is played; the stake was already taken when
                // the bet was placed.
                _balances[bet.PlaceId] = Balance(bet.PlaceId) + (long)bet.TotalWin;
            }
        }

        private static int Multi(uint sector)
        {
            int r = 23 - (int)sector;
            // Sector 21 maps to reel 2, whose own multiplier of 50 applies. Sector 23 maps to reel
            // 0, which has none, so its fruit's FruitMulti entry applies.
            return MultSecs[r] > 0 ? MultSecs[r] : FruitMulti[IconIndexes[r]];
        }

        private PFruitSlotStates States(long nowMs)
        {
            // Clones are sent with CurrentTime stamped to now, so the client can measure the time
            // left against NextTime.
            var states = new PFruitSlotStates { CurrentState = _current.Clone(), PrevState = _prev.Clone() };
            states.CurrentState.CurrentTime = nowMs;
            states.PrevState.CurrentTime = nowMs;
            return states;
        }

        private PClientResponse Event(uint place, long credit, PGameEvent ev)
        {
            // A zero credit leaves the balances untouched.
            if (credit != 0)
            {
                _balances[place] = Balance(place) + credit;
            }

            return Finish(new PClientResponse { Event = ev });
        }

        private PClientResponse Finish(PClientResponse res)
        {
            // The balance of every seeded place goes with each response.
            res.Balances.Add(_balances.Select(kv => new PBalance { Place = kv.Key, Balance = kv.Value }));
            res.Device = new PDevice { Jackpots = new PEventJackpots { Jackpots = { _jackpots.Select(j => j.Clone()) } } };
            return res;
        }
    }
}
