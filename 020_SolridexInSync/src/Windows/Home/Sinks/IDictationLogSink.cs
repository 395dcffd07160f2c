/*
 * Declares dictation log actions, each taking the DictationLogViewModel to act on: search, load
 * users, print, upload, send to support and save. Only search and save are awaited. There is also
 * a failure callback taking the exception.
 */
using System.Threading.Tasks;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Sinks
{
    public interface IDictationLogSink
    {
        Task OnSearchDictationsAsync(DictationLogViewModel dictationLog);
        void OnLoadDictationUsers(DictationLogViewModel dictationLog);
        void OnPrintDictations(DictationLogViewModel dictationLog);
        void OnUploadDictations(DictationLogViewModel dictationLog);
        void OnSendDictationToSupport(DictationLogViewModel dictationLog);
        Task OnSaveDictationAsync(DictationLogViewModel dictationLog);
        void OnUpdateDictationLogFailed(System.Exception e);
    }
}
