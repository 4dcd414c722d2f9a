/*
 * Material record owned by an account, with a density and the units used for mass, volume,
 * distance and bushel values. The units are free strings, and nothing here checks them or converts
 * between metric and other units.
 */
using System;

namespace SymeVex.Models
{
    public class Material
    {
        public string MaterialId { get; set; }

        public string MaterialName { get; set; }

        public double Density { get; set; }

        public string DensityUnit { get; set; }

        public DateTime CreatedDttm { get; set; }

        public DateTime UpdatedDttm { get; set; }

        public string MassUnit { get; set; }

        public string VolumeUnit { get; set; }

        public string DistanceUnit { get; set; }

        public double BushelValue { get; set; }

        public string BushelValueUnit { get; set; }

        public string CapacityType { get; set; }

        public Account Account { get; set; }

        public bool Metric { get; set; }

        /// <summary>
        /// Index is a plain integer, and its uniqueness is not enforced here.
        /// </summary>
        public int Index { get; set; }
    }
}
