/*
 * Betting phase. On entry it takes the next round as the current one and starts timing for the
 * idle lights. It leaves for PlayStart when the reel wait timer fires or a newer finished round
 * arrives. It leaves for a reload state when the next round has no bets.
 */
using System.Linq;

namespace FruitSlots._SRC.FSM_Fruit
{
    using System;
    using System.Collections.Generic;
    using Data;
    using ZalmeNo.FSM;
    using ZalmeNo.Internal.Proto.QuadaNia;
    using ZalmeNo.Model;
    using SolreTec;
    using UnityEngine;

    [State("Ready", false)]
    public class SReadyFruit : ASGameBaseFruit
    {
        private DateTime _timeReadyStart;

        public override EFruitGameStatus GameStatus => EFruitGameStatus.Bet;

        [Enter]
        public void EnterThis()
        {
            _timeReadyStart = DateTime.Now;
            this.State = StateNext;
            CheckIdleActive();
        }

        [Bind("OnStateActivatedListChanged")]
        [Loop(0.5f)]
        private void CheckIdleActive()
        {
            // Idle lights turn on only for a round with no bets, not ShouldStart and not in the
            // activated list, once more than ten seconds have passed since entry. A bet arriving
            // turns them off on the next check.
            var isActivated = Model.GetList<ulong>("StateActivatedList", new List<ulong>()).Contains(State.Id) || this.State.Bets.Count > 0 || this.State.ShouldStart;
            Model.Set("FieldIdleActive", !isActivated && DateTime.Now.Subtract(_timeReadyStart).TotalSeconds > 10);
        }
        
        [Loop(0.5f)]
        private void CheckUpdate()
        {
            var reload = CommonUtils.GetReloadStateName();
            if (this.StateNext.Bets.Count == 0  && !String.IsNullOrEmpty(reload))
            {
                Parent.Change(reload);
            }
        }
       
        [Bind]
        private void OnTimerReelsWaitDone()
        {
            
            Parent.Change("PlayStart");
        }

        [Exit]
        private void ExitThis()
        {
            Model.Set("LastStateActivated", false);
            Model.Set("FieldIdleActive", false);
        }

        [One(2)]
        [Bind("OnStateRefresh")] 
        public override void OnStateRefresh()
        {
            if (this.StateResponse.PrevState.Id > this.LastShowStateId)
            {
                this.Parent.Change("PlayStart");
            }
        }
    }
}
