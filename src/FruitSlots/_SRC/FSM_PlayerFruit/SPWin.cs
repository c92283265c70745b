/*
 * Runs the win presentation: on enter it shows the win message and tooltip and offsets the
 * balance, the One(1.0f) step sets the win amount and highlights the winning sectors, and the
 * One(3.7f) step marks the presentation done. After that, the Loop(0.2f) check moves to ReadyHilo
 * once the game status is Bet.
 */
using System.Linq;
using FruitSlots._SRC.Data;
using ZalmeNo.FSM;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace FruitSlots._SRC.FSM_PlayerFruit {
  [State("WinState")]
  public class SPWin : AStatePlayerBaseFruit {
    #region Vars
    
    private bool _winComplete;
    
    #endregion

    public SPWin(int playerIndex) : base(playerIndex) { }
    
    //=========================================================================

    #region FSM-SyncFunc
    
    [Enter]
    private void PerformEnter() {
      _winComplete = false;
      PlayerStatus = EFruitPlayerStatus.Win;
      var win = (long)MyBet.TotalWin;
      // A big win is more than ten times the total bet: a total bet of 5 and a win of 60 gives 60
      // > 50, so 1.25 is passed instead of 0.9.
      var bigWin = win > (long)(MyBet.TotalBet * 10);
      Model.EventManager.Invoke(Event("ShowWinMessage"), bigWin, bigWin ? 1.25f : 0.9f);
      Model.Set(Field("BalanceOffset"), -win);
      var places = MyBet.Places.Where(x => x.Win != 0).ToArray();
      if (places.Length > 1) {
        Model.EventManager.Invoke(Event("ShowTooltip"), -1, BetCost, 0, win);
      } else { 
        Model.EventManager.Invoke(Event("ShowTooltip"), (int)places[0].BetCount, BetCost, places[0].Multi, win);
      }
    }

    [One(1.0f)]
    private void ShowWin() {
      Win = (long)MyBet.TotalWin;
      var myBet = State.Bets.FirstOrDefault(b => b.PlaceId == PlayerIndex);
      if (myBet != null) {
        ActiveSectors = myBet.Places.Where(bet => bet.Win != 0).Select(bet => bet.Symbol + 1).ToList();
        Model.EventManager.Invoke(Event("OnPlayWinSector"), ActiveSectors);
      }
    }
    
    [One(3.7f)]
    private void Change() {
      _winComplete = true;
    }

    [Loop(0.2f)]
    private void WaitBetState() {
      if (GameStatus == EFruitGameStatus.Bet && _winComplete) {
        Parent.Change("ReadyHilo");
      }
    }
    #endregion
  }
}
