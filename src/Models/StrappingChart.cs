using System;
using System.Collections.Generic;

namespace SymeVex.Models
{
    public class StrappingChart
    {
        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public Guid StrappingChartId { get; set; } //uniqueidentifier
        public bool MetricUnit { get; set; }
        public bool UsingCurrentLoop { get; set; }
        public string InputUnit { get; set; }
        public string OutputUnit { get; set; }
        public bool MassOutput { get; set; }
        /// <summary>
        /// A float, so it can hold fractional values; rounding calls that take an int digit count
        /// need a cast.
        /// </summary>
        public float DecimalPlaces { get; set; }
        /// <summary>
        /// Each Adjust flag pairs with its Offset, Scale and Adder values; this class applies none
        /// of them.
        /// </summary>
        public bool AdjustInput { get; set; }
        public double InputOffset { get; set; }
        public double InputScale { get; set; }
        public double InputAdder { get; set; }
        public bool AdjustOutput { get; set; }
        public double OutputOffset { get; set; }
        public double OutputScale { get; set; }
        public double OutputAdder { get; set; }
        public Vessel.Vessel Vessel { get; set; }
        public List<StrappingRow> StrappingRows { get; set; }
        public CurrentLoop CurrentLoop { get; set; }
    }
}
