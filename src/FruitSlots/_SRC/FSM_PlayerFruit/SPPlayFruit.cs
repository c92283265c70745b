/*
 * Play state while a round runs with this player's bet. On entry it marks the player as playing
 * and hides the wait plate. If the round is already at PlayStop, it handles that status at once
 * rather than waiting for an event. PlayStop sets BalanceOffset to minus the player's total win,
 * and Win moves to WinState or LoseState.
 */
using System;
using FruitSlots._SRC.Data;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Model;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("Play")]
    public class SPPlayFruit : AStatePlayerBaseFruit
    {
        public SPPlayFruit(Int32 playerIndex) : base(playerIndex) { }
        
        [Enter]
        private void PerformEnter() {
            PlayerStatus = EFruitPlayerStatus.Play;
            IsPlayInCurrentState = true;
            Model.Set(Field("ShowWaitPlate"), false);
            if (GameStatus == EFruitGameStatus.PlayStop) {
                OnGameStatusChanged(EFruitGameStatus.PlayStop);
            }
        }

        [Bind]
        public void OnGameStatusChanged(EFruitGameStatus state) {
            switch (state) {
                case EFruitGameStatus.PlayStop:
                    IsPlayInCurrentState = true;
                    // MyBet must exist here. IsPlayInCurrentState was just set, so CurrentState is
                    // State and the bet is looked up in the running round.
                    Model.Set(Field(nameof(SPPlayData.BalanceOffset)), -(Int64)MyBet.TotalWin);
                    break;
                case EFruitGameStatus.Win:
                    // A TotalWin of exactly zero counts as a loss.
                    Parent.Change(MyBet.TotalWin > 0 ? "WinState" : "LoseState");
                    break;
            }
        }
    }
}
