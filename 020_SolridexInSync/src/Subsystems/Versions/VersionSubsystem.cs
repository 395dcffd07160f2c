/*
 * Checks the running application against the service by fetching three records in a fixed order:
 * the program, its latest version and the version matching the running version number. The sink
 * supplies the program id, version number, preferences, service proxy and cache, and it receives
 * every outcome callback. Each lookup asks the service proxy first. When the service returns null,
 * the lookup reads the cache instead, and fresh service data is saved to the cache and written to
 * disk. The order matters because the latest-version lookup needs the URI and id stored on the
 * program record. Each method is bracketed by Start and Stop trace events.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Solridex.InSync.Subsystems.CacheManagement;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Versions.ViewModels;

namespace Solridex.InSync.Subsystems.Versions
{
    class VersionSubsystem
    {
        IVersionSubsystemSink sink;
        TraceSource traceSource;

        public VersionSubsystem(IVersionSubsystemSink sink)
        {
            traceSource = new TraceSource(GetType().FullName);
            this.sink = sink;
        }

        public void Initialize()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(Initialize));

            try
            {
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public async Task OnValidateApplicationAsync()
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(OnValidateApplicationAsync));

            try
            {
                // The whole validation chain runs without cancellation, so every service call
                // below runs until it completes or fails.
                CancellationToken cancellationToken = CancellationToken.None;

                ProgramViewModel program = await GetProgramAsync(sink.Program, cancellationToken);
                if (program == null)
                {
                    OnValidateApplicationFailed();
                    return;
                }

                // Uses the program record from the previous step. The URI drives the service call,
                // and the id is only the cache key used when the service returns nothing.
                ProgramVersionViewModel latestVersion = await GetLatestProgramVersionAsync(sink.Program, program.LatestVersionUri, program.LatestVersionId, cancellationToken);
                if (latestVersion == null)
                {
                    OnValidateApplicationFailed();
                    return;
                }

                // Storing the latest version's id on the program lets a later run with no service
                // response find that latest version in the cache through the latestVersionId
                // fallback.
                program.LatestVersionId = latestVersion.Id;
                sink.cache.Save(program);
                await sink.cache.SaveToDiskAsync(CacheTypes.Programs);

                // Never yields null unless it throws, because an unknown version is replaced by a
                // synthesized record, so this null check does not fire through that method.
                ProgramVersionViewModel currentVersion = await GetCurrentProgramVersionAsync(sink.Program, sink.VersionNumber, cancellationToken);
                if (currentVersion == null)
                {
                    OnValidateApplicationFailed();
                    return;
                }

                UpgradeProgramViewModel upgradeProgram = new UpgradeProgramViewModel
                {
                    CurrentVersion = currentVersion,
                    LatestVersion = latestVersion,
                    HideAvailableUpgrades = sink.preferences.HideAvailableUpgrades,
                    Program = program
                };

                // The order sets precedence: a version flagged as both required and available
                // takes the required path. Only the required callback is synchronous; the other
                // two are awaited.
                if (upgradeProgram.CurrentVersion.IsUpgradeRequired == true)
                    sink.OnCurrentProgramVersionUpgradeRequired(upgradeProgram);
                else if (upgradeProgram.CurrentVersion.IsUpgradeAvailable == true)
                    await sink.OnCurrentProgramVersionUpgradeAvailableAsync(upgradeProgram);
                else
                    await sink.OnCurrentProgramVersionValidAsync(upgradeProgram);
            }
            catch (Exception e)
            {
                // Any exception in the chain is traced and handed to the sink, and validation is
                // then reported as failed, so the caller of this method gets a failure callback
                // instead of the exception.
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error in {0}: {1}", nameof(OnValidateApplicationAsync), e);
                sink.OnException(e);
                OnValidateApplicationFailed();
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        void OnValidateApplicationFailed()
        {
            sink.OnValidateApplicationFailed();
        }

        public void Dispose()
        {
        }

        public async Task<ProgramViewModel> GetProgramAsync(int programId, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(GetProgramAsync));
            try
            {
                // A null response means the service gave no program, and the record then comes
                // from the cache keyed by the sink's program id.
                var responseProgram = await sink.serviceProxy.GetProgramAsync(programId, cancellationToken);
                ProgramViewModel program = null;

                if (responseProgram != null)
                {
                    // Reuses the cached entry for the response's id. It refreshes the program id
                    // and latest-version URI on that entry and persists the programs cache before
                    // returning it.
                    program = sink.cache.GetProgram(responseProgram.Id);

                    program.ProgramId = programId;
                    program.LatestVersionUri = responseProgram.LatestVersionUri;
                    sink.cache.Save(program);
                    await sink.cache.SaveToDiskAsync(CacheTypes.Programs);
                }
                else
                {
                    program = sink.cache.GetProgram(sink.Program);
                }

                return program;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public async Task<ProgramVersionViewModel> GetCurrentProgramVersionAsync(int programId, string versionNumber, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(GetCurrentProgramVersionAsync));

            try
            {
                // The current version is looked up by program id plus version number, not by URI,
                // so it can be matched against the string the sink reports.
                var response = await sink.serviceProxy.GetProgramVersionNumberAsync(programId, versionNumber, cancellationToken);
                ProgramVersionViewModel programVersion = null;

                if (response != null)
                {
                    // The cached entry for the response's id is overwritten field by field with
                    // the service's flags, message and URIs. The versions cache is then saved, so
                    // an offline run sees the same values.
                    programVersion = sink.cache.GetProgramVersion(response.Id);
                    programVersion.IsUpgradeAvailable = response.Data.IsUpgradeAvailable;
                    programVersion.IsUpgradeRequired = response.Data.IsUpgradeRequired;
                    programVersion.ProgramId = programId;
                    programVersion.VersionNumber = response.Data.VersionNumber;
                    programVersion.UpgradeMessage = response.Data.Info;
                    programVersion.UpgradeUri = response.DownloadUri;
                    programVersion.ProgramUri = response.ProgramUri;
                    sink.cache.Save(programVersion);
                    await sink.cache.SaveToDiskAsync(CacheTypes.ProgramVersions);
                }
                else
                {
                    // Without a service answer, the cache is searched by the same program id and
                    // version number pair.
                    programVersion = sink.cache.GetProgramVersion(programId, versionNumber);
                }

                // When neither the service nor the cache knows this version, a record is made up
                // that marks it as required to upgrade, with no download URI. For example, version
                // "x" of program 5 with no data anywhere takes the required-upgrade path with this
                // message.
                if (programVersion == null)
                {
                    programVersion = new ProgramVersionViewModel
                    {
                        ProgramId = programId,
                        IsUpgradeAvailable = false,
                        IsUpgradeRequired = true,
                        ProgramUri = null,
                        UpgradeUri = null,
                        UpgradeMessage = "The current version of InSync is not supported.",
                        VersionNumber = versionNumber
                    };
                }
                return programVersion;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }

        public async Task<ProgramVersionViewModel> GetLatestProgramVersionAsync(int programId, Uri latestVersionUri, Uri latestVersionId, CancellationToken cancellationToken)
        {
            traceSource.TraceEvent(TraceEventType.Start, 0, nameof(GetLatestProgramVersionAsync));

            try
            {
                // Fetches the latest version directly from the URI stored on the program record.
                var response = await sink.serviceProxy.GetProgramVersionAsync(latestVersionUri, cancellationToken);
                ProgramVersionViewModel programVersion = null;

                if (response != null)
                {
                    // Applies the same field mapping as the current-version lookup, keyed by the
                    // response id.
                    programVersion = sink.cache.GetProgramVersion(response.Id);
                    programVersion.IsUpgradeAvailable = response.Data.IsUpgradeAvailable;
                    programVersion.IsUpgradeRequired = response.Data.IsUpgradeRequired;
                    programVersion.ProgramId = programId;
                    programVersion.ProgramUri = response.ProgramUri;
                    programVersion.UpgradeMessage = response.Data.Info;
                    programVersion.UpgradeUri = response.DownloadUri;
                    programVersion.VersionNumber = response.Data.VersionNumber;
                    sink.cache.Save(programVersion);
                    await sink.cache.SaveToDiskAsync(CacheTypes.ProgramVersions);
                }
                else
                {
                    // Falls back to the id that validation stored on the program earlier. If the
                    // cache returns null here, validation reports failure.
                    programVersion = sink.cache.GetProgramVersion(latestVersionId);
                }
                return programVersion;
            }
            finally
            {
                traceSource.TraceEvent(TraceEventType.Stop, 0);
            }
        }
    }
}
