using System;

namespace Solridex.InSync.Devices
{
    /// <summary>
    /// Thrown when a device cannot read its dictations.
    /// </summary>
    public class DictationReadException : Exception
    {
        public DictationReadException(String message)
            : base(message)
        {
        }
    }
}
