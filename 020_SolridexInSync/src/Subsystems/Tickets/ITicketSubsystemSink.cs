/*
 * Declares the host services a ticket subsystem uses (service proxy, cache, folder paths,
 * ApplicationID) and the started, completed and failed callbacks for sending a dictation to
 * support.
 */
using System;
using Solridex.InSync.ServiceProxy;
using Solridex.InSync.Subsystems.CacheManagement;

namespace Solridex.InSync.Subsystems.Tickets
{
    interface ITicketSubsystemSink
    {
        ServiceProxy.ServiceProxy serviceProxy { get; }
        CacheManagementSubsystem cacheManagement { get; }
        string ApplicationDataPath { get; }
        string TempFolderPath { get; }
        int ApplicationID { get; }

        void OnInitializeFailed();
        void OnException(Exception ex);
        void OnSendDictationToSupportStarted();
        void OnSendDictationToSupportCompleted();
        void OnSendDictationToSupportFailed();
    }
}
