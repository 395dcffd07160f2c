using System;

namespace Solridex.InSync.Common
{
    /// <summary>
    /// Being obsolete, any use of this interface draws a compiler warning.
    /// </summary>
    [Obsolete("Use the Database Subsystem instead of using ICacheable.")]
    public interface ICacheable : System.Xml.Serialization.IXmlSerializable
    {
        [Obsolete("Use the Database Subsystem instead of using ICacheable.")]
        //Used mainly to clone data objects which shouldn't be branded into a data object service.
        void Clone(ICacheable cloneObject);
    }

    public enum InternetStatus
    {
        Active,
        Unavailable
    }
}
