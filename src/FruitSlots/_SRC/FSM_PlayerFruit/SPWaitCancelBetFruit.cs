/*
 * Asks the server to cancel the player's bet and picks the next state from the reply. Success
 * returns the player to Ready, and a missing bet skips the request and goes straight to Ready.
 */
using System;
using FruitSlots._SRC.Data;
using ZalmeNo.FSM;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Text;
using UniRx;
using UnityEngine;

namespace FruitSlots._SRC.FSM_PlayerFruit {
  [State("WaitCancelBet")]
  public class SPWaitCancelBetFruit : AStatePlayerBaseFruit {
    public SPWaitCancelBetFruit(int playerIndex) : base(playerIndex) { }

    #region FSM-SyncFunc
    
    [Enter]
    private void PerformEnter() {
        if (MyBet == null) {
            Debug.LogWarning("MyBet == null");
            Parent.Change("Ready");
            return;
        }
        // The cancel names this place, the bet's id and the current state's id.
        GameClient.Instance.Request(new PFruitSlotGameRequest() { CancelBet = new PFruitSlotBet() { PlaceId = (uint)PlayerIndex, Id = MyBet.Id, StateId = CurrentState.Id}, })
            .ObserveOnMainThread()
            .Subscribe(res => {
                Parent.Change("Ready");
            }, (Exception err) => {
                Log.Error(err);
                // Wrong-state, bet-not-found and wrong-bet-state replies go to Play; insufficient
                // balance stores a localised error text and moves to Error; other statuses return
                // to Ready.
                if (err is GameTcpException<PFruitSlotsStatus> fruitSlotsStatusErr) {
                    switch (fruitSlotsStatusErr.Status) {
                        case PFruitSlotsStatus.PFruitSlotStatusWrongState:
                        case PFruitSlotsStatus.PFruitSlotStatusNotFoundBet:
                            Parent.Change("Play");
                            break;
                        case PFruitSlotsStatus.PFruitSlotStatusWrongBetState:
                            Parent.Change("Play");
                            break;
                        case PFruitSlotsStatus.PFruitSlotStatusInsufficientBalance:
                            Model.Set(Field("Error"), Text.Get("app.error.balance"));
                            Parent.Change("Error");
                            break;
                        default:
                            Parent.Change("Ready");
                            break;
                    }
                } else { 
        		    // Any error without a fruit-slot status also returns to Ready.
        		    Parent.Change("Ready");
                }
            });
    }
    #endregion
  }
}
