using System;

namespace SymeVex.Models
{
    /// <summary>
    /// Join entity linking one subscription to one sensor by their Guid keys.
    /// </summary>
    public class SubscriptionSensor
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public Guid SubscriptionId { get; set; } //uniqueidentifier
        public Subscription Subscription { get; set; }

        public Guid SensorId { get; set; } //uniqueidentifier
        public Sensor Sensor { get; set; }


    }
}
