/*
 * Sets up one player's seat by building the per-player state machine, forwarding game-status and
 * win-offset events into it, and pushing player-status changes to every status subscriber found on
 * the object. Bind and Unbind add and remove the same two model listeners, both keyed by the
 * player index, so the two must stay paired. The tooltip for this index is set up when indices are
 * assigned and on enable, and disabled on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FruitSlots._SRC.Data;
using FruitSlots._SRC.FSM_PlayerFruit.MiniGame;
using ZalmeNo.Base;
using ZalmeNo.FSM;
using ZalmeNo.Tools;
using SolreTec;
using SolreTec.Common.Device;
using SolreTec.SingleGameCommon.Players;
using ZalmeNo.Model;
using UnityEngine;

namespace FruitSlots._SRC.FSM_PlayerFruit {
  public class FruitsPlayerMain : PlayerMain
  {
    [SerializeField] private RectTransform winTarget;
    [SerializeField] private TooltipsList _tooltipsList;
    
    private List<IFruitPlayerStatusSubscriber> _statusSubscribers;
    
    [OnAwake]
    protected void GetStateSubscribes()
    {
      // Includes inactive children, so subscribers on hidden objects still get status updates.
      _statusSubscribers = GetComponentsInChildren<IFruitPlayerStatusSubscriber>(true).ToList();
      _statusSubscribers.AddRange(GetComponents<IFruitPlayerStatusSubscriber>());
      DisconnectMessage.SetDisconnect(false);
    }

    /// <summary>
    /// Every state the player can reach has to be added here before Start, and the machine begins
    /// in the state registered as "Init".
    /// </summary>
    protected override FSM CreatePlayerFsm(int playerIndex)
    {
      var result = new FSM();
      result.Add(new SPInitFruit(playerIndex));
      result.Add(new SPReadyFruit(playerIndex));
      result.Add(new SPErrorFruit(playerIndex));
      result.Add(new SPLoseFruit(playerIndex));
      result.Add(new SPPlayFruit(playerIndex));
      result.Add(new SPWaitBetFruit(playerIndex));
      result.Add(new SPWaitCancelBetFruit(playerIndex));
      result.Add(new SPWaitGameOrCancelFruit(playerIndex));
      result.Add(new SPWaitNextRound(playerIndex));
      result.Add(new SPWin(playerIndex));
      result.Add(new SPRiskReady(playerIndex));
      result.Add(new SPRiskWait(playerIndex));
      result.Add(new SPRiskResult(playerIndex));
      result.Add(new SPRiskLose(playerIndex));
      result.Add(new SPRiskWin(playerIndex));
      result.Start("Init");
      return result;
    }

    protected override void SetIndexToComponents() {
      base.SetIndexToComponents();
      ActivateTooltip();
    }
    
    protected override void Bind() {
      base.Bind();
      // The handler takes no argument and rereads the status from the model each time it fires.
      Model.EventManager.AddAction(Constants.OnChanged(CommonUtils.Field(Index, "PlayerStatus")), OnPlayerStatusChanged);
      Model.EventManager.AddAction<long>(CommonUtils.Event(Index, "WinOffset"), WinOffset);
    }
    
    protected override void Unbind() {
      base.Unbind();
      Model.EventManager.RemoveAction(Constants.OnChanged(CommonUtils.Field(Index, "PlayerStatus")), OnPlayerStatusChanged);
      Model.EventManager.RemoveAction<long>(CommonUtils.Event(Index, "WinOffset"), WinOffset);
    }
    
    [Bind]
    private void OnGameStatusChanged(EFruitGameStatus fruitGameStatus) {
      Fsm.Invoke("OnGameStatusChanged", fruitGameStatus);
    }

    private void WinOffset(long offset) {
      Fsm.Invoke("OnWinOffset", offset);
    }
    
    private void OnPlayerStatusChanged() {
      // Falls back to Unknown when the field has no value yet.
      var status = Model.Get(CommonUtils.Field(Index, "PlayerStatus"), EFruitPlayerStatus.Unknown);
      _statusSubscribers.ForEach(s => s.SetPlayerStatus(status));
    }

    [OnEnable]
    private void ActivateTooltip() {
      // Indices of zero or below get no tooltip, and this check runs both from
      // SetIndexToComponents and on enable.
      if(Index <= 0)
        return;
      _tooltipsList.GetTooltip(Index).Initialize(Index, winTarget);
      _tooltipsList.RefreshList();
    }

    [OnDisable]
    private void DisableThis() {
      _tooltipsList.GetTooltip(Index).Disable();
      _tooltipsList.RefreshList();
    }
  }
}
