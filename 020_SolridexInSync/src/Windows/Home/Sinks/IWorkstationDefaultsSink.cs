/*
 * Single failure callback for workstation defaults, receiving the exception.
 */
using System;

namespace Solridex.InSync.Windows.Home.Sinks
{
    public interface IWorkstationDefaultsSink
    {
        void OnWorkstationDefaultsChangeFailed(Exception e);
    }
}
