/*
 * Holds metric density unit names in a per-instance list, giving each object its own copy.
 */
using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class DensityMetricUnit
    {
        public List<string> Units { get; set; } = new List<string>
        {
            "kg/m3", "g/cm3", "kg/L"
        };
    }
}
