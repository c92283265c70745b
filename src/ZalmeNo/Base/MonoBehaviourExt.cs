/*
 * Lets subclasses mark methods with lifecycle attributes instead of overriding Unity callbacks.
 * The marked methods are scanned once per instance and cached. Each Unity callback then calls
 * every method that carries the matching attribute, and Awake also sets up OnRefresh methods as
 * repeating timers on MonoBehaviourLight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZalmeNo.Tools;

namespace ZalmeNo.Base
{
    public class MonoBehaviourExt : MonoBehaviourLight
    {
        private List<(MethodInfo Method, Attribute[] Attributes)> _methods;

        /// <summary>
        /// Built on first access and reused for the instance's lifetime.
        /// </summary>
        internal List<(MethodInfo Method, Attribute[] Attributes)> Methods => _methods ??= Invoker.Scan(GetType(), typeof(MonoBehaviourExt));

        protected virtual void Awake()
        {
            foreach (var (method, attributes) in Methods)
            {
                foreach (OnRefreshAttribute refresh in attributes.OfType<OnRefreshAttribute>())
                {
                    // Each foreach pass gets a fresh method variable, so each timer calls its own
                    // method.
                    OnRefresh(() => Invoker.Call(method, this, null), refresh.Interval, 0);
                }
            }

            Run<OnAwakeAttribute>();
        }

        protected virtual void Start()
        {
            Run<OnStartAttribute>();
        }

        protected override void Update()
        {
            // base.Update runs first, so timers and the path advance before OnUpdate methods run.
            base.Update();
            Run<OnUpdateAttribute>();
        }

        protected virtual void OnEnable()
        {
            Run<OnEnableAttribute>();
        }

        protected virtual void OnDisable()
        {
            Run<OnDisableAttribute>();
        }

        protected virtual void OnDestroy()
        {
            Run<OnDestroyAttribute>();
        }

        private void Run<T>() where T : Attribute
        {
            foreach (var (method, attributes) in Methods)
            {
                if (attributes.OfType<T>().Any())
                {
                    // Methods run in scan order, and a method with several matching attributes
                    // still runs only once here.
                    Invoker.Call(method, this, null);
                }
            }
        }
    }
}
