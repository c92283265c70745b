/*
 * Global static state: the shared model, the main FSM, and an Invoke that sends a named event to
 * the model's event manager, then the main FSM, then each FSM in the model's "playerfsms" list.
 */
using System.Collections.Generic;
using ZalmeNo.Model;

namespace ZalmeNo
{
    public static class Settings
    {
        public static DynamicModel Model { get; set; } = new GameModel(new Dictionary<string, object>());

        /// <summary>
        /// The same object as Model, not a second store.
        /// </summary>
        public static DynamicModel GlobalModel => Model;

        public static FSM.FSM Fsm { get; set; }

        public static void Invoke(string name, params object[] args)
        {
            Model.EventManager.Invoke(name, args);
            Fsm?.Invoke(name, args);
            List<FSM.FSM> playerFsms = Model.Get<List<FSM.FSM>>("playerfsms");
            if (playerFsms != null)
            {
                // A copy is looped over so FSMs may change the list while handling the event.
                foreach (FSM.FSM fsm in playerFsms.ToArray())
                {
                    fsm.Invoke(name, args);
                }
            }
        }
    }
}
