/*
 * A sequence of timed steps built by chained calls and driven by Update, which reports each step's
 * progress as a fraction from 0 to 1 and drops finished steps.
 */
using System;
using System.Collections.Generic;

namespace ZalmeNo.Path
{
    public delegate void CPathEasingAction(float t);

    // Steps run one after another as Update advances the time; the leftover time of a finished step goes to the next.
    public class CPath
    {
        private class Step
        {
            public float Duration;
            public float Elapsed;
            /// <summary>
            /// Null for Wait steps, which only use up time.
            /// </summary>
            public Action<float> Progress;
        }

        private readonly List<Step> _steps = new List<Step>();

        public static CPath Create()
        {
            return new CPath();
        }

        public bool IsPlaying => _steps.Count > 0;

        public CPath Wait(float seconds)
        {
            return Add(seconds, null);
        }

        public CPath Action(Action action)
        {
            // A zero-duration step runs on the next Update, even Update(0), since Elapsed is never
            // below a Duration of 0.
            return Add(0, f => action());
        }

        public CPath EasingLinear(float time, float from, float to, Action<float> action)
        {
            // At f of 1 or more the exact end value is passed, avoiding rounding; from 0 to 10
            // over 2 s with 0.5 s elapsed gives f 0.25 and 2.5.
            return Add(time, f => action(f >= 1 ? to : from + (to - from) * f));
        }

        public void Update(float dt)
        {
            while (_steps.Count > 0)
            {
                Step step = _steps[0];
                step.Elapsed += dt;
                if (step.Elapsed < step.Duration)
                {
                    step.Progress?.Invoke(step.Elapsed / step.Duration);
                    return;
                }

                // The surplus moves on: a 1 s step at 0.8 s given dt 0.5 reaches 1.3 s, ends, and
                // the next step starts with 0.3 s.
                dt = step.Elapsed - step.Duration;
                // The step is removed before its final callback, so IsPlaying is already false
                // inside the last one and steps added there are queued after the rest.
                _steps.RemoveAt(0);
                step.Progress?.Invoke(1);
            }
        }

        private CPath Add(float duration, Action<float> progress)
        {
            _steps.Add(new Step { Duration = duration, Progress = progress });
            return this;
        }
    }
}
