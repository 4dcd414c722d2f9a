using SymeVex.Services.Shared;
using Xunit;

namespace SymeVex.Tests
{
    // Unit rules VesselService rests on when it shows an area in the group's chosen unit.
    public class ConversionTests
    {
        private readonly ConversionService convert = new ConversionService();

        [Theory]
        [InlineData("T", "kg", 1, null, 0, 907.184)]      // through pounds
        [InlineData("bu", "lb", 10, "lb", 56, 560)]       // from bushels: the material's bushel weight
        [InlineData("lb", "bu", 560, "lb", 56, 10)]       // to bushels: divided by it
        [InlineData("bu", "T", 100, "kg", 25.4, 2.79987)] // bushel weight given in another unit
        [InlineData("T", "T", 3, "lb", 56, 3)]            // same unit: untouched
        public void MassGoesThroughPoundsAndBushelsUseTheMaterialsBushelWeight(string from, string to, double value, string bushelUnit, double bushelValue, double expected)
        {
            // The precision 3 compares after rounding both values to 3 decimals.
            Assert.Equal(expected, convert.ConvertMass(from, to, value, bushelUnit, bushelValue), 3);
        }

        [Fact]
        public void ThreeArgumentMassFormUsedByVesselServiceConvertsWithoutMaterial()
        {
            // T is a 2000 lb ton, so 2 T = 4000 lb. The same factor gives 1 T ≈ 907.184 kg above.
            Assert.Equal(4000, convert.ConvertMass("T", "lb", 2), 6);
        }

        [Theory]
        [InlineData("volume", "bu", "ft3", 1, 1.24446)]
        [InlineData("volume", "ft3", "gal", 100, 748.052)]
        [InlineData("volume", "gal", "L", 1, 3.7854)]
        [InlineData("distance", "ft", "in", 2, 24)]
        [InlineData("distance", "m", "in", 1, 39.3701)]
        [InlineData("distance", "inch", "cm", 1, 2.54)]
        [InlineData("distance", "ft", "inch", 1, 12)]
        public void VolumeAndDistanceGoThroughCubicFeetAndFeet(string kind, string from, string to, double value, double expected)
        {
            double result = kind == "volume" ? convert.ConvertVolume(from, to, value) : convert.ConvertDistance(from, to, value);
            Assert.Equal(expected, result, 3);
        }
    }
}
