using System;

namespace SymeVex.Models
{
    /// <summary>
    /// One received sensor reading, with each measured quantity kept beside its own unit string.
    /// </summary>
    public class Reading
    {
        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public string ReadingId { get; set; }
        public string RawReading { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Numeric and DateTime fields are non-nullable, so an unset one reads as 0 or
        /// DateTime.MinValue rather than null.
        /// </summary>
        public double Temp { get; set; }
        public double Voltage { get; set; }
        public string SerialNumber { get; set; }
        public int ReadingCount { get; set; }
        public string Status { get; set; }
        public DateTime ReceivedDttm { get; set; }
        public double ConsumedMass { get; set; }
        public DateTime SentDttm { get; set; }
        public double Volume { get; set; }
        public string VolumeUnit { get; set; }
        public double Mass { get; set; } 
        public double AeratedMass { get; set; }
        public string MassUnit { get; set; }
        public Sensor Sensor { get; set; }
        public double StrappingTableOutputValue { get; set; }

        public double Distance { get; set; }

        public string DistanceUnit { get; set; }

        public string Units { get; set; }

        public Node Node { get; set; }

        public string TempUnit { get; set; }
    }
}
