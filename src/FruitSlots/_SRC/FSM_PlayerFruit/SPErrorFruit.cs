/*
 * Error state for one player. On entry it clears the selected sector and shows the error. It
 * leaves after 1.5 s via the One attribute, or as soon as any input is released. It returns to the
 * state that GoToError stored in NextErrorState, or "Ready" if none was stored.
 */
using System;
using FruitSlots._SRC.Data;
using SolreTec.Common.Device;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Model;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("Error")]
    public class SPErrorFruit : AStatePlayerBaseFruit
    {
        public SPErrorFruit(Int32 playerIndex) : base(playerIndex) { }

        [Enter]
        void Enter() {
            SelectSector = 0;
            Model.Set(Field("ErrorVisible"), true);
        }

        [Exit]
        void Exit() {
            Model.Set(Field("ErrorVisible"), false);
        }

        [One(1.5f)]
        public void GoBack() {
            GoNextState();
        }

        [Bind]
        public void OnDeviceEvent(ECustomInputCode key, bool value) {
            if (!value) {
                GoBack();
            }
        }

        void GoNextState() {
            var nextState = Model.GetString("NextErrorState");
            // Clearing the key before leaving means a later error with no stored state falls back
            // to "Ready" instead of reusing a stale target.
            Model.Set("NextErrorState", null);
            Parent.Change(String.IsNullOrEmpty(nextState) ? "Ready" : nextState);
        }
    }
}
