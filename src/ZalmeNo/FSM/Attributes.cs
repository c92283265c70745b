/*
 * Attributes the FSM reads from state classes. State names a state, and Enter and Exit run on
 * changes. Loop repeats and One runs once, both timed from the moment the state is entered.
 */
using System;

namespace ZalmeNo.FSM
{
    [AttributeUsage(AttributeTargets.Class)]
    public class StateAttribute : Attribute
    {
        public StateAttribute(string name, bool flag = false)
        {
            Name = name;
            Flag = flag;
        }

        public string Name { get; }

        public bool Flag { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class EnterAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExitAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class LoopAttribute : Attribute
    {
        /// <summary>
        /// Loop(0.1f) first runs on the first FSM update after entry, then every 0.1 s of FSM time;
        /// Loop(1, 2) first runs at 2 s.
        /// </summary>
        public LoopAttribute(float interval, float delay = 0)
        {
            Interval = interval;
            Delay = delay;
        }

        public float Interval { get; }

        public float Delay { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OneAttribute : Attribute
    {
        /// <summary>
        /// Seconds of FSM time after the state is entered.
        /// </summary>
        public OneAttribute(float delay)
        {
            Delay = delay;
        }

        public float Delay { get; }
    }
}
