/*
 * Base for per-game client modules. OnResponseHandler writes the shared parts of each server
 * response into the global model. Subclasses publish the game's info and flags through UpdateInfo
 * and UpdateFlags.
 */
using System.Linq;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace SolreTec.Common.Internal.Client
{
    public abstract class AGameClientModule
    {
        // What every game's response shares: the places' balances, a cash desk/operator event, the device's jackpots.
        public virtual void OnResponseHandler(PClientResponse res)
        {
            foreach (PBalance balance in res.Balances)
            {
                // One model entry per place, keyed by the place number and "BalanceReal".
                ZalmeNo.Settings.Model.Set(CommonUtils.Field((int)balance.Place, "BalanceReal"), balance.Balance);
            }

            if (res.Event != null)
            {
                ZalmeNo.Settings.Model.EventManager.Invoke("OnGameEvent", res.Event);
                // The event is passed on first; a restart request then sets ReloadRequested.
                if (res.Event.Restart != null)
                {
                    ZalmeNo.Settings.Model.Set("ReloadRequested", true);
                }
            }

            if (res.Device?.Jackpots != null)
            {
                ZalmeNo.Settings.Model.Set("Jackpots", res.Device.Jackpots.Jackpots.ToList());
            }
        }

        protected void UpdateInfo(string stateName, string valueFormat, string language)
        {
            ZalmeNo.Settings.Model.Set("RTP", stateName);
            ZalmeNo.Settings.Model.Set("ValueFormat", valueFormat);
            ZalmeNo.Settings.Model.Set("Language", language);
            // Raised after all three values are set, so listeners read the new ones.
            ZalmeNo.Settings.Invoke("OnFormatRefresh");
        }

        protected void UpdateFlags(bool disableLogo)
        {
            ZalmeNo.Settings.Model.Set("DisableLogo", disableLogo);
        }
    }
}
