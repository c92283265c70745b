/*
 * Cash desk and operator event kinds; each place gets one popup per kind.
 */
namespace SolreTec.Common.GameComponents
{
    public enum EGameEventType
    {
        CashIn,
        CashOut,
        Jackpot,
        FinalBonus
    }
}
