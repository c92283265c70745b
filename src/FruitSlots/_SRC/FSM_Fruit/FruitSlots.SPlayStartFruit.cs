namespace FruitSlots._SRC.FSM_Fruit
{
    using System.Linq;
    using Data;
    using ZalmeNo.FSM;
    using ZalmeNo.Internal.Proto.QuadaNia;
    using ZalmeNo.Model;
    using UnityEngine;

    [State("PlayStart", false)]
    public class SPlayStartFruit : ASGameBaseFruit
    {
        public override EFruitGameStatus GameStatus => EFruitGameStatus.PlayStart;

        [Enter]
        public void EnterThis()
        {
            Model.EventManager.Invoke("OnReelsStart");
        }

        [Loop(0.1f)]
        private void CheckEndState()
        {
            if(this.StateResponse.PrevState.Id <= this.LastShowStateId || this.StateResponse.PrevState.Sectors.Count <= 0)
                return;
            Parent.Change("PlayStop");
        }

    }
}
