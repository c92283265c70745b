/*
 * Base for Unity components that need the shared model and simple timers driven by their own frame
 * updates. OnDelay and OnRefresh add entries to a timer list. Update checks that list against a
 * clock summed from Time.deltaTime and advances the optional CPath by the same delta.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalmeNo.Model;
using ZalmeNo.Path;

namespace ZalmeNo.Base
{
    public class MonoBehaviourLight : MonoBehaviour
    {
        private class Timer
        {
            public Action Action;
            public float Next;
            public float Interval;
        }

        private readonly List<Timer> _timers = new List<Timer>();
        /// <summary>
        /// Seconds of Update time; it stops while the component is disabled, because Unity skips
        /// Update then.
        /// </summary>
        private float _time;

        public DynamicModel Model => Settings.Model;

        public CPath Path { get; set; }

        protected virtual void Update()
        {
            float dt = Time.deltaTime;
            Path?.Update(dt);
            _time += dt;
            // Iterates over a copy, so actions can add timers; new ones wait for the next frame.
            foreach (Timer timer in _timers.ToArray())
            {
                if (_time < timer.Next)
                {
                    continue;
                }

                // Moves by one interval, not to now. A 0.1 s timer due at 1.0, reached at time
                // 1.35, fires once and becomes due at 1.1, so it fires once per frame until it
                // catches up.
                timer.Next += timer.Interval;
                // A one-shot's interval is infinity, so it is removed before its single run.
                if (float.IsPositiveInfinity(timer.Next))
                {
                    _timers.Remove(timer);
                }

                timer.Action();
            }
        }

        public void OnDelay(Action action, float seconds)
        {
            _timers.Add(new Timer { Action = action, Next = _time + seconds, Interval = float.PositiveInfinity });
        }

        public void OnRefresh(Action action, float interval, float delay)
        {
            _timers.Add(new Timer { Action = action, Next = _time + delay, Interval = interval });
        }
    }
}
