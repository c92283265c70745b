/*
 * Marker attributes that MonoBehaviourExt looks for to run a method at the matching Unity
 * callback. OnRefresh instead makes Awake register the method as a timer that repeats every
 * Interval seconds.
 */
using System;

namespace ZalmeNo.Base
{
    [AttributeUsage(AttributeTargets.Method)]
    public class OnAwakeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OnStartAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OnUpdateAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OnEnableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OnDisableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OnDestroyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OnRefreshAttribute : Attribute
    {
        /// <summary>
        /// Interval is in seconds of frame time. With zero delay, the first call comes on the first
        /// Update after Awake.
        /// </summary>
        public OnRefreshAttribute(float interval)
        {
            Interval = interval;
        }

        public float Interval { get; }
    }
}
