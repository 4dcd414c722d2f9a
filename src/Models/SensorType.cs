using System;

namespace SymeVex.Models
{
    /// <summary>
    /// Describes a sensor type with its price; Type and Description are unrestricted strings.
    /// </summary>
    public class SensorType
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public Guid SensorTypeId { get; set; } //uniqueidentifier
        public string Type { get; set; }
        public string Description { get; set; }
        public double SensorPrice { get; set; }
    }
}
