/*
 * Shows the risk result. The server's DoubleWin decides win or loss; the card value drawn here
 * only has to agree with that and with the player's IsSmallHilo pick. One step later it moves to
 * RiskWin or RiskLose.
 */
namespace FruitSlots._SRC.FSM_PlayerFruit.MiniGame
{
    using Data;
    using ZalmeNo.FSM;
    using ZalmeNo.Model;
    using UnityEngine;


    [State("RiskResultHilo", false)]
    public class SPRiskResult : AStatePlayerBaseFruit
    {
        private long _win;
		
        public SPRiskResult(int playerIndex) : base(playerIndex)
        {
        }

        [Enter]
        private void PerformEnter()
        {
            Model.Set(this.Field(nameof(AStatePlayerBaseFruit.BalanceOffset)), -Model.GetLong("DoubleWin"));
            
		
            this._win = Model.GetLong("DoubleWin");
            var isSmall = Model.Get<bool>(this.Field(nameof(AStatePlayerBaseFruit.IsSmallHilo)));
            int cardValue;
            if (_win > 0)
            {
                // Unity's integer Random.Range excludes the max, so the low range is 1 to 7 and
                // the high range 8 to 14. A win with IsSmallHilo true draws low; a loss draws
                // high.
                cardValue = isSmall ? Random.Range(1, 8) : Random.Range(8, 15);
            }
            else
            {
                cardValue = isSmall ? Random.Range(8, 15) : Random.Range(1, 8);
            }
            Model.EventManager.Invoke(Event(nameof(AStatePlayerBaseFruit.DoubleTargetValue)), cardValue);
        }

        [One(1)]
        private void SetResult()
        {
            if (this._win > 0)
            {
                this.SetWin();
            }
            else
            {
                this.SetLose();
            }
        }

        private void SetLose()
        {
            this.PlayerStatus = EFruitPlayerStatus.Lose;
            this.Win = 0;
            this.Parent.Change("RiskLose");
        }

        private void SetWin()
        {
            this.Parent.Change("RiskWin");
        }
    }
}
