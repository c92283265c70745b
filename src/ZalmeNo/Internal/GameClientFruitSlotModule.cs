/*
 * Applies fruit-slot data from each server response. The state pair goes into the global model and
 * the FSM is told to refresh, while info updates the format, language, banner URL and logo flag.
 */
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.QuadaNia;
using UnityEngine;

namespace ZalmeNo.Internal
{
    public class GameClientFruitSlotModule : AGameClientModule
    {
        public ulong LastShowStateId => Settings.Model.Get<ulong>("LastShowStateId");

        public override void OnResponseHandler(PClientResponse res)
        {
            base.OnResponseHandler(res);
            
            if (res.FruitSlots == null)
            {
                return;
            }

            ApplyStateResponse(res.FruitSlots.States);
            if (res.FruitSlots.Info != null)
            {
                UpdateInfo(res.FruitSlots.Info.StateName, res.FruitSlots.Info.ValueFormat, res.FruitSlots.Info.Language);
                Settings.Model.Set("VideoUrl", res.FruitSlots.Info.BannerUrl);
                UpdateFlags(res.FruitSlots.Info.DisableLogo);
            }
        }
        
        public void ApplyStateResponse(PFruitSlotStates res)
        {
            if (res == null)
            {
                return;
            }
            
            // With LastShowStateId 5 and PrevState.Id 7 this is false, so State becomes the
            // previous state and it is not skipped. With 0 or 7, State jumps straight to
            // CurrentState.
            bool waitNextState = LastShowStateId == 0 || LastShowStateId >= res.PrevState.Id;
            
            if (waitNextState)
            {
                Settings.Model.Set("State", res.CurrentState);
            }
            else
            {
                Settings.Model.Set("State", res.PrevState);
            }

            Settings.Model.Set("NextState", res.CurrentState);

            // Stored before OnStateRefresh fires, so handlers can read it.
            Settings.Model.Set("StateResponse", res);
            Settings.Fsm.Invoke("OnStateRefresh");
        }
    }
}
