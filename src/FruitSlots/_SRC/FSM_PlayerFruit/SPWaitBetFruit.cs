/*
 * Sends the player's bets to the server and waits for the reply. On enter it drops zero bets and
 * limits the selectable sectors to the bet sectors plus cancel. When connected, it places the bet
 * under a fresh transaction id; when offline, the One(0.1f) check sends the player back to Ready.
 * The reply picks the next state by whether the bet shows up in the current or the next game
 * state.
 */
using System;
using System.Linq;
using FruitSlots._SRC.Data;
using log4net;
using ZalmeNo.FSM;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using ZalmeNo.Text;
using UniRx;
using UnityEngine;
using Google.Protobuf;

namespace FruitSlots._SRC.FSM_PlayerFruit {
  [State("WaitBet")]
  public class SPWaitBetFruit : AStatePlayerBaseFruit {
    #region Vars
      
    /// <summary>
    /// Transaction id created once per entry and reused by every retry of the same request.
    /// </summary>
    private ByteString _trx;
    private IDisposable _request;
    private bool _isNotConnected;
    #endregion

    public SPWaitBetFruit(int playerIndex) : base(playerIndex) { }

    //=========================================================================

    #region FSM-SyncFunc

    [Enter]
    void PerformEnter()
    {
      PlayerStatus = EFruitPlayerStatus.Wait;
      SelectSector = CancelSector;
      // Keeps only positive bet counts, so no zero-count place reaches the request.
      PlayerBets = PlayerBets.Where(bet => bet.Value > 0).ToDictionary(bet => bet.Key, bet => bet.Value);
      ActiveSectors = PlayerBets.Select(p => GetSectorFromFruitType(p.Key)).Union(new[]{ CancelSector }).ToList();
      _isNotConnected = !GameClient.Instance.Connected;
      if (_isNotConnected)
        return;
      _trx = ByteString.CopyFrom(Guid.NewGuid().ToByteArray());
      PlaceBet();
    }

    [One(0.1f)]
    private void CheckNotConnected() {
      if (_isNotConnected) {
        Parent.Change("Ready");
      }
    }

    [Bind]
    public void OnDisconnect() {
      _request?.Dispose();
    }

    #endregion
    
    #region Other
    
    public void PlaceBet() {
      var request = new PFruitSlotGameRequest() {
        Trx = _trx,
        PlaceBet = new PFruitSlotBet() { 
             PlaceId= (uint)PlayerIndex, 
             StateId = CurrentState.Id,
        },
      };
      var places = PlayerBets.Select(kv => new PFruitSlotBetPlace() {
        BetCount = (uint)kv.Value,
        Symbol = GetSectorFromFruitType(kv.Key) - 1,
      }).ToArray();
      request.PlaceBet.Places.AddRange(places);
      _request = GameClient.Instance.Request(request)
        .OnErrorRetry((Exception error) => {
            // Server status errors and disconnects are rethrown so they skip retrying and reach
            // the error handler; any other error is retried up to 8 times, 500 ms apart.
            if (error is GameTcpException<PFruitSlotsStatus> || error is GameTcpException<PDoubleGameStatus> || error is DisconnectException) {
              throw error;
            }
          }, retryCount: 8, delay: TimeSpan.FromMilliseconds(500))
        .ObserveOnMainThread()
        .Subscribe(res => {
            Model.Set(Field("ShowWaitPlate"), true);
            Model.Set(Field("PlayerIsReady"), State.Id == CurrentState.Id);

            Log.Info($"<color=green>Place bet</color> [{PlayerIndex}]] BetRequestStateId={request.PlaceBet.StateId}, StateId={State.Id}, NextStateId={NextState.Id}, Total={places.Sum(p => p.BetCount)}");

            // A bet found in the current state leads to Play, a bet found only in the next state
            // leads to WaitNextRound, and while the status is Bet either case goes to
            // WaitGameOrCancel instead.
            if (State.Bets.Any(b => b.PlaceId == PlayerIndex)) {
              Model.EventManager.Invoke("OnStateActivated", State.Id);
              Parent.Change(GameStatus == EFruitGameStatus.Bet ? "WaitGameOrCancel" : "Play");
            } else if (NextState.Bets.Any(b => b.PlaceId == PlayerIndex)) {
              Model.EventManager.Invoke("OnStateActivated", NextState.Id);
              Parent.Change(GameStatus == EFruitGameStatus.Bet ? "WaitGameOrCancel" : "WaitNextRound");
            } else {
              Log.Error($"Bet in states not found. BetRequestStateId={request.PlaceBet.StateId}, StateId={State.Id}, NextStateId={NextState.Id}, IsPlayInCurrentState={IsPlayInCurrentState} GameStatusLocal={GameStatus}");
              Parent.Change("Ready");
            }
        }, err => {
            Log.Error($"Place Bet Error {err}");
            Parent.Change("Ready");
        });
    }
    
    #endregion
  }
}
