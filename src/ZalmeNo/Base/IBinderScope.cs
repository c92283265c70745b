/*
 * The model and FSM that binding components resolve against, plus the two kinds of model scope.
 */
using ZalmeNo.Model;

namespace ZalmeNo.Base
{
    public interface IBinderScope
    {
        DynamicModel Model { get; }

        FSM.FSM Fsm { get; }
    }

    public enum BinderScopeType
    {
        GlobalModel,
        ScopeModel
    }
}
