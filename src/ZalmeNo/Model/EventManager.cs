/*
 * Named event registry: handlers taking up to four arguments are stored as delegates under a name,
 * and Invoke calls them in the order they were added through Invoker.Call, which converts each
 * argument to its parameter type and fills missing ones with defaults.
 */
using System;
using System.Collections.Generic;
using ZalmeNo.Tools;

namespace ZalmeNo.Model
{
    public class EventManager
    {
        /// <summary>
        /// One list per name; adding the same delegate twice makes it run twice per Invoke.
        /// </summary>
        private readonly Dictionary<string, List<Delegate>> _actions = new Dictionary<string, List<Delegate>>();

        public void AddAction(string name, Action action) => Add(name, action);

        public void AddAction<T1>(string name, Action<T1> action) => Add(name, action);

        public void AddAction<T1, T2>(string name, Action<T1, T2> action) => Add(name, action);

        public void AddAction<T1, T2, T3>(string name, Action<T1, T2, T3> action) => Add(name, action);

        public void AddAction<T1, T2, T3, T4>(string name, Action<T1, T2, T3, T4> action) => Add(name, action);

        public void RemoveAction(string name, Action action) => Remove(name, action);

        public void RemoveAction<T1>(string name, Action<T1> action) => Remove(name, action);

        public void RemoveAction<T1, T2>(string name, Action<T1, T2> action) => Remove(name, action);

        public void RemoveAction<T1, T2, T3>(string name, Action<T1, T2, T3> action) => Remove(name, action);

        public void RemoveAction<T1, T2, T3, T4>(string name, Action<T1, T2, T3, T4> action) => Remove(name, action);

        public void Invoke(string name, params object[] args)
        {
            if (!_actions.TryGetValue(name, out List<Delegate> actions))
            {
                return;
            }

            // A snapshot is enumerated so handlers may add or remove during the call; such changes
            // take effect on the next Invoke.
            foreach (Delegate action in actions.ToArray())
            {
                // Extra arguments are ignored and missing ones become defaults: Invoke("x", 5) on
                // an Action<long, string> passes 5L and null. An exception from a handler stops
                // the rest.
                Invoker.Call(action.Method, action.Target, args);
            }
        }

        internal void Add(string name, Delegate action)
        {
            if (!_actions.TryGetValue(name, out List<Delegate> actions))
            {
                _actions[name] = actions = new List<Delegate>();
            }

            actions.Add(action);
        }

        internal void Remove(string name, Delegate action)
        {
            if (_actions.TryGetValue(name, out List<Delegate> actions))
            {
                // Only the first equal entry is removed; delegates compare by target and method,
                // so a new delegate for the same method still matches. An unknown name is ignored.
                actions.Remove(action);
            }
        }
    }
}
