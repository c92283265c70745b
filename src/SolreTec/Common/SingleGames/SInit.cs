using ZalmeNo.FSM;

namespace SolreTec.Common.SingleGames
{
    // Asks for the game's info until it is applied and the game is ready, then goes to Ready.
    public abstract class SInit : AMainState
    {
        protected bool InfoRequested { get; set; }
        protected bool InfoApplied { get; set; }

        public abstract void RequestGameInfo();

        public abstract bool CheckGameReady();

        [Enter]
        private void EnterInit()
        {
            InfoRequested = false;
            InfoApplied = false;
        }

        [Loop(0.1f)]
        private void CheckInit()
        {
            if (!InfoRequested)
            {
                InfoRequested = true;
                RequestGameInfo();
            }
            else if (InfoApplied && CheckGameReady())
            {
                Parent.Change("Ready");
            }
        }
    }
}
