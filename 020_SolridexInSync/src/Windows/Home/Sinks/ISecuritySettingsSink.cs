/*
 * Declares a request for custom file name option text and a failure callback that takes the
 * exception.
 */
using System;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Sinks
{
    public interface ISecuritySettingsSink
    {
        void OnGetCustomFileNameOptionText(SecuritySettingsViewModel securitySettings);
        void OnSecuritySettingsChangedFailed(Exception e);
    }
}
