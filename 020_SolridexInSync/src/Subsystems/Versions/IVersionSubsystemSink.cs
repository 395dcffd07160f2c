/*
 * Declares what version checking reads from its host (Program, version number, service proxy,
 * preferences, cache) and the three outcomes it reports for the running version: valid, upgrade
 * available or upgrade required, each with an UpgradeProgramViewModel.
 */
using System;
using System.Threading.Tasks;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Windows.Versions.ViewModels;

namespace Solridex.InSync.Subsystems.Versions
{
    interface IVersionSubsystemSink
    {
        int Program { get; }
        string VersionNumber { get; }
        ServiceProxy.ServiceProxy serviceProxy { get; }
        PreferencesSubsystem preferences { get; }
        CacheManagementSubsystem cache { get; }
        void OnInitializeFailed();
        void OnValidateApplicationFailed();
        Task OnCurrentProgramVersionValidAsync(UpgradeProgramViewModel upgradeProgramViewModel);
        /// <summary>
        /// Unlike the other two outcomes, upgrade-required is synchronous and cannot be awaited.
        /// </summary>
        void OnCurrentProgramVersionUpgradeRequired(UpgradeProgramViewModel upgradeProgramViewModel);
        Task OnCurrentProgramVersionUpgradeAvailableAsync(UpgradeProgramViewModel upgradeProgramViewModel);
        void OnException(Exception ex);
    }
}
