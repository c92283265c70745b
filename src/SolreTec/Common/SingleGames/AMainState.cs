/*
 * Base for main-machine states: the shared model, plus a way to send one named event to every
 * player FSM registered under "playerfsms".
 */
using System.Collections.Generic;
using ZalmeNo;
using ZalmeNo.FSM;
using ZalmeNo.Model;

namespace SolreTec.Common.SingleGames
{
    public abstract class AMainState : AState
    {
        public DynamicModel Model => Settings.Model;

        public void InvokeAllPlayers(string name, object arg)
        {
            List<FSM> fsms = Model.Get<List<FSM>>("playerfsms");
            if (fsms == null)
                return;

            // Iterates over a copy, so a handler that adds or removes a player FSM doesn't break
            // the loop.
            foreach (FSM fsm in fsms.ToArray())
            {
                fsm.Invoke(name, arg);
            }
        }
    }
}
