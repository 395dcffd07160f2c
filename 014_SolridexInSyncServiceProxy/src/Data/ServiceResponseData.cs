using System;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A resource read from the service: the Id of its Atom entry and the model in its content.
    /// </summary>
    public class ServiceResponseData<T>
    {
        public ServiceResponseData(Uri id, T data)
        {
            Id = id;
            Data = data;
        }

        public Uri Id { get; }

        public T Data { get; }
    }
}
