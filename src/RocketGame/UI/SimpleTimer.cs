/*
 * Each update of the model's NextState resets the end time. Every frame of the Bet phase shows the
 * whole seconds left, and the text is blank otherwise. OnTimerReelsWaitDone fires once per state
 * id, the first time the count reaches zero.
 */
using System;
using FruitSlots._SRC.Data;
using TMPro;
using UnityEngine;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;

namespace RocketGame.UI
{
    // The seconds left to the next spin, while bets are taken; tells the main FSM when they run out.
    public class SimpleTimer : MonoBehaviourExtBind
    {
        [SerializeField]
        private TMP_Text text;

        private float _endTime;
        private ulong _stateId;
        private bool _done;

        [OnStart]
        private void StartTimer()
        {
            // Reads a state already in the model before any change arrives.
            OnNextStateChanged();
        }

        [Bind]
        private void OnNextStateChanged()
        {
            var state = Model.Get<PFruitSlotState>("NextState");
            if (state == null)
                return;

            // Only a new state id rearms the trigger, so a repeated push of the same state won't
            // fire it again.
            if (state.Id != _stateId)
                _done = false;
            _stateId = state.Id;
            // Takes the server's remaining time, NextTime minus CurrentTime in milliseconds, and
            // counts it on the local clock: 4500 ms left puts the end 4.5 s from now.
            _endTime = Time.time + (state.NextTime - state.CurrentTime) / 1000f;
        }

        [OnUpdate]
        private void UpdateTimer()
        {
            if (Model.Get<PFruitSlotState>("NextState") == null || Model.Get("GameStatus", EFruitGameStatus.Unknown) != EFruitGameStatus.Bet)
            {
                text.text = string.Empty;
                return;
            }

            double left = Math.Max(0, _endTime - Time.time);
            text.text = GetFormatNumString(left);
            if (left <= 0 && !_done)
            {
                _done = true;
                Settings.Fsm.Invoke("OnTimerReelsWaitDone");
            }
        }

        protected virtual string GetFormatNumString(double value)
        {
            // Rounds up, so 2.1 s left shows "3" and only zero shows "0".
            return Math.Ceiling(value).ToString("0");
        }
    }
}
