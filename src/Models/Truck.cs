using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class Truck
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public Guid TruckId { get; set; } //uniqueidentifier
        public string TruckName { get; set; }
        public bool UsingMass { get; set; } //bit
        public double CapacityPerCompartment { get; set; }
        /// <summary>
        /// Stored, not computed: 3 compartments of 1000 give a total of 3000 only if the caller
        /// sets it.
        /// </summary>
        public double TotalCapacity { get; set; }
        public int Compartments { get; set; }
        public string CapacityUnit { get; set; }

        public List<VesselTruck> VesselTrucks { get; set; }
    }
}
