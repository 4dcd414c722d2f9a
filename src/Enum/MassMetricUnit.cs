/*
 * Holds metric mass unit names, largest first, in a static list.
 */
using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class MassMetricUnit
    {
        public static List<string> Units { get; set; } = new List<string>
        {
            "MT", "kg", "g"
        };
    }
}
