using SymeVex.Interfaces;

namespace SymeVex.Services.Shared
{
    /// <summary>
    /// Each converter goes through one pivot unit: feet for distance, cubic feet for volume, pounds
    /// per cubic foot for density and pounds for mass. The result is value × (unit to pivot) ×
    /// (pivot to unit).
    /// </summary>
    public class ConversionService : IConversionService
    {
        /// <summary>
        /// Unit codes must match exactly, including case. A null, empty or unknown code leaves its
        /// factor at 1, so it is read as feet. Example: 2 "m" to "in" = 2 × 3.28084 × 12 =
        /// 78.74016.
        /// </summary>
        public double ConvertDistance(string from, string to, double value)
        {
            double fromFactor = 1, toFactor = 1;

            // Equal codes return the input untouched, so no rounding from the truncated factors is
            // applied.
            if (from == to)
            {
                return value;
            }

            if (!string.IsNullOrEmpty(from))
            {
                switch (from)
                {
                    case "in":
                    case "inch":
                        fromFactor = 0.0833333; //Inches to Feet
                        break;
                    case "cm":
                        fromFactor = 0.0328084; //Centimeters to Feet
                        break;
                    case "m":
                        fromFactor = 3.28084; //Meters to Feet
                        break;
                    case "mm":
                        fromFactor = 0.00328084; //Millimeters to Feet
                        break;
                    case "yd":
                        fromFactor = 3; //Yards to Feet
                        break;
                }
            }

            if (!string.IsNullOrEmpty(to))
            {
                switch (to)
                {
                    case "in":
                    case "inch":
                        toFactor = 12; //Feet to Inches
                        break;
                    case "cm":
                        toFactor = 30.48; //Feet to Centimeters
                        break;
                    case "m":
                        toFactor = 0.3048; //Feet to Meters
                        break;
                    case "mm":
                        toFactor = 304.8; //Feet to Millimeters
                        break;
                    case "yd":
                        toFactor = 0.333333; //Feet to Yards
                        break;
                }
            }

            value = value * fromFactor * toFactor;
            return value;
        }

        /// <summary>
        /// The pivot is cubic feet, and unknown codes are read as cubic feet. Example: 1 "yd3" to
        /// "L" = 1 × 27 × 28.3168 = 764.5536.
        /// </summary>
        public double ConvertVolume(string from, string to, double value)
        {
            double fromFactor = 1, toFactor = 1;

            if (from == to)
                return value;


            if (!string.IsNullOrEmpty(from))
            {
                switch (from)
                {
                    case "in3":
                        fromFactor = 0.000578704; //Inches3 To Feet3
                        break;
                    case "gal":
                        fromFactor = 0.133681; //US Gallon to Feet3
                        break;
                    case "oz":  //ounce is a weight measurement, spec claims it to be an odd space
                        fromFactor = 0.00104438; //Ounce to Feet3
                        break;
                    case "bu":
                        fromFactor = 1.24446; //Bushel to Feet3
                        break;
                    case "m3":
                        fromFactor = 35.3147; //Meters3 to Feet3
                        break;
                    case "cm3":
                        fromFactor = 0.00003531466672; //Centimeters3 To Feet3
                        break;
                    case "L":
                        fromFactor = 0.0353147; //Liters to Feet3
                        break;
                    case "mL":
                        fromFactor = 0.000035314667; //Milliliters to Feet3
                        break;
                    case "yd3":
                        fromFactor = 27; //Yard3 to Feet3
                        break;
                }
            }

            if (!string.IsNullOrEmpty(to))
            {
                switch (to)
                {
                    case "in3":
                        toFactor = 1728; //Feet3 to Inches3
                        break;
                    case "gal":
                        toFactor = 7.48052; //Feet3 to US Gallon
                        break;
                    case "oz":  //ounce is a weight measurement, spec claims it to be an odd space
                        toFactor = 957.506; //Feet3 to Ounce
                        break;
                    case "bu":
                        toFactor = 0.803564; //Feet3 to Bushel
                        break;
                    case "m3":
                        toFactor = 0.0283168; //Feet3 to Meters3
                        break;
                    case "cm3":
                        toFactor = 28316.8; //Feet3 to Centimeters3
                        break;
                    case "L":
                        toFactor = 28.3168; //Feet3 to Liters
                        break;
                    case "mL":
                        toFactor = 28316.8; //Feet3 to Milliliters
                        break;
                    case "yd3":
                        toFactor = 0.037037; //Feet3 to Yard3
                        break;
                }
            }

            value = value * fromFactor * toFactor;
            return value;
        }

        /// <summary>
        /// The pivot is pounds per cubic foot, and unknown codes are read as that. Example: 1
        /// "g/cm3" to "kg/m3" = 62.428 × 16.0185 ≈ 1000.003.
        /// </summary>
        public double ConvertDensity(string from, string to, double value)
        {
            double fromFactor = 1, toFactor = 1;

            if (from == to)
            {
                return value;
            }

            if (!string.IsNullOrEmpty(from))
            {
                switch (from)
                {
                    case "T/ft3":
                        fromFactor = 2000; //Ton / Feet3 to Pound / Feet3
                        break;
                    case "oz/in3":
                        fromFactor = 108; //Ounce / Inch Cubed to Pound / Feet3
                        break;
                    case "lb/gal":
                        fromFactor = 7.48052; //Pound / Gallon to Pound / Feet3
                        break;
                    case "lb/bu":
                        fromFactor = 0.803564; //Pound / Bushel to Pound / Feet3
                        break;
                    case "kg/m3":
                        fromFactor = 0.062428; //Kilogram / Meter3 to Pound / Feet3
                        break;
                    case "g/cm3":
                        fromFactor = 62.428; //Gram / Centimer3 to Pound / Feet3
                        break;
                    case "kg/L":
                        fromFactor = 62.428; //Killogram / Liter to Pound / Feet3
                        break;
                    case "lb/yd3":
                        fromFactor = 0.037037; //Pound / Yard3 to Pound / Feet3
                        break;
                }
            }

            if (!string.IsNullOrEmpty(to))
            {
                switch (to)
                {
                    case "T/ft3":
                        toFactor = 0.0005; //Pound / Feet3 to Ton / Feet3
                        break;
                    case "oz/in3":
                        toFactor = 0.00925926; //Pound / Feet3 to Ounce / Inch Cubed
                        break;
                    case "lb/gal":
                        toFactor = 0.133681; //Pound / Feet3 to Pound / Gallon
                        break;
                    case "lb/bu":
                        toFactor = 1.24446; //Pound / Feet3 to Pound / Bushel
                        break;
                    case "kg/m3":
                        toFactor = 16.0185; //Pound / Feet3 to Kilogram / Meter3
                        break;
                    case "g/cm3":
                        toFactor = 0.0160185; //Pound / Feet3 to Gram / Centimeter3
                        break;
                    case "kg/L":
                        toFactor = 0.0160185; //Pound / Feet3 to Kilogram / Liter
                        break;
                    case "lb/yd3":
                        toFactor = 27; //Pound / Feet3 to Pound / Yard3
                        break;
                }
            }
            value = value * fromFactor * toFactor;
            return value;
        }

        /// <summary>
        /// Mass goes through pounds. "bu" has no fixed weight. bushelUnit and bushelValue give the
        /// weight of one bushel in another mass unit, for example "lb" and 60.
        /// </summary>
        public double ConvertMass(string from, string to, double value, string bushelUnit = null, double bushelValue = 0)
        {
            if (from == to)
            {
                return value;
            }

            var valueInPounds = MassToPounds(from, value, bushelUnit, bushelValue);

            value = MassFromPounds(to, valueInPounds, bushelUnit, bushelValue);

            return value;
        }

        /// <summary>
        /// For "bu", the factor is one bushel's weight in pounds, found by converting bushelValue
        /// from bushelUnit. The nested call passes null and 0, so a bushelUnit of "bu" gives a
        /// factor of 0 instead of recursing further. Example: 10 "bu" with "kg" and 27.2155 gives
        /// 27.2155 × 2.20462 ≈ 60 lb per bushel, so about 600 lb.
        /// </summary>
        public double MassToPounds(string from, double value, string bushelUnit, double bushelValue)
        {
            double fromFactor = 1;

            if (!string.IsNullOrEmpty(from))
            {
                switch (from)
                {
                    case "T":
                        fromFactor = 2000; //Ton to Pound
                        break;
                    case "oz":
                        fromFactor = 0.0625; //Ounce to Pound
                        break;
                    case "MT":
                        fromFactor = 2204.62; //Metric Ton to Pound
                        break;
                    case "kg":
                        fromFactor = 2.20462; //Kilogram to Pound
                        break;
                    case "g":
                        fromFactor = 0.00220462; //Gram to Pound
                        break;
                    case "bu":
                        fromFactor = MassToPounds(bushelUnit, bushelValue, null, 0); //Bushel to Pound
                        break;
                }
            }
            value = value * fromFactor;
            return value;
        }

        /// <summary>
        /// This is the inverse of MassToPounds. Unknown or empty codes leave pounds unchanged.
        /// </summary>
        public double MassFromPounds(string to, double value, string bushelUnit, double bushelValue)
        {
            double toFactor = 1;

            if (!string.IsNullOrEmpty(to))
            {
                switch (to)
                {
                    case "T":
                        toFactor = 0.0005; //Pound to Ton
                        break;
                    case "oz":
                        toFactor = 16; //Pound to Ounce
                        break;
                    case "MT":
                        toFactor = 0.000453592; //Pound to Metric Ton
                        break;
                    case "kg":
                        toFactor = 0.453592; //Pound to Kilogram
                        break;
                    case "g":
                        toFactor = 453.592; //Pound to Gram
                        break;
                    case "bu":
                        toFactor = MassToPounds(bushelUnit, bushelValue, null, 0); //Pound to Bushel
                        break;
                }
            }
            // For "bu", toFactor holds pounds per bushel, so it divides instead of multiplying.
            // Example: 600 lb / 60 = 10 bu. A bushelValue of 0 makes the divisor 0, and the result
            // is infinity or NaN rather than an exception.
            value = to == "bu" ? value / toFactor : value * toFactor;

            return value;
        }
    }
}
