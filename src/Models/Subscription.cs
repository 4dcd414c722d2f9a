using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class Subscription
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public Guid SubscriptionId { get; set; } //uniqueidentifier
        public DateTime LastPaymentDttm { get; set; }
        public DateTime CutOffDttm { get; set; }
        /// <summary>
        /// Text copy of CutOffDttm; nothing here keeps the two in step.
        /// </summary>
        public string CutOffDttmString { get; set; }
        public DateTime StartDttm { get; set; }
        public string NotesOnUpdate { get; set; }
        public List<Payment> Payments { get; set; }
        public Account Account { get; set; }
        public string SubscriptionType { get; set; }
        public Address BillingAddress { get; set; }
        /// <summary>
        /// Gateways link through SubscriptionGateway rows, while Sensors are held as a direct list.
        /// </summary>
        public List<SubscriptionGateway> SubscriptionGateways { get; set; }
        public List<Sensor> Sensors { get; set; }

        public double EquipmentTotal { get; set; }

        /// <summary>
        /// A double, so it can hold part days.
        /// </summary>
        public double DaysLeft { get; set; }
    }
}
