using System;

namespace SymeVex.Models
{
    public class VesselTruck
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public Guid VesselId { get; set; } //uniqueidentifier
        public Vessel.Vessel Vessel { get; set; }

        public Guid TruckId { get; set; }
        public Truck Truck { get; set; }

        /// <summary>
        /// Set per vessel and truck link; nothing here limits a vessel to one primary truck.
        /// </summary>
        public bool IsPrimary { get; set; } //bit
    }
}
