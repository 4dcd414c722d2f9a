using System;

namespace SymeVex.Models
{
    /// <summary>
    /// Join entity pairing one vessel with one sensor by their Guid keys.
    /// </summary>
    public class VesselSensor
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public Guid VesselId { get; set; } //uniqueidentifier
        public Vessel.Vessel Vessel { get; set; }

        public Guid SensorId { get; set; } //uniqueidentifier
        public Sensor Sensor { get; set; }
    }
}
