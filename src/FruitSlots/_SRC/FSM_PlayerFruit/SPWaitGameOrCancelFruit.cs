/*
 * Holds a player whose bet counts for the current round until play starts, with the cancel sector
 * lit and selected. A game status of PlayStart or PlayStop moves to Play, and releasing the button
 * moves to WaitCancelBet.
 */
using System.Linq;
using FruitSlots._SRC.Data;
using ZalmeNo.FSM;
using SolreTec.Common.Device;
using ZalmeNo.Model;

namespace FruitSlots._SRC.FSM_PlayerFruit {
  [State("WaitGameOrCancel")]
  public class SPWaitGameOrCancelFruit : AStatePlayerBaseFruit {
    public SPWaitGameOrCancelFruit(int playerIndex) : base(playerIndex) { }
  
    #region FSM-SyncFunc

    [Enter]
    private void PerformEnter() {
      IsPlayInCurrentState = true;
      PlayerStatus = EFruitPlayerStatus.Wait;
      SelectSector = CancelSector;
      ActiveSectors = PlayerBets.Select(p => GetSectorFromFruitType(p.Key)).Union(new[] { CancelSector }).ToList();
      // The cancel sector is active only while in this state; the exit handler turns it off again.
      ChangeSectorActive(CancelSector, true);
      Model.Set(Field("ShowWaitPlate"), true);
      Model.Set(Field("PlayerIsReady"), true);
    }
    
    [Exit]
    private void ExitThis() {
      ChangeSectorActive(CancelSector, false);
    }

    #endregion
    
    #region Bind

    [Bind]
    public void OnGameStatusChanged(EFruitGameStatus state) {
      if (state == EFruitGameStatus.PlayStart || state == EFruitGameStatus.PlayStop) {
        Parent.Change("Play");
      }
    }
    
    [Bind]
    public void OnDeviceEvent(ECustomInputCode key, bool value) {
      // Acts on release (value false), not on press.
      if (value == false && key == ECustomInputCode.Button) {
        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
        Parent.Change("WaitCancelBet");
      }
    }

    #endregion
   }
}
