/*
 * Holds metric distance unit names, largest first, in one static, settable list.
 */
using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class DistanceMetricUnit
    {
        public static List<string> Units { get; set; } = new List<string>
        {
            "m", "cm", "mm"
        };
    }
}
