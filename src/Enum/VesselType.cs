/*
 * Holds eleven vessel type names in one static, settable list. They cover feed bins, several
 * tanks, vertical cylinders with cone top or bottom variants, a chute-bottom shape and pits.
 */
using System.Collections.Generic;

namespace SymeVex.Enum
{
    public class VesselType
    {
        public static List<string> Types { get; set; } = new List<string>
        {
            "FeedBin", "PropaneTank", "AnhydrousTank", "PressureTank", "VerticalCylinder",
            "VerticalCylindricalConeTop", "VerticalCylindricalConeBottom", "VerticalCylindricalConeTopBottom",
            "RectangularChuteBottom", "HorizontalCylindricalTankHH", "Pit"
        };
    }
}
