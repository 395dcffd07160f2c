/*
 * Callbacks for device configuration selection: a failure, which passes the wizard and the
 * exception, or a retry request.
 */
using Solridex.InSync.Wpf.Controls;
using System;

namespace Solridex.InSync.Sinks
{
    public interface ISelectDeviceConfigurationSink
    {
        void OnFailed(Wizard wizard, Exception e);
        void OnRetry();
    }
}
