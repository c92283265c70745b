/*
 * Win phase: after its one-shot step it returns to Ready, or to a reload state when the next round
 * has no bets.
 */
namespace FruitSlots._SRC.FSM_Fruit
{
    using SolreTec;
    using Data;
    using ZalmeNo.FSM;
    using ZalmeNo.Internal.Proto.QuadaNia;
    using ZalmeNo.Model;
    using UnityEngine;

    [State("Win", false)]
    public class SWinFruit : ASGameBaseFruit
    {
        public override EFruitGameStatus GameStatus => EFruitGameStatus.Win;

        [Enter]
        public void EnterThis() 
        {

        }

        [One(4)]
        private void PerformChange() {
            if (this.StateNext.Bets.Count == 0)
            {
                this.Parent.Change(CommonUtils.GetReloadStateName() ?? "Ready");
            }
            else 
                this.Parent.Change("Ready");
        }

        [Exit]
        public void ExitThis() 
        {
            Model.EventManager.Invoke("StopWinAnim");
            // The win animation is stopped first. Marking this round as shown before advancing
            // State keeps PlayStart waiting until a newer round has finished.
            this.LastShowStateId = this.State.Id; 
            this.State = this.StateNext;
        }
    }
}
