/*
 * Declares two serializable exception types that add no fields or behaviour to Exception and
 * differ only by their type, so a catch block can tell the two cases apart. Each type forwards the
 * standard constructors to its base, including the protected serialization constructor used when
 * an instance is rebuilt from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Solridex.InSync.Subsystems.UploadManagement
{
    [Serializable()]
    public class UploadConnectionException : Exception
    {
        public UploadConnectionException():base()
        {
        }

        public UploadConnectionException(string message) : base(message)
        {
        }

        public UploadConnectionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected UploadConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Built the same way as the type above, with no extra state, so the only thing it tells a
    /// handler is which of the two types was thrown.
    /// </summary>
    [Serializable()]
    public class ClientInactiveException : Exception
    {
        public ClientInactiveException() : base()
        {
        }

        public ClientInactiveException(string message) : base(message)
        {
        }

        public ClientInactiveException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ClientInactiveException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
