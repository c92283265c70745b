/*
 * The same four kinds as EGameEventType, in the same order.
 */
namespace SolreTec.Common.GameComponents.Stats
{
    public enum BetStatus
    {
        CashIn,
        CashOut,
        Jackpot,
        FinalBonus
    }
}
