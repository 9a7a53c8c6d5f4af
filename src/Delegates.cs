using System;
using System.Linq;
using System.Reflection;
using LinqExpression = System.Linq.Expressions.Expression;

/// <summary>
/// Builds handlers for events known only by reflection.
/// </summary>
public static class Delegates
{
    /// <summary>
    /// A handler of the event's delegate type that ignores the arguments and calls the action
    /// (a handler that must answer returns true for a yes/no question, so it never vetoes, and the
    /// default otherwise).
    /// </summary>
    public static Delegate Make(EventInfo _event, Action _action)
    {
        MethodInfo invoke = _event.EventHandlerType.GetMethod("Invoke");
        var parameters = invoke.GetParameters().Select(p => LinqExpression.Parameter(p.ParameterType, p.Name)).ToArray();
        LinqExpression body = LinqExpression.Invoke(LinqExpression.Constant(_action));
        if (invoke.ReturnType != typeof(void))
            body = LinqExpression.Block(body, invoke.ReturnType == typeof(bool)
                ? (LinqExpression)LinqExpression.Constant(true)
                : LinqExpression.Default(invoke.ReturnType));
        return LinqExpression.Lambda(_event.EventHandlerType, body, parameters).Compile();
    }
}
