/*
 * Shared helpers for game state machines: the naming scheme for per-player model keys and events,
 * the selected game kept in the model, and a Reload state that an FSM can add and jump to while
 * the model's ReloadRequested flag is set.
 */
using ZalmeNo;
using ZalmeNo.FSM;

namespace SolreTec
{
    public static class CommonUtils
    {
        private const string ReloadState = "Reload";

        public static EGameType CurrentSelectedGame
        {
            get => Settings.Model.Get(nameof(CurrentSelectedGame), EGameType.Unknown);
            set => Settings.Model.Set(nameof(CurrentSelectedGame), value);
        }

        /// <summary>
        /// Field(1, "Balance") gives "P1Balance"; Event(1, "Balance") gives "OnP1Balance".
        /// </summary>
        public static string Field(int i, string name) => $"P{i}{name}";

        public static string Event(int i, string name) => $"OnP{i}{name}";

        public static void AddServiceStates(FSM fsm)
        {
            fsm.Add(new SReload());
        }

        public static string GetReloadStateName() => Settings.Model.GetBool("ReloadRequested") ? ReloadState : null;

        // The server asked for a restart: start the game over from its info.
        [State(ReloadState)]
        private class SReload : AState
        {
            [Enter]
            private void EnterThis()
            {
                Log.Info("Reload");
                // Cleared first, so GetReloadStateName returns null again once Reload has run.
                Settings.Model.Set("ReloadRequested", false);
                Parent.Change("Init");
            }
        }
    }
}
