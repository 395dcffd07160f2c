/*
 * Pairs a settable Uri identifier with typed, settable content in the generic form.
 */
using System;

namespace Solridex.InSync.ServiceProxy
{
    public interface IContainer
    {
        Uri Id { get; set; }
    }

    public interface IContainer<T> : IContainer
    {
        T Content { get; set; }
    }
}
