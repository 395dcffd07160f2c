/*
 * Single callback that receives the exception when reading a dictation fails.
 */
using System;

namespace Solridex.InSync.ViewModels
{
    public interface IDeviceViewModelSink
    {
        void OnDictationReadFailed(Exception ex);
    }
}
