/*
 * Init state for the table. It asks the server for game info and accepts it only when the current
 * round has more than 4000 left between its current and next time. CheckGameReady then waits for a
 * state in the model and the load-complete signal.
 */
namespace FruitSlots._SRC.FSM_Fruit
{
    using System;
    using System.Linq;
    using SolreTec.Common.Internal.Client;
    using Data;
    using ZalmeNo.FSM;
    using ZalmeNo.Internal.Proto.QuadaNia;
    using ZalmeNo.Model;
    using SolreTec.Common.SingleGames;
    using UniRx;

    [State("Init", false)]
    public class SInitFruit : SInit
    {
        private bool _loadComplete = false;

        [Bind]
        protected void OnLoadComplete()
        {
            _loadComplete = true;
        }
        
        public override void RequestGameInfo()
        {
            var request = GameClient.Instance.Request(new PFruitSlotGameRequest()
            {
                Info = new PFruitSlotInfo()
            });

            // A null Info becomes an exception here, so it reaches the error handler below, which
            // clears InfoRequested and logs.
            request.Select(res =>
            {
                if (res.FruitSlots.Info == null)
                {
                    throw new NullReferenceException("Info is NULL");
                }

                return res;
            }).ObserveOnMainThread().Subscribe(res =>
            {
                // For example, NextTime 10000 and CurrentTime 7000 give 3000, so the else branch
                // runs.
                if (res.FruitSlots.States.CurrentState.NextTime - res.FruitSlots.States.CurrentState.CurrentTime >
                    4000)
                {
                    Model.Set("LastStateActivated",
                        res.FruitSlots.States.CurrentState.ShouldStart);
                    Model.Set("LastShowStateId", res.FruitSlots.States.PrevState.Id);
                    Model.Set("BetCost", (int)res.FruitSlots.Info.Bet);
                    InfoApplied = true;
                }
                else
                {
                    // Marking the current round as shown makes the PlayStart and Ready checks,
                    // which need PrevState.Id above LastShowStateId, skip the round already under
                    // way.
                    Model.Set("LastShowStateId", res.FruitSlots.States.CurrentState.Id);
                    InfoRequested = false;
                }
            }, error =>
            {
                InfoRequested = false;
                Log.Error(error);
            });
        }
				
        public override bool CheckGameReady()
        {
            return Model.Get("State") != null && _loadComplete;
        }
        
    }
}
