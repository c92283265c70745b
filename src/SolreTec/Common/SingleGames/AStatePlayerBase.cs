/*
 * Base for the states of one player's FSM. Every model field and event it uses is prefixed with
 * the player's index, so several players share one model without clashing. It reads the player's
 * balance and flag fields, and keeps the button table in the model so all of that player's states
 * see the same press. When a stake exceeds the balance, it moves the FSM to Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Device;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Model;
using ZalmeNo.Text;

namespace SolreTec.Common.SingleGames
{
    public abstract class AStatePlayerBase : AState
    {
        // Event names of a player (Event(name)).
        protected const string DoubleTargetValue = nameof(DoubleTargetValue);
        protected const string WinBetChanged = nameof(WinBetChanged);
        protected const string SetDoubleValue = nameof(SetDoubleValue);
        protected const string ShowWinMessage = nameof(ShowWinMessage);

        protected AStatePlayerBase(int playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public int PlayerIndex { get; }

        public DynamicModel Model => Settings.Model;

        /// <summary>
        /// Reads the key "P{index}BalanceReal", e.g. "P2BalanceReal" for index 2. These properties
        /// read the model afresh on every access.
        /// </summary>
        protected long BalanceReal => Model.GetLong(Field(nameof(BalanceReal)));

        public long BalanceOffset => Model.GetLong(Field(nameof(BalanceOffset)));

        public bool IsSmallHilo => Model.GetBool(Field(nameof(IsSmallHilo)));

        public bool RiskGameActive => Model.GetBool(Field(nameof(RiskGameActive)));

        // The player's buttons, shared by all its states (a press may start in one state and be read in another).
        protected Dictionary<ECustomInputCode, LongPress> LongPresses
        {
            get
            {
                var presses = Model.Get<Dictionary<ECustomInputCode, LongPress>>(Field(nameof(LongPresses)));
                if (presses == null)
                {
                    // Created on first access with one LongPress per input code. Distinct removes
                    // enum members that share a value, since duplicate keys would make
                    // ToDictionary throw.
                    presses = Enum.GetValues<ECustomInputCode>().Distinct().ToDictionary(code => code, code => new LongPress());
                    Model.Set(Field(nameof(LongPresses)), presses);
                }

                return presses;
            }
        }

        protected string Field(string name) => CommonUtils.Field(PlayerIndex, name);

        protected string Event(string name) => CommonUtils.Event(PlayerIndex, name);

        // Held buttons count their time from now (the fast repeat starts over).
        protected void ResetLongPresses()
        {
            // Only held buttons restart; released ones keep their old time, but CheckPressTime
            // ignores them anyway.
            foreach (LongPress press in LongPresses.Values.Where(p => p.IsPressed))
            {
                press.Restart();
            }
        }

        protected bool CheckAvailableBalance(long amount, string field = "Balance", string errorBackState = "Ready")
        {
            // An amount equal to the balance passes: 500 against a balance of 500 returns true.
            if (amount <= Model.GetLong(Field(field)))
                return true;

            // Set before Parent.Change, because Change runs the next state's Enter methods at
            // once. NextErrorState is global, while the error text is per player.
            Model.Set("NextErrorState", errorBackState);
            Model.Set(Field("Error"), Text.Get("app.error.balance"));
            Parent.Change("Error");
            return false;
        }

        // Runs before the state's own OnDeviceEvent (bases first).
        [Bind("OnDeviceEvent")]
        private void TrackLongPress(ECustomInputCode key, bool pressed)
        {
            // Set records the time only on a new press, so repeated pressed=true events keep the
            // original start.
            LongPresses[key].Set(pressed);
        }
    }
}
