/*
 * Drives one player. On start it builds the player's FSM, adds it to the shared "playerfsms" list,
 * gives its index to every child that takes one, and subscribes to device input and balance
 * changes. Each frame it advances the FSM by the frame time, and device presses reach the FSM as
 * OnDeviceEvent. On destroy it undoes the subscriptions and removes the FSM from the list.
 */
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Device;
using SolreTec.Common.Tools.Indexing;
using UnityEngine;
using ZalmeNo.Base;
using ZalmeNo.FSM;
using ZalmeNo.Tools;

namespace SolreTec.SingleGameCommon.Players
{
    // A player's place: its FSM (listed in the model's "playerfsms"), its device, and the scope of its children.
    public abstract class PlayerMain : MonoBehaviourExtBind, IBinderScope
    {
        private const string PlayerFsms = "playerfsms";

        [SerializeField]
        private int index;
        [SerializeField]
        private APlayerDevice device;

        public int Index => index;

        public FSM Fsm { get; private set; }

        protected abstract FSM CreatePlayerFsm(int playerIndex);

        [OnStart]
        private void StartPlayer()
        {
            // If the inspector leaves the device empty, the first APlayerDevice on this object or
            // its active children is used; if there is none, no input is wired.
            if (device == null)
                device = GetComponentsInChildren<APlayerDevice>().FirstOrDefault();

            Fsm = CreatePlayerFsm(Index);
            // The first player to start creates the list and every player shares it, which is how
            // AMainState.InvokeAllPlayers reaches each one.
            List<FSM> fsms = Model.Get<List<FSM>>(PlayerFsms);
            if (fsms == null)
            {
                fsms = new List<FSM>();
                Model.Set(PlayerFsms, fsms);
            }

            fsms.Add(Fsm);
            // Includes inactive children; an AIndexedBinder binds as soon as it gets a positive
            // index.
            SetIndexToComponents();
            Bind();
        }

        [OnUpdate]
        private void UpdateFsm()
        {
            Fsm?.Update(Time.deltaTime);
        }

        [OnDestroy]
        private void DestroyPlayer()
        {
            // A player that never started bound nothing, so there is nothing to undo.
            if (Fsm == null)
                return;

            Unbind();
            Model.Get<List<FSM>>(PlayerFsms)?.Remove(Fsm);
        }

        protected virtual void SetIndexToComponents()
        {
            foreach (IIndexed indexed in GetComponentsInChildren<IIndexed>(true))
            {
                indexed.Index = Index;
            }
        }

        protected virtual void Bind()
        {
            if (device != null)
                device.OnInput += OnDeviceEvent;

            Model.EventManager.AddAction(Constants.OnChanged(CommonUtils.Field(Index, "BalanceReal")), UpdateBalance);
            Model.EventManager.AddAction(Constants.OnChanged(CommonUtils.Field(Index, "BalanceOffset")), UpdateBalance);
            // Computed once now, so P{i}Balance is set before either source field changes.
            UpdateBalance();
        }

        protected virtual void Unbind()
        {
            if (device != null)
                device.OnInput -= OnDeviceEvent;

            Model.EventManager.RemoveAction(Constants.OnChanged(CommonUtils.Field(Index, "BalanceReal")), UpdateBalance);
            Model.EventManager.RemoveAction(Constants.OnChanged(CommonUtils.Field(Index, "BalanceOffset")), UpdateBalance);
        }

        private void OnDeviceEvent(ECustomInputCode key, bool pressed)
        {
            // Reaches the current state's methods bound to "OnDeviceEvent", such as
            // AStatePlayerBase.TrackLongPress.
            Fsm.Invoke("OnDeviceEvent", key, pressed);
        }

        // P{i}Balance = what the server holds + what the client shows ahead of it.
        private void UpdateBalance()
        {
            // BalanceReal 1000 and BalanceOffset -200 give a Balance of 800.
            long balance = Model.GetLong(CommonUtils.Field(Index, "BalanceReal")) + Model.GetLong(CommonUtils.Field(Index, "BalanceOffset"));
            Model.Set(CommonUtils.Field(Index, "Balance"), balance);
        }
    }
}
