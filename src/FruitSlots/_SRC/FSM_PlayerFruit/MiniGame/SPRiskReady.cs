/*
 * Risk game choice screen for one player. The player can halve or double the stake, pick Red or
 * Black, or take the win. Start values come from the win on entry, and every change rechecks which
 * buttons are allowed. Picking a colour moves to WaitRiskHilo; taking the win goes back to Ready.
 */
namespace FruitSlots._SRC.FSM_PlayerFruit.MiniGame
{
    using ZalmeNo.Model;
    using System.Collections.Generic;
    using System.Linq;
    using ZalmeNo.FSM;
    using UnityEngine;

    [State("ReadyHilo", false)]
    public class SPRiskReady : ASPBaseFruitInput
    {
        /// <summary>
        /// Current stake multiplier relative to the win on entry; reset to 1 on each entry.
        /// </summary>
        private double _multi;
        /// <summary>
        /// Win on entry counted in bets, that is Win divided by BetCost.
        /// </summary>
        private long _startWinBets;
        public SPRiskReady(int playerIndex) : base(playerIndex)
        {
        }
        [Enter]
        protected void EnterThis()
        {
            
            Model.Set(this.Field("WinOffsetBlock"), false);
            this.PlayerStatus = Data.EFruitPlayerStatus.Ready;
            ResetStartValues();
            Model.Set(this.Field(nameof(RiskGameActive)), true);
            UpdateSectors();
            SelectBySector((int) ERiskButtonType.BackToCurrentWin, hard: true);
        }

        [Exit]
        private void ExitThis()
        {
            
            SelectSector = 0;
        }

        protected void UpdateSectors()
        {
            List<int> bannedSectors = new List<int>();
            // Half is banned when halving would leave less than one bet. For example, 4 bets at
            // multiplier 0.5 halve to 1 and stay allowed; at 0.25 they halve to 0.5 and are
            // banned.
            if (_startWinBets * _multi * 0.5 < 1.00)
            {
                bannedSectors.Add((int) ERiskButtonType.Half);
            }
            // Double is banned when the doubled stake in money would exceed the real balance.
            if ((_startWinBets * _multi * 2 * BetCost) > (BalanceReal))
            {
                bannedSectors.Add((int) ERiskButtonType.Double);
            }
            SelectableSectors = AStatePlayerBaseFruit.RiskSectors;
            ActiveSectors = AStatePlayerBaseFruit.RiskSectors.Except(bannedSectors).ToList(); 
            // The selection is reapplied only when it is not banned.
            if(!bannedSectors.Contains(this.SelectSector)) SetActiveToSelected(SelectSector);
        }

        protected  override void AfterOnWinOffset(long offset)
        {
            base.AfterOnWinOffset(offset);
            UpdateSectors();
            // When the balance falls below one bet, the win is taken automatically.
            if (BalanceReal < BetCost)
            {
                Take();
            }
                
        }

        private void ResetStartValues()
        {
            _multi = 1.00;
            _startWinBets = Win / BetCost;
        }

        [Bind]
        public void OnDeviceEvent(SolreTec.Common.Device.ECustomInputCode key, bool value)
        {
            // Input is throttled by CheckAvailableInput and acted on only when value is false.
            if(!CheckAvailableInput(100f)) return;
            if(value) return;
            if (key == SolreTec.Common.Device.ECustomInputCode.Submit)
            {
                Click(CurrentSector);
                SetInputTime();
                return;
            }
            if(key != SolreTec.Common.Device.ECustomInputCode.VerticalUp && key != SolreTec.Common.Device.ECustomInputCode.VerticalDown) return;
            if (!this.CheckScroll(key, value)) return;							
            UpdateSectors();
        }

        private void Click(int buttonId)
        {
            if(!ActiveSectors.Contains(buttonId)) return;
            Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
            switch (buttonId)
            {
                case (int) ERiskButtonType.Half:
                    ChangeBet(0.5f);
                    break;
                case (int) ERiskButtonType.Double:
                    ChangeBet(2);
                    break;
                case (int) ERiskButtonType.Red:
                    ActiveSectors = new() { (int) ERiskButtonType.Red };
                    Ready(true);
                    break;
                case (int) ERiskButtonType.Black:
                    ActiveSectors = new() { (int) ERiskButtonType.Black };
                    Ready(false);
                    break;
                case (int) ERiskButtonType.BackToCurrentWin:
                    Take();
                    break;
            }
        }

        /// <summary>
        /// Example: an entry win of 40 with BetCost 10 gives 4 bets. Halving sets the multiplier to
        /// 0.5, newWin to 2 and Win to 20; doubling from the start gives 8 bets and Win 80. A
        /// result under one bet, or a stake the balance cannot cover, leaves everything unchanged.
        /// </summary>
        private void ChangeBet(float rate)
        {
           
            var newMulti = _multi * rate;
            var newWin = (long) (_startWinBets  * newMulti);

            if(newWin < 1 || !CheckAvailableBalance((int) newWin * BetCost, "BalanceReal", "ReadyHilo")) return;
            
            _multi = newMulti;
            Win = newWin * BetCost;
            
            // BalanceOffset holds the stake as a negative amount.
            Model.Set(this.Field(nameof(BalanceOffset)), -Win);
            Model.EventManager.Invoke(Event(nameof(WinBetChanged)), Win);
            UpdateSectors();
        }

        private void Ready(bool isSmall)
        {
            Model.Set(this.Field(nameof(IsSmallHilo)), isSmall);
            Parent.Change("WaitRiskHilo");
        }

        /// <summary>
        /// Taking the win clears Win and the offset before leaving the risk game for Ready.
        /// </summary>
        private void Take()
        {
            Model.EventManager.Invoke(this.Event(nameof(SetDoubleValue)), 0);
            Win = 0;
            Model.Set(this.Field(nameof(BalanceOffset)), 0L);
            Parent.Change("Ready");
        }
    }
}
