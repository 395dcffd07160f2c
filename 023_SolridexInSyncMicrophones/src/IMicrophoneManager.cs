using System;

namespace Solridex.InSync.Microphones
{
    /// <summary>
    /// Finds the microphones of one family and reports their events to its listeners.
    /// </summary>
    public interface IMicrophoneManager : IDisposable
    {
        void AddListener(IMicrophoneManagerListener listener);

        void RemoveListener(IMicrophoneManagerListener listener);
    }
}
