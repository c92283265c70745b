/*
 * Holds a player whose bet is queued for the next round: the player is not marked ready and
 * IsPlayInCurrentState is cleared until the game status returns to Bet, which moves to
 * WaitGameOrCancel. Releasing the button meanwhile goes to WaitCancelBet, and the cancel sector is
 * lit only while in this state.
 */
using FruitSlots._SRC.Data;
using ZalmeNo.FSM;
using SolreTec.Common.Device;
using ZalmeNo.Model;

namespace FruitSlots._SRC.FSM_PlayerFruit {
  [State("WaitNextRound")]
  public class SPWaitNextRound : AStatePlayerBaseFruit {
    public SPWaitNextRound(int playerIndex) : base(playerIndex) { }
    #region FSM-SyncFunc
    
    [Enter]
    private void EnterThis() {
      ChangeSectorActive(CancelSector, true);
      Model.Set(Field("ShowWaitPlate"), true);
      Model.Set(Field("PlayerIsReady"), false);
      IsPlayInCurrentState = false;
    }
    
    [Exit]
    private void ExitThis() {
      ChangeSectorActive(CancelSector, false);
    }
    
    #endregion
    
    #region Bind
    
    [Bind]
    public void OnGameStatusChanged(EFruitGameStatus state) {
      if (state == EFruitGameStatus.Bet) {
        Parent.Change("WaitGameOrCancel");
      }
    }
    [Bind]
    public void OnDeviceEvent(ECustomInputCode key, bool value) {
      if (value == false && key == ECustomInputCode.Button) {
        Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
        Parent.Change("WaitCancelBet");
      }
    }
    #endregion
  }
}
