/*
 * Adds model-event binding on top of MonoBehaviourExt. Each method marked with a Bind attribute
 * becomes a delegate, registered with the model's EventManager under the attribute's name or else
 * the method's name. Binding happens on every enable and is undone on disable and destroy, so a
 * disabled object receives no model events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ZalmeNo.Model;
using ZalmeNo.Tools;

namespace ZalmeNo.Base
{
    public class MonoBehaviourExtBind : MonoBehaviourExt
    {
        private readonly List<(string Name, Delegate Action)> _binds = new List<(string Name, Delegate Action)>();
        /// <summary>
        /// Remembers which model the delegates were added to, so UnbindMethods removes them from
        /// that same one.
        /// </summary>
        private DynamicModel _bindModel;

        protected override void OnEnable()
        {
            // Bound before the OnEnable methods run, so those methods can already receive events.
            BindMethods();
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            UnbindMethods();
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            // On an active object OnDisable has usually cleared the list already, and then this
            // finds nothing to remove.
            UnbindMethods();
            base.OnDestroy();
        }

        private void BindMethods()
        {
            _bindModel = Model;
            foreach (var (method, attributes) in Methods)
            {
                foreach (BindAttribute bind in attributes.OfType<BindAttribute>())
                {
                    // Builds the delegate type from the parameter and return types:
                    // (ECustomInputCode, bool) returning void becomes Action<ECustomInputCode,
                    // bool>. The handler thus keeps its exact signature.
                    Type type = Expression.GetDelegateType(method.GetParameters().Select(p => p.ParameterType).Append(method.ReturnType).ToArray());
                    Delegate action = method.CreateDelegate(type, this);
                    _binds.Add((bind.Name ?? method.Name, action));
                    _bindModel.EventManager.Add(bind.Name ?? method.Name, action);
                    if (bind.Refresh)
                    {
                        // With Refresh set, the method also runs once right away, with no
                        // arguments.
                        Invoker.Call(method, this, null);
                    }
                }
            }
        }

        private void UnbindMethods()
        {
            foreach (var (name, action) in _binds)
            {
                _bindModel.EventManager.Remove(name, action);
            }

            _binds.Clear();
        }
    }
}
