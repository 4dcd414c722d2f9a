/*
 * Holds US distance unit names, largest first, in a static list.
 */
using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class DistanceUsUnit
    {
        public static List<string> Units { get; set; } = new List<string>
        {
            "yd", "ft", "in"
        };
    }
}
