/*
 * Resolves which state machine and data model a bound object uses: either the global ones from
 * Settings, or the ones owned by the nearest IBinderScope found by walking up the transform
 * hierarchy. TransformCached must be set before any ScopeModel lookup, because both the search and
 * the error message start from it.
 */
using ZalmeNo.FSM;
using ZalmeNo.Model;
using UnityEngine;

namespace ZalmeNo.Base
{
    public class SelectorScopeModule
    {
        public Transform          TransformCached
        {
            get;
            set;
        }
        /// <summary>
        /// Cached after the first successful search and never cleared, so later reparenting does
        /// not change the scope this module returns.
        /// </summary>
        private IBinderScope _scope;
        private bool         _initialized;
        public FSM.FSM GetFsm(BinderScopeType scopeType)
        {
            switch (scopeType)
            {
                case BinderScopeType.GlobalModel:
                {
                    return Settings.Fsm;
                }
                case BinderScopeType.ScopeModel:
                {
                    if (GetBinderScope())
                    {
                        return _scope.Fsm;
                    }
                    
                    // No scope was found up to the root, so the error is logged and the global FSM
                    // is returned instead of null.
                    Log.Error("ScopeFSM is null in object " + TransformCached.gameObject.name);
                    return Settings.Fsm;
                }
            }

            return Settings.Fsm;
        }

        public DynamicModel GetModel(BinderScopeType scopeType)
        {
            switch (scopeType)
            {
                case BinderScopeType.GlobalModel:
                {
                    return Settings.GlobalModel;
                }
                case BinderScopeType.ScopeModel:
                {
                    if (GetBinderScope())
                    {
                        return _scope.Model;
                    }

                    Log.Error("ScopeModel is null in object " + TransformCached.gameObject.name);
                    // Falls back to Settings.Model, not Settings.GlobalModel; any scope type not
                    // listed in the switch gets the same fallback below.
                    return Settings.Model;
                }
            }

            return Settings.Model;
        }

        private bool GetBinderScope()
        {
            if (_scope != null)
            {
                return true;
            }

            Transform tr = TransformCached;
            // The starting transform is checked before its parents, so a scope on the same object
            // wins over one higher up.
            while (tr != null)
            {
                Log.Debug($"Search {tr.name} ... {tr.GetComponent(typeof(IBinderScope))}");
                if (tr.TryGetComponent<IBinderScope>(out IBinderScope s))
                {
                    _scope = s;
                    return true;
                }

                tr = tr.parent;
            }

            return false;
        }
    }
}
