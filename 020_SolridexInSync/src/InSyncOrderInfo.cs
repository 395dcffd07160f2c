/*
 * Describes an order attached to a dictation: a plain property bag whose Clone gives a separate
 * object with the same values, used when dictation records are copied.
 */
using System;
using System.Xml.Serialization;

namespace Solridex.InSync
{
    public class InSyncOrderInfo
    {
        public string AccessionNumber { get; set; }
        public string AccountNumber { get; set; }
        public DateTimeOffset? DateObserved { get; set; }
        public DateTimeOffset? DateRequested { get; set; }
        public string Description { get; set; }
        public Uri Id { get; set; }
        public string ItemCode { get; set; }
        public string Notes { get; set; }
        public string OrderingPhysician { get; set; }
        public string OrderStatusCode { get; set; }
        public string UserField1 { get; set; }
        public string UserField2 { get; set; }
        public string UserField3 { get; set; }
        public string UserField4 { get; set; }
        public string UserField5 { get; set; }
        public string OrderNumber { get; set; }

        /// <summary>
        /// Makes a memberwise copy of all sixteen properties. Strings and the Uri are immutable and
        /// are shared, and the nullable dates are copied by value, so changing a property on the
        /// copy leaves the original as it was.
        /// </summary>
        public InSyncOrderInfo Clone()
        {
            return new InSyncOrderInfo()
            {
                AccessionNumber = this.AccessionNumber,
                AccountNumber = this.AccountNumber,
                DateObserved = this.DateObserved,
                DateRequested = this.DateRequested,
                Description = this.Description,
                Id = this.Id,
                ItemCode = this.ItemCode,
                Notes = this.Notes,
                OrderingPhysician = this.OrderingPhysician,
                OrderNumber = this.OrderNumber,
                OrderStatusCode = this.OrderStatusCode,
                UserField1 = this.UserField1,
                UserField2 = this.UserField2,
                UserField3 = this.UserField3,
                UserField4 = this.UserField4,
                UserField5 = this.UserField5
            };
        }
    }
}
