/*
 * Holds metric volume unit names, cubic and litre based, in a static list.
 */
using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class VolumeMetricUnit
    {
        public static List<string> Units { get; set; } = new List<string>
        {
            "m3", "cm3", "L", "mL"
        };
    }
}
