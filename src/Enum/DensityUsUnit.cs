/*
 * Holds US density unit names in a per-instance list, giving each object its own copy.
 */
using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class DensityUsUnit
    {
        public List<string> Units { get; set; } = new List<string>
        {
            "lb/yd3", "T/ft3", "lb/ft3", "oz/ft3", "lb/gal", "lb/bu"
        };
    }
}
