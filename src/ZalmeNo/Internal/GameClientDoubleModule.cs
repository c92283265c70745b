using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace ZalmeNo.Internal
{
    public class GameClientDoubleModule : AGameClientModule
    {
        // Runs beside GameClientFruitSlotModule, which already applies the shared part of every response (double ones too);
        // the risk game reads its result from the response itself (SPRiskWait).
        public override void OnResponseHandler(PClientResponse res)
        {
        }
    }
}
