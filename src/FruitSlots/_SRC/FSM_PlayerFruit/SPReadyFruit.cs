/*
 * Ready state, where a player builds bets with two buttons and a scroll input. Releasing
 * FirstButton adds one to the selected sector and releasing SecondButton removes one. Holding a
 * button repeats the change through CheckLongPresses at a rate that grows with hold time. Sector
 * 101 clears all bets, and 102 starts the round after a balance check by moving to WaitBet.
 * UpdateSectors recomputes the selectable and active sectors after every bet or status change.
 * CheckStateBets jumps to the matching state when the round already carries a bet for this seat.
 * On a balance failure the selected sector is cached so the next entry can restore it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FruitSlots._SRC.Data;
using SolreTec.Common.Device;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Model;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("Ready")]
    public class SPReadyFruit : ASPBaseFruitInput
    {
        /// <summary>
        /// True while the game status is PlayStart. UpdateSectors then drops 102 from the active
        /// sectors so a round cannot be started during the running animation.
        /// </summary>
        private Boolean _blockPlay;

        public SPReadyFruit(Int32 playerIndex) : base(playerIndex) { }

        [Enter]
        protected void EnterThis() {
            // Entry resets every per-round player field (double value, win-offset block, balance
            // offset, win, wait plate, risk game), so no values carry over from the previous
            // round.
            Model.EventManager.Invoke(Event("SetDoubleValue"), 0);
            Model.Set(Field(nameof(Data.SPReadyData.WinOffsetBlock)), false);
            
            IsPlayInCurrentState = false;
            Model.Set(Field(nameof(Data.SPPlayData.BalanceOffset)), 0L);
            Model.EventManager.Invoke(Event(nameof(Data.SPPlayData.WinBetChanged)), 0);
            PlayerStatus = EFruitPlayerStatus.Ready;
            Model.Set(Field(nameof(Data.SPPlayData.ShowWaitPlate)), false);
            Model.Set(Field(nameof(Data.SPReadyData.RiskGameActive)), false);

            if (PlayerBets == null) {
                PlayerBets = new();
            }

            UpdateSectors();
            // A cached sector from a balance error wins. Otherwise the cursor goes to 102 (play)
            // when bets exist, or to sector 1 when there are none.
            if (LastSelectSectorCache > 0) {
                SelectBySector(LastSelectSectorCache, CurrentSelectIndex, true);
                LastSelectSectorCache = 0;
            } else {
                SelectBySector(PlayerBets.Sum(b => b.Value) > 0 ? 102 : 1, 0, true);
            }

            // Runs once on entry as well as in its loop, so an existing bet redirects immediately.
            CheckStateBets();
        }

        [Bind]
        public void OnDeviceEvent(ECustomInputCode key, Boolean value) {
            if (!CheckAvailableInput(100f)) {
                return;
            }

            // Actions fire on release only, and while the other button is held a release is
            // ignored. Pressing both buttons together therefore changes nothing.
            if (!value) {
                switch (key) {
                    case ECustomInputCode.FirstButton:
                        if (LongPresses[ECustomInputCode.SecondButton].IsPressed) {
                            break;
                        }

                        Click(SelectSector, 1);
                        break;
                    case ECustomInputCode.SecondButton:
                        if (LongPresses[ECustomInputCode.FirstButton].IsPressed) {
                            break;
                        }

                        Click(SelectSector, -1);
                        break;
                    case ECustomInputCode.DoubleButton:
                        break;
                    case ECustomInputCode.ScrollMoveUp:
                    case ECustomInputCode.ScrollMoveDown:
                        // Sectors are recomputed only when CheckScroll reports that the scroll was
                        // handled.
                        if (CheckScroll(key, value)) {
                            UpdateSectors();
                        }

                        break;
                }
            }
        }


        [Bind]
        public void OnGameStatusChanged(EFruitGameStatus status) {
            _blockPlay = status == EFruitGameStatus.PlayStart;
            UpdateSectors();
        }

        [Loop(0.25f)]
        private void CheckLongPresses() {
            // If both buttons are held, SecondButton's negative rate overwrites FirstButton's, so
            // the bet decreases.
            var add = 0;
            if (LongPresses[ECustomInputCode.FirstButton].IsPressed) {
                add = GetRateFromLongPress(ECustomInputCode.FirstButton);
            }

            if (LongPresses[ECustomInputCode.SecondButton].IsPressed) {
                add = -GetRateFromLongPress(ECustomInputCode.SecondButton);
            }

            if (add != 0) {
                Click(SelectSector, add);
            }
        }

        [Loop(0.5f, 0.4f)]
        private void CheckStateBets() {
            // A bet with this seat's PlaceId in CurrentState means the round already holds the
            // player's bet. The game status decides where to go, and PlayStart is left alone until
            // it changes.
            if (CurrentState.Bets.Any(bet => bet.PlaceId == PlayerIndex)) {
                Log.Warn(
                    $"Find bet in State [{PlayerIndex}]] Bet={CurrentState.Bets.First(bet => bet.PlaceId == PlayerIndex)}, StateId={State.Id}, NextStateId={NextState.Id}, IsPlayInCurrentState={IsPlayInCurrentState} GameStatusLocal={GameStatus}");
                switch (GameStatus) {
                    case EFruitGameStatus.PlayStart:
                        //do nothing when real game anim is started
                        break;
                    case EFruitGameStatus.Bet:
                        Parent.Change("WaitGameOrCancel");
                        break;
                    case EFruitGameStatus.PlayStop:
                        Parent.Change("Play");
                        break;
                    case EFruitGameStatus.Win:
                        Parent.Change("WinState");
                        break;
                }
            }
        }

        private Int32 GetRateFromLongPress(ECustomInputCode code) {
            var add = 0;
            if (LongPresses[code].IsPressed) {
                // The thresholds are tested from 5000 down to 400, so the largest one passed sets
                // the step to 4, 2 or 1. A shorter hold gives 0. With the 0.25 s loop, a step of 4
                // adds 16 per second.
                if (LongPresses[code].CheckPressTime(5000)) {
                    add = 4;
                } else if (LongPresses[code].CheckPressTime(2500)) {
                    add = 2;
                } else if (LongPresses[code].CheckPressTime(400)) {
                    add = 1;
                }
            }

            return add;
        }

        protected void UpdateSectors() {
            var activeSectors = new List<Int32>();
            // With any bet placed, all ten sectors are selectable and 101/102 are active. With no
            // bets, only fruit sectors are selectable and neither button is active.
            if (PlayerBets.Sum(b => b.Value) > 0) {
                SelectableSectors = AllGameSectors;
                activeSectors = GameButtonsSectors.ToList();
            } else {
                SelectableSectors = BetSectors;
            }

            if (_blockPlay) {
                activeSectors.Remove(102);
            }

            // The fruit sector under the cursor is always active, so it can be clicked even before
            // it holds a bet.
            if (BetSectors.Contains(CurrentSector)) {
                activeSectors.Add(CurrentSector);
            }

            ActiveSectors = activeSectors;
            if (SelectSector > 0) {
                // If the cursor has moved off the selected sector, the cursor's sector becomes
                // selected, unless it is on 102 while play is blocked. Otherwise the current
                // selection is re-applied.
                if (CurrentSector != SelectSector && !(_blockPlay && CurrentSector == 102)) {
                    SetActiveToSelected(CurrentSector);
                } else {
                    SelectBySector(SelectSector, CurrentSelectIndex);
                }
            }
        }

        private void Click(Int32 sectorId, Int32 valueAdd) {
            Model.EventManager.Invoke(Event("ClickSector"), sectorId);
            SetInputTime();
            // Any sector other than 101 and 102 is treated as a fruit bet, changed by valueAdd.
            switch (sectorId) {
                case 101:
                    ClearBets();
                    Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
                    break;
                case 102:
                    Play();
                    break;
                default:
                    AddBet(sectorId, valueAdd);
                    break;
            }
        }

        private void ClearBets() {
            PlayerBets.Clear();
            ChangeBets();
            Model.EventManager.Invoke("OnBetsClear", PlayerIndex);
        }

        private void Play() {
            // Play is ignored while 102 is inactive (no bets, or blocked during PlayStart) or
            // while the total bet is zero.
            if (!ActiveSectors.Contains(102) || PlayerBets.Sum(b => b.Value) == 0) {
                return;
            }

            Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
            // GetTotalBet(0) is the full stake of the current bets.
            if (!CheckAvailableBalance(GetTotalBet(0))) {
                LastSelectSectorCache = SelectSector;
                GoToBalanceError();
                return;
            }

            Parent.Change("WaitBet");
        }

        private void AddBet(Int32 id, Int32 add) {
            var fruit = GetFruitTypeFromSector(id);
            // Creating the key first lets the indexer reads in CheckChangeBet and below work for a
            // fruit with no bet yet.
            PlayerBets.TryAdd(fruit, 0);
            // The step is clipped to the range 0–99. A result of 0 means nothing would change, so
            // any held repeat is stopped.
            add = CheckChangeBet(fruit, add);
            if (add == 0) {
                ResetLongPresses();
                return;
            }

            Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
            // Balance is checked only for increases, because removing bets never needs funds.
            if (add > 0 && !CheckAvailableBalance(GetTotalBet(add))) {
                ResetLongPresses();
                LastSelectSectorCache = SelectSector;
                GoToBalanceError();
                return;
            }

            PlayerBets[fruit] = Math.Clamp(PlayerBets[fruit] + add, 0, 99);
            ChangeBets();
            Model.EventManager.Invoke("OnBetsChanged", PlayerIndex, fruit, PlayerBets[fruit]);
            Model.Set(Field(nameof(Data.SPInitData.TotalBetCount)), PlayerBets.Sum(x => x.Value));

            // Entries that reach zero are removed after the events fire, so PlayerBets keeps only
            // fruits with a bet.
            if (PlayerBets[fruit] == 0) {
                PlayerBets.Remove(fruit);
            }
        }

        /// <summary>
        /// Keeps each fruit's count within 0–99. For example, a count of 97 with +4 returns 2, and
        /// a count of 3 with -4 returns -3. A count already at its limit returns 0.
        /// </summary>
        private Int32 CheckChangeBet(EFruitsType fruit, Int32 add) {
            if (add > 0) {
                if (PlayerBets[fruit] >= 99) {
                    return 0;
                }

                return PlayerBets[fruit] + add > 99 ? 99 - PlayerBets[fruit] : add;
            }

            if (PlayerBets[fruit] <= 0) {
                return 0;
            }

            return PlayerBets[fruit] + add < 0 ? -PlayerBets[fruit] : add;
        }

        private void ChangeBets() {
            Model.Refresh(Field(nameof(PlayerBets)));
            UpdateTotalBets();
            UpdateSectors();
        }

        private void UpdateTotalBets() {
            Model.Set(Field(nameof(SPInitData.TotalBetCount)), PlayerBets.Sum(x => x.Value));
        }

        private Int64 GetTotalBet(Int32 add) {
            // The total stake in money is (TotalBetCount + add) * BetCost. For example, 5 bets
            // plus 2 at cost 10 gives 70.
            return (Model.GetInt(Field(nameof(SPInitData.TotalBetCount))) + add) * BetCost;
        }
    }
}
