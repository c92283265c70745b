/*
 * Sends the player's risk bet to the server and waits. On entry it blocks win offsets and balance
 * updates. On a reply it stores the won amount as DoubleWin and moves to RiskResultHilo; on
 * failure it returns to Ready or ReadyHilo. The balance lock is released on exit, and ReadyHilo
 * clears the win-offset block on its own entry.
 */
namespace FruitSlots._SRC.FSM_PlayerFruit.MiniGame
{
    using System;
    using SolreTec.Common.Internal.Client;
    using ZalmeNo.FSM;
    using ZalmeNo.Internal;
    using ZalmeNo.Internal.Proto.QuadaNia;
    using ZalmeNo.Model;
    using UniRx;

    [State("WaitRiskHilo")]
    public class SPRiskWait : AStatePlayerBaseFruit
    {
        bool _isSmall;
        [Enter]
        private void PerformEnter()
        {
            
            Model.Set(this.Field("WinOffsetBlock"), true);
            Model.Set(this.Field("UpdateBalanceLock"), true);
            
            // The bet is Win clamped between 0 and the real balance, e.g. Win 80 with a balance of
            // 50 sends 50.
            GameClient.Instance.Request(new PDoubleGameRequest()
            {
                Bet = new PDoubleGameBet()
                {
                    Bet = (ulong) Math.Clamp(this.Win, 0, this.BalanceReal),
                    PlaceId = (uint) this.PlayerIndex
                }
            },  place: PlayerIndex)
                .ObserveOnMainThread()
                .Subscribe(res =>
                {
                    var win = (long)(res.Double.Bet?.Win ?? 0);
                    Model.Set(this.Field(nameof(BalanceOffset)), -win);
                    Model.Set("DoubleWin", win);
                    this.Parent.Change("RiskResultHilo");
        
                }, err =>
                {
                    // These three statuses leave the risk game; any other error returns to the
                    // choice screen.
                    if(err is GameTcpException<PDoubleGameStatus> statusError)
                    {
                        switch (statusError.Status)
                        {
                            case PDoubleGameStatus.NotEnoughMoney:
                            case PDoubleGameStatus.ClientNotFound:
                            case PDoubleGameStatus.NotEnded:
                                this.Parent.Change("Ready");
                                return;
                        }
                    }
                    this.Parent.Change("ReadyHilo");
                });
        }

        [Exit]
        private void ExitThis()
        {
            Model.Set(this.Field("UpdateBalanceLock"), false);
        }

        public SPRiskWait(int playerIndex) : base(playerIndex)
        {
        }

    }
}
