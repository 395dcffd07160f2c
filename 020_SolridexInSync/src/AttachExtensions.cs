/*
 * Adapts a one-argument action to a flow's two-callback Attach: each value goes to the action, and
 * the second callback calls it with null.
 */
using System;

using Solridex.DataFlow;

namespace Solridex.InSync
{
    static public class AttachExtensions
    {
        static public IDisposable AttachAction<T>(this IFlow<T> flow, Action<T> action) where T : class
        {
            return flow.Attach(i => action(i), () => action(null));
        }

        static public IDisposable AttachAction<T>(this IFlow<T?> flow, Action<T?> action) where T : struct
        {
            return flow.Attach(i => action(i), () => action(null));
        }
    }
}
