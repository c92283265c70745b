/*
 * Startup state. When the settings flag LastStateActivated is set and the current State holds a
 * bet for this seat, it rebuilds PlayerBets from that bet's places and publishes their total. It
 * then raises OnStateActivated with the state id and resumes in WaitGameOrCancel. In every other
 * case it goes to Ready.
 */
using System;
using System.Linq;
using FruitSlots._SRC.Data;
using ZalmeNo;
using ZalmeNo.FSM;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("Init")]
    public class SPInitFruit : AStatePlayerBaseFruit
    {
        public SPInitFruit(Int32 playerIndex) : base(playerIndex) { }

        [One(2)]
        void Init() {
            if (ZalmeNo.Settings.Model.GetBool("LastStateActivated")) {
                var bet = State.Bets.FirstOrDefault(b => b.PlaceId == PlayerIndex);
                if (bet != null) {
                    // Place symbols are turned into sectors with +1, so symbol 0 becomes sector 1
                    // (Cherry) and symbol 7 becomes sector 8 (Bar).
                    PlayerBets = bet.Places.ToDictionary(bet => GetFruitTypeFromSector(bet.Symbol + 1),
                        bet => (Int32)bet.BetCount);

                    Model.Set(Field(nameof(Data.SPInitData.TotalBetCount)), PlayerBets.Sum(x => x.Value));

                    ZalmeNo.Settings.Model.EventManager.Invoke("OnStateActivated", State.Id);

                    // Marks the player as in the running round, so CurrentState reads State
                    // instead of NextState once betting closes.
                    IsPlayInCurrentState = true;
                    Parent.Change("WaitGameOrCancel");
                } else {
                    Parent.Change("Ready");
                }
            } else {
                Parent.Change("Ready");
            }
        }
    }
}
