/*
 * Shared base for each per-player state of a fruit-slot betting game. It reads round data (State,
 * NextState, GameStatus, BetCost) from the model. It keeps per-player values under Field(...)
 * keys, so every derived state reads and writes the same player data. CurrentState chooses which
 * round the player's bet belongs to, and MyBet finds that bet. Errors are routed by storing a
 * return state and then switching the parent machine to "Error". Win offsets lower the stored win
 * and notify listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FruitSlots._SRC.Data;
using SolreTec.Common.Device;
using SolreTec.Common.SingleGames;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using ZalmeNo.Text;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    public abstract class AStatePlayerBaseFruit : AStatePlayerBase
    {
        /// <summary>
        /// Sectors 1–8 are fruit bet sectors. 101 and 102 are game buttons, which
        /// SPReadyFruit.Click treats as clear-bets and play.
        /// </summary>
        public static readonly int[] BetSectors      = {1, 2, 3, 4, 5, 6, 7, 8};
        public static readonly int[] AllGameSectors  = {101, 102, 1, 2, 3, 4, 5, 6, 7, 8};
        public static readonly int[] RiskSectors     = {111, 112, 113, 114, 115};
        public static readonly int[] GameButtonsSectors = {101, 102};
        public static readonly int CancelSector = 120;

        public AStatePlayerBaseFruit(Int32 playerIndex) : base(playerIndex) { }

        public PFruitSlotState State => Model.Get<PFruitSlotState>("State");
        public PFruitSlotState NextState => Model.Get<PFruitSlotState>("NextState");
        /// <summary>
        /// Returns the running State only when the player is in this round and betting has closed.
        /// Otherwise it returns NextState: for example, with status Bet it returns NextState even
        /// when IsPlayInCurrentState is true.
        /// </summary>
        public PFruitSlotState CurrentState =>
            IsPlayInCurrentState && GameStatus != EFruitGameStatus.Bet ? State : NextState;

        public EFruitGameStatus GameStatus => Model.Get("GameStatus", EFruitGameStatus.Unknown);

        public Dictionary<Int32, PFruitSlotBet> Bets => Model.Get<Dictionary<Int32, PFruitSlotBet>>(Field(nameof(Bets)));
        public Int32 BetCost => Model.GetInt("BetCost");

        protected Boolean IsPlayInCurrentState {
            get => Model.GetBool(Field(nameof(IsPlayInCurrentState)));
            set => Model.Set(Field(nameof(IsPlayInCurrentState)), value);
        }

        protected Int32 SelectSector {
            get => Model.GetInt(Field(nameof(SelectSector)));
            set => Model.Set(Field(nameof(SelectSector)), value);
        }

        /// <summary>
        /// Stored under the key "LastSelectSector". The Ready state writes it before a balance
        /// error and reads it back on its next entry to restore the cursor.
        /// </summary>
        protected Int32 LastSelectSectorCache {
            get => Model.GetInt(Field("LastSelectSector"));
            set => Model.Set(Field("LastSelectSector"), value);
        }

        protected List<Int32> ActiveSectors {
            // ChangeSectorActive edits the list returned here in place and then refreshes this
            // field to notify bindings.
            get => Model.GetList(Field(nameof(ActiveSectors)), new List<Int32>());
            set => Model.Set(Field(nameof(ActiveSectors)), value);
        }

        protected Dictionary<EFruitsType, Int32> PlayerBets {
            get => Model.Get<Dictionary<EFruitsType, Int32>>(Field(nameof(PlayerBets)));
            set => Model.Set(Field(nameof(PlayerBets)), value);
        }

        public EFruitPlayerStatus PlayerStatus {
            get => Model.Get(Field(nameof(PlayerStatus)), EFruitPlayerStatus.Unknown);
            set => Model.Set(Field(nameof(PlayerStatus)), value);
        }

        /// <summary>
        /// These two live in the global settings model rather than the per-player model, so every
        /// player sees the same values.
        /// </summary>
        public UInt64 LastShowStateId {
            get => ZalmeNo.Settings.Model.Get(nameof(LastShowStateId), 0UL);
            set => ZalmeNo.Settings.Model.Set(nameof(LastShowStateId), value);
        }

        public PFruitSlotStates StateResponse => ZalmeNo.Settings.Model.Get<PFruitSlotStates>(nameof(StateResponse));

        public Int64 Win {
            get => Model.GetLong(Field(nameof(Win)));
            set => Model.Set(Field(nameof(Win)), value);
        }

        protected PFruitSlotBet MyBet {
            get {
                var state = CurrentState;
                // Matches the bet by PlaceId against this player's index. The result is null when
                // there is no state, the state has no bets, or this seat has no bet.
                return state != null && state.Bets.Count > 0
                    ? state.Bets.FirstOrDefault(bet => bet.PlaceId == PlayerIndex)
                    : null;
            }
        }

        [Bind]
        protected void OnWinOffset(Int64 offset) {
            // Any remainder that is not a multiple of BetCost is added to the offset, so Win lands
            // on a whole bet. For example, Win 25, BetCost 10 and offset 10 give offset 15 and Win
            // 10. The result is clamped at 0, and AfterOnWinOffset receives the adjusted offset.
            if (Win % BetCost != 0) {
                offset += Win % BetCost;
            }

            Win = Math.Max(0, Win - offset);
            Model.EventManager.Invoke(Event("WinBetChanged"), Win);
            AfterOnWinOffset(offset);
        }

        protected virtual void AfterOnWinOffset(Int64 offset) {
        }

        protected void GoToBalanceError(String nextState = "Ready") {
            GoToError(Text.Get("app.error.balance"), nextState);
        }

        /// <summary>
        /// NextErrorState is written before the change because SPErrorFruit reads it, clears it and
        /// then returns there.
        /// </summary>
        protected void GoToError(String errorMsg, String backState = "Ready") {
            Model.Set("NextErrorState", backState);
            Model.Set(Field("Error"), errorMsg);
            Parent.Change("Error");
        }

        /// <summary>
        /// Any sector outside 1–8 falls back to Cherry, while GetSectorFromFruitType maps an
        /// unknown fruit to 0.
        /// </summary>
        protected EFruitsType GetFruitTypeFromSector(Int32 sector) =>
            sector switch {
                1 => EFruitsType.Cherry,
                2 => EFruitsType.Orange,
                3 => EFruitsType.Banana,
                4 => EFruitsType.Bell,
                5 => EFruitsType.Watermelon,
                6 => EFruitsType.Grapes,
                7 => EFruitsType.Triple,
                8 => EFruitsType.Bar,
                _ => EFruitsType.Cherry
            };

        protected Int32 GetSectorFromFruitType(EFruitsType fruit) =>
            fruit switch {
                EFruitsType.Cherry => 1,
                EFruitsType.Orange => 2,
                EFruitsType.Banana => 3,
                EFruitsType.Bell => 4,
                EFruitsType.Watermelon => 5,
                EFruitsType.Grapes => 6,
                EFruitsType.Triple => 7,
                EFruitsType.Bar => 8,
                _ => 0
            };

        /// <summary>
        /// Activation adds a sector only if it is absent, so the list holds no duplicates. Removing
        /// a sector that is not present changes nothing.
        /// </summary>
        protected void ChangeSectorActive(Int32 sector, Boolean active) {
            if (active) {
                if (!ActiveSectors.Contains(sector)) {
                    ActiveSectors.Add(sector);
                }
            } else {
                ActiveSectors.Remove(sector);
            }

            Model.Refresh(Field(nameof(ActiveSectors)));
        }

        [Enter]
        protected void EnterDebug() {
        }
    }
}
