/*
 * Handles a response by running the base module handler first and then, when the response carries
 * pilot info, applying it to the shared Settings model.
 */
using SolreTec.Common.Internal.Client;
using ZalmeNo.Games.Common;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace ZalmeNo.Internal
{
    public class GameClientPilotModule : AGameClientModule
    {
        public override void OnResponseHandler(PClientResponse res)
        {
            base.OnResponseHandler(res);

            if (res.Pilot?.Info != null)
            {
                RocketUtils.ApplyInfo(Settings.Model, res.Pilot.Info);
            }
        }
    }
}
