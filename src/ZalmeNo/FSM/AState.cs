/*
 * Base for FSM states: links a state to its owning FSM, names it, and caches its marked methods
 * for the FSM to run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using ZalmeNo.Tools;

namespace ZalmeNo.FSM
{
    public abstract class AState
    {
        private List<(MethodInfo Method, Attribute[] Attributes)> _methods;

        // States log through this (some state files do not import ZalmeNo's Log).
        protected static ILog Log { get; } = LogManager.GetLogger("Game");

        public FSM Parent { get; internal set; }

        /// <summary>
        /// [State("Reload")] gives "Reload"; a class without the attribute uses its class name.
        /// </summary>
        public string Name => GetType().GetCustomAttribute<StateAttribute>()?.Name ?? GetType().Name;

        internal List<(MethodInfo Method, Attribute[] Attributes)> Methods => _methods ??= Invoker.Scan(GetType(), typeof(AState));
    }
}
