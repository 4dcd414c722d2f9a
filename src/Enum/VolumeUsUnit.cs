/*
 * Holds US volume unit names, cubic, gallon, ounce and bu, in a static list.
 */
using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class VolumeUsUnit
    {
        public static List<string> Units { get; set; } = new List<string>
        {
            "ft3", "yd3", "in3", "gal", "oz", "bu"
        };
    }
}
