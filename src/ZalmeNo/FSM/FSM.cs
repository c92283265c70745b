/*
 * Runs a set of named states, one current at a time, driven by Update calls. Change runs the old
 * state's Exit methods, switches state, rebuilds the timers from the new state's Loop and One
 * methods, and runs its Enter methods. Invoke runs the current state's methods bound to an event
 * name. A version counter goes up on every change, so a loop stops as soon as a called method
 * changes state, and the left state runs no more of its methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZalmeNo.Model;
using ZalmeNo.Tools;

namespace ZalmeNo.FSM
{
    public class FSM
    {
        private class Timer
        {
            public MethodInfo Method;
            public float Next;
            public float Interval;
        }

        /// <summary>
        /// Keyed by state name; adding a second state with the same name replaces the first.
        /// </summary>
        private readonly Dictionary<string, AState> _states = new Dictionary<string, AState>();
        private List<Timer> _timers = new List<Timer>();
        private float _time;
        /// <summary>
        /// Incremented on each Change; loops compare it with the value they started with.
        /// </summary>
        private int _version;

        public AState CurrentState { get; private set; }

        public string CurrentStateName => CurrentState?.Name;

        public void Add(AState state)
        {
            state.Parent = this;
            _states[state.Name] = state;
        }

        public void Start(string name)
        {
            Change(name);
        }

        public void Change(string name)
        {
            // An unknown name throws KeyNotFoundException before anything is exited.
            AState next = _states[name];
            // Exit methods run while CurrentState is still the old state.
            Run((method, attribute) => attribute is ExitAttribute, null);
            _version++;
            CurrentState = next;
            // State time and timers restart at zero on each entry, so Loop and One delays count
            // from the change.
            _time = 0;
            // A fresh list leaves untouched the one Update may be enumerating; Update then stops
            // on the version check.
            _timers = new List<Timer>();
            foreach (var (method, attributes) in next.Methods)
            {
                foreach (Attribute attribute in attributes)
                {
                    if (attribute is LoopAttribute loop)
                    {
                        _timers.Add(new Timer { Method = method, Next = loop.Delay, Interval = loop.Interval });
                    }
                    else if (attribute is OneAttribute one)
                    {
                        _timers.Add(new Timer { Method = method, Next = one.Delay, Interval = float.PositiveInfinity });
                    }
                }
            }

            // If an Enter method changes state again, the rest of this state's Enter methods are
            // skipped.
            Run((method, attribute) => attribute is EnterAttribute, null);
        }

        public void Invoke(string name, params object[] args)
        {
            // Every matching method gets the same args: Invoke("OnDeviceEvent", key, pressed)
            // reaches each method whose Bind name, or method name when the attribute has none, is
            // OnDeviceEvent.
            Run((method, attribute) => attribute is BindAttribute bind && (bind.Name ?? method.Name) == name, args);
        }

        public void Update(float dt)
        {
            _time += dt;
            int version = _version;
            foreach (Timer timer in _timers)
            {
                if (_version != version)
                {
                    return;
                }

                if (_time >= timer.Next)
                {
                    // Next moves by one interval, so a timer that fell behind fires once per
                    // Update; a One timer moves to infinity and stays in the list without firing
                    // again.
                    timer.Next += timer.Interval;
                    Invoker.Call(timer.Method, CurrentState, null);
                }
            }
        }

        // Runs the current state's matching methods until one of them changes the state.
        private void Run(Func<MethodInfo, Attribute, bool> match, object[] args)
        {
            AState state = CurrentState;
            int version = _version;
            // Before the first Start there is no current state, so the first Change runs no Exit
            // methods.
            if (state == null)
            {
                return;
            }

            foreach (var (method, attributes) in state.Methods)
            {
                if (_version != version)
                {
                    return;
                }

                if (attributes.Any(attribute => match(method, attribute)))
                {
                    Invoker.Call(method, state, args);
                }
            }
        }
    }
}
