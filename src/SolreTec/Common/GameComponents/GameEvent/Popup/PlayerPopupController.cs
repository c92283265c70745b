/*
 * Queues popup messages for one player and shows them one at a time through the child popup whose
 * PopupType matches. Messages arrive through Show, either from callers or, when _bindOnGameEvent
 * is set, from game events whose place equals Index. Jackpots jump to the front of the queue and
 * cash events are merged into a single net amount. Show starts the next popup if the path is idle.
 * Each popup that is shown also raises a log event with its bet status and the current StateId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents.Stats;
using SolreTec.Common.Tools.Indexing;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Text;
using TMPro;
using UnityEngine;

namespace SolreTec.Common.GameComponents.GameEvent.Popup
{
    public class PlayerPopupController : MonoBehaviourLight, IIndexed
    {
        [SerializeField]
        private List<APlayerPopup> popups;
        
        [SerializeField]
        private bool _bindOnGameEvent = false;
        
        [SerializeField]
        private float _scaleMinimum = 0.85f;

        public int Index { get; set; }

        private void Awake()
        {
            Path = CPath.Create();
            // StartPopup is registered with OnRefresh here. Because it returns early while any
            // popup is still active, calling it again only moves the queue on once the previous
            // popup has hidden itself.
            OnRefresh(StartPopup, 0.1f, 0.1f);
        }

        private void Start()
        {
            // Every popup starts hidden, since StartPopup will not dequeue while any of them is
            // active.
            popups.ForEach(p => p.gameObject.SetActive(false));

            if (_bindOnGameEvent)
              Model.EventManager.AddAction<PGameEvent>(nameof(OnGameEvent), OnGameEvent);
        }

        private void OnDestroy()
        {
            if (_bindOnGameEvent)
              Model.EventManager.RemoveAction<PGameEvent>(nameof(OnGameEvent), OnGameEvent);
        }

        /// <summary>
        /// Pending messages. The jackpot path and the cash merge replace this queue with a new one,
        /// so a reference to the old queue goes stale.
        /// </summary>
        private Queue<PopupMessage> _popups = new Queue<PopupMessage>();

        public void Show(EGameEventType type, string title, long value, string sound = null)
        {
            switch (type)
            {
                case EGameEventType.Jackpot:
                    // Rebuilds the queue with the jackpot first, followed by the earlier messages
                    // in their original order.
                    var queue = _popups.ToList();
                    _popups = new Queue<PopupMessage>();
                    _popups.Enqueue(new PopupMessage(type, title, value, sound));
                    foreach (var popupMessage in queue) _popups.Enqueue(popupMessage);
                    break;
                case EGameEventType.CashIn:
                case EGameEventType.CashOut:
                    _popups.Enqueue(new PopupMessage(type, title, value, sound));
                    // The merge runs after enqueueing, so the new cash event is part of the net
                    // sum.
                    RefreshSameCashEvents();
                    break;
                case EGameEventType.FinalBonus:
                    _popups.Enqueue(new PopupMessage(type, title, value, sound));
                    break;
            }

            // Types other than the four listed are not enqueued, but this start check still runs.
            if (!Path.IsPlaying)
                StartPopup();
        }

        public void StartPopup()
        {
            // There are three guards: nothing queued, the controller's path still playing, or any
            // popup still visible. The next message is taken only when none of them applies.
            if (_popups.Count == 0)
                return;
            
            if (Path.IsPlaying)
                return;

            if (popups.Any(p => p.gameObject.activeSelf)) 
                return;
            
            PopupMessage data = _popups.Dequeue();

            // Showing and logging run inside a path action, so the message is already dequeued by
            // the time they run.
            Path.Action(() =>
            {
                transform.localScale = GetScaleFactor();
                
                // find popup of that type
                popups
                    .FirstOrDefault(p => p.PopupType == data.TypePopup)?
                    .Show(data.Title, GameUtils.GetFormattedValueString(data.Value), Index);

                long stateId = Model.GetLong("StateId", 0L);
                
                switch (data.TypePopup)
                {
                    case EGameEventType.CashIn:
                        Model.EventManager.Invoke(nameof(Model.OnLogEvent), Index, BetStatus.CashIn, stateId, data.Value);
                        break;
                    case EGameEventType.Jackpot:
                        Model.EventManager.Invoke(nameof(Model.OnLogEvent), Index, BetStatus.Jackpot, stateId, data.Value);
                        break;
                    case EGameEventType.FinalBonus:
                        Model.EventManager.Invoke(nameof(Model.OnLogEvent), Index, BetStatus.FinalBonus, stateId, data.Value);
                        break;
                    case EGameEventType.CashOut:
                        // Cash-out messages carry the absolute amount, so it is negated here; for
                        // example, a balance of -300 is queued as 300 and logged as -300.
                        Model.EventManager.Invoke(nameof(Model.OnLogEvent), Index, BetStatus.CashOut, stateId, -data.Value);
                        break;
                }

                if (!string.IsNullOrEmpty(data.Sound))
                {
                    Settings.Invoke("OnSoundManagerPlay", data.Sound);
                }
            });
        }

        private void OnGameEvent(PGameEvent ev)
        {
            // Only events addressed to this controller's Index are handled, and a balance of
            // exactly zero shows nothing.
            if (ev.Balance != null && ev.Balance.Place == Index)
            {
                if (ev.Balance.Amount > 0)
                    Show(EGameEventType.CashIn, Text.Get("app.game.cash_in"), ev.Balance.Amount, "cash_in");
                else if (ev.Balance.Amount < 0)
                    Show(EGameEventType.CashOut, Text.Get("app.game.cash_out"), Math.Abs(ev.Balance.Amount), "cash_out");
            }

            if (ev.Jackpot != null && ev.Jackpot.Place == Index)
            {
                var jackpotEvent = ev.Jackpot;
                Show(EGameEventType.Jackpot, jackpotEvent.Jackpot.JackpotName, jackpotEvent.Amount, "jackpot");
            }

            if (ev.FinalBonus != null && ev.FinalBonus.Place == Index)
            {
                var final = ev.FinalBonus;
                Show(EGameEventType.FinalBonus, Text.Get("app.game.final_bonus"), final.Amount, "final_bonus");
            }
        }

        /// <summary>
        /// Изменяет всплывающие сообщения, чтобы в них указывалась единая сумма.
        /// </summary>
        private void RefreshSameCashEvents()
        {
            var popupsList = _popups.ToList();

            // Merging happens only when two or more cash messages are queued. For example, the
            // queue [CashIn 500, Jackpot, CashOut 200] gives a balance of 300: the first CashIn
            // becomes 300, all cash messages are removed, and that one is re-enqueued after the
            // jackpot.
            if (popupsList.Where(p => p.TypePopup == EGameEventType.CashIn 
                                      || p.TypePopup == EGameEventType.CashOut).Count() > 1)
            {
                long balance = 0;
                popupsList.ForEach(p =>
                {
                    if (p.TypePopup == EGameEventType.CashIn)
                        balance += p.Value;
                    else if (p.TypePopup == EGameEventType.CashOut)
                        balance -= p.Value;
                });
                // A balance of 0 selects a CashIn message, which the zero check below then leaves
                // out.
                var balancePopup = popupsList.First(p => p.TypePopup == (balance >= 0 ? EGameEventType.CashIn : EGameEventType.CashOut));
                balancePopup.Value = Math.Abs(balance);
                _popups = new Queue<PopupMessage>(popupsList.Where(p => p.TypePopup != EGameEventType.CashIn
                                                                        && p.TypePopup != EGameEventType.CashOut));
                // A zero net, such as CashIn 200 with CashOut 200, leaves no cash popup at all.
                if (balancePopup.Value != 0)
                    _popups.Enqueue(balancePopup);
            }
        }

        private Vector3 GetScaleFactor()
        {
            // The player count is capped by MaxPlayerCount; 5 and 8 are used when the model has no
            // value.
            var playerCount = Mathf.Min(Model.GetInt("PlayersCount", 5), Model.GetInt("MaxPlayerCount", 8));
            // InverseLerp(8, 5, n) maps 5 or fewer players to 1 and 8 or more to 0, so the scale
            // runs from full size down to _scaleMinimum. For example, 6 players gives about 0.667,
            // and the scale is 0.85 + 0.15 × 0.667 = 0.95.
            return Vector3.one * Mathf.Lerp(_scaleMinimum, 1, Mathf.InverseLerp(8, 5, playerCount));
        }

        private class PopupMessage
        {
            public EGameEventType TypePopup { get; }
            public string Title { get; }
            /// <summary>
            /// Value has a setter so the cash merge can overwrite the amount of the message it
            /// keeps.
            /// </summary>
            public long Value { get; set; }
            public string Sound { get; }

            public PopupMessage(EGameEventType typePopup, string title, long value, string sound)
            {
                Title = title;
                Value = value;
                Sound = sound;
                TypePopup = typePopup;
            }
        }
    }
}
