using System;
using Solridex.ShadowSync.Model;

namespace Solridex.InSync.ServiceProxy.Data
{
    /// <summary>
    /// A location. The prefix, suffix and padded length of patient id, account number and order
    /// number have no element in the location model, so the proxy leaves them unset (null).
    /// </summary>
    public class ServiceResponseLocationData : ServiceResponseData<Location>
    {
        public ServiceResponseLocationData(Uri id, Location location)
            : base(id, location)
        {
        }

        public string LocationName => Data.Name;

        public int? LocationID => Data.LocationId;

        public string PatientIdPrefix { get; set; }

        public string PatientIdSuffix { get; set; }

        public int? PatientIdPaddedLength { get; set; }

        public string AccountNumberPrefix { get; set; }

        public string AccountNumberSuffix { get; set; }

        public int? AccountNumberPaddedLength { get; set; }

        public string OrderNumberPrefix { get; set; }

        public string OrderNumberSuffix { get; set; }

        public int? OrderNumberPaddedLength { get; set; }
    }
}
