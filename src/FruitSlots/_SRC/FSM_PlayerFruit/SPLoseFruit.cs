/*
 * Lose state: marks the player as lost and raises the tooltip and lose-message events. It then
 * polls every 0.2 s and returns to Ready once the game status is back to Bet.
 */
using System;
using FruitSlots._SRC.Data;
using ZalmeNo;
using ZalmeNo.FSM;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("LoseState")]
    public class SPLoseFruit : AStatePlayerBaseFruit
    {
        public SPLoseFruit(Int32 playerIndex) : base(playerIndex) { }

        [Enter]
        void Enter() {
            PlayerStatus = EFruitPlayerStatus.Lose;
            Model.EventManager.Invoke(Event("ShowTooltip"), 0, BetCost, 0, 0L);
            
            Model.EventManager.Invoke(Event("ShowLoseMessage"));
        }

        [Loop(0.2f)]
        private void WaitBetState() {
            if (GameStatus == EFruitGameStatus.Bet) {
                Parent.Change("Ready");
            }
        }
    }
}
