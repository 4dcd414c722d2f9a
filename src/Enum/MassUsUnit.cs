/*
 * Holds US mass unit names, largest first, in a static list.
 */
using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class MassUsUnit
    {
        public static List<string> Units { get; set; } = new List<string>
        {
            "T", "lb", "oz"
        };
    }
}
