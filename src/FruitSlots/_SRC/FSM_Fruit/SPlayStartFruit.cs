namespace FruitSlots._SRC.FSM_Fruit
{
    using System;
    using System.Linq;
    using SolreTec.Common.Internal.Client;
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
            // Moves on only once the server's previous round is newer than the last one shown and
            // has its sectors.
            if(this.StateResponse.PrevState.Id <= this.LastShowStateId || this.StateResponse.PrevState.Sectors.Count <= 0)
                return;
            Parent.Change("PlayStop");
        }

        // The round is late: ask the server again. A send into a connection the server has closed fails and the client connects
        // again; a request subscribes the connection to the server's rounds.
        [Loop(5f, 5f)]
        private void AskAgain()
        {
            GameClient.Instance.RequestReconnect().Subscribe(_ => { }, e => Log.Warn(e.Message));
        }

    }
}
