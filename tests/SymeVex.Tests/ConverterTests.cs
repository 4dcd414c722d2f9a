/*
 * Unit-tests the app's Quick View and shared value converters directly, with no session running.
 * Each converter is found by its full type name in the app's assembly and is built with non-public
 * constructors allowed. Convert is then called with the invariant culture, so decimals print with
 * dots. The cases fix the display rules: values rounded to one decimal with their unit, a fill
 * offset taken from a percent, temperatures combined across a vessel's cables, name cutting, and
 * what comes back for null or wrongly typed input.
 */
using System.Collections.Generic;
using System.Globalization;
using SymeVex.Models;
using SymeVex.Models.QuickView;
using SymeVex.Models.Vessel;
using Xamarin.Forms;
using Xunit;

namespace SymeVex.Tests
{
    // The Quick View's value converters, made by name as the XAML loader makes them (they are internal to the app).
    public class ConverterTests
    {
        /// <summary>
        /// Passing true to GetType makes a renamed or missing converter throw at once with the type
        /// name, rather than giving null and failing later on the cast.
        /// </summary>
        private static IValueConverter Converter(string name) =>
            (IValueConverter)System.Activator.CreateInstance(typeof(App).Assembly.GetType("SymeVex.Converters." + name, true), true);

        /// <summary>
        /// The target type is always object, and the converters under test are only checked on what
        /// they return.
        /// </summary>
        private static object Convert(string name, object value, object parameter = null) =>
            Converter(name).Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);

        [Theory]
        [InlineData("Percent Full", "68.5%")]
        [InlineData("Mass", "13.5T")]
        [InlineData("Volume", "540ft3")]
        [InlineData("Material Height", "7.3ft")]
        [InlineData("Chart", "n/a")]
        public void SetDisplayValueShowsTheHudValueChosenInTheCardSetting(string hud, string expected)
        {
            // Each HUD choice reads a different field: Percent Full and Material Height come from
            // the vessel, Mass and Volume come from LastReading with that reading's unit appended,
            // and Chart has no value, so it gives "n/a".
            var vessel = new Vessel
            {
                PercentFull = 68.46, MaterialHeight = 7.26,
                CardSetting = new CardSetting { HudDisplayValue = hud },
                LastReading = new Reading { Mass = 13.49, MassUnit = "T", Volume = 540, VolumeUnit = "ft3", DistanceUnit = "ft" }
            };

            // Values are rounded to one decimal: 68.46 becomes "68.5%" and 13.49 becomes "13.5T".
            // 540 has no fraction, so it prints as "540ft3".
            Assert.Equal(expected, Convert("QuickView.SetDisplayValue", vessel));
        }

        [Theory]
        [InlineData(0d, 150d)]
        [InlineData(100d, 0d)]
        [InlineData(40d, 90d)]
        [InlineData(null, 0d)]
        public void PercentToOffsetYLowersTheFillByTheEmptyPart(object percent, double expected)
        {
            // The parameter "150" is the full height, given as a string. The expected offsets fit
            // height × (100 − percent) / 100, for example 40% gives 150 × 0.6 = 90, and a null
            // percent gives 0.
            Assert.Equal(expected, (double)Convert("QuickView.PercentToOffsetY", percent, "150"), 6);
        }

        [Fact]
        public void GetDisplayVesselImageBoolTakesAVesselOrAnyOfAList()
        {
            var bin = new Vessel { DisplayVesselImage = true };
            var tank = new Vessel { DisplayVesselImage = false };

            Assert.Equal(false, Convert("QuickView.GetDisplayVesselImageBool", tank));
            // A list counts as true when any of its vessels shows its image, so a list holding
            // tank and bin gives true, a list holding only tank gives false, and a value that is
            // not a vessel gives false.
            Assert.Equal(true, Convert("QuickView.GetDisplayVesselImageBool", new List<Vessel> { tank, bin }));
            Assert.Equal(false, Convert("QuickView.GetDisplayVesselImageBool", new List<Vessel> { tank }));
            Assert.Equal(false, Convert("QuickView.GetDisplayVesselImageBool", "not a vessel"));
        }

        [Theory]
        [InlineData("Grower Ration", "Grower Ra...")]
        [InlineData("Bin 1A-North", "Bin 1A-North")]
        [InlineData(null, null)]
        public void EllipsisNameCutsNamesLongerThanATile(string name, string expected)
        {
            // A 12-character name such as "Bin 1A-North" stays whole, while the 13-character
            // "Grower Ration" is cut to its first 9 characters plus "...". Null passes through as
            // null.
            Assert.Equal(expected, Convert("Shared.EllipsisName", name));
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(null, true)]
        public void InvertBoolTreatsANonBoolAsFalse(object value, bool expected)
        {
            // null is not a bool, so it is read as false and inverted to true.
            Assert.Equal(expected, Convert("Shared.InvertBool", value));
        }

        /// <summary>
        /// Every cable has node N1. An Ambient node, with a reading holding the given text, is
        /// added only when ambient is not null, so an empty string still gives an Ambient node
        /// whose value is "".
        /// </summary>
        private static Sensor Cable(double avg, double min, double max, string ambient)
        {
            var nodes = new List<Node> { new Node { ShortNodeName = "N1" } };
            if (ambient != null) nodes.Add(new Node { ShortNodeName = "Ambient", LastReading = new Reading { Value = ambient } });
            return new Sensor
            {
                SensorType = new SensorType { Type = "Temperature Cable" },
                Nodes = nodes, AverageTemperature = avg, MinTemperature = min, MaxTemperature = max
            };
        }

        [Theory]
        [InlineData("Amb", "65 °F")]   // rounded mean of the cables' ambient nodes (not of the vessel's other sensors)
        [InlineData("Avg", "60 °F")]
        [InlineData("Min", "50.5 °F")] // lowest of all cables
        [InlineData("Max", "70.5 °F")] // highest of all cables
        public void GetVesselTemperaturesCombinesTheVesselsCables(string which, string expected)
        {
            var radar = new Sensor { SensorType = new SensorType { Type = "Radar" }, Nodes = new List<Node>() };
            // The radar sensor sits between the two cables to show that non-cable sensors are
            // skipped. Amb: (64.4 + 65.8) / 2 = 65.1, which rounds to "65 °F". Avg: (58.2 + 61.8)
            // / 2 = 60.
            var cables = new List<Sensor> { Cable(58.2, 50.5, 66, "64.4"), radar, Cable(61.8, 55, 70.5, "65.8") };

            Assert.Equal(expected, Convert("QuickView.GetVesselTemperatures", cables, which));
        }

        [Fact]
        public void GetVesselTemperaturesIsZeroWithoutCableReadings()
        {
            var probe = new Sensor { SensorType = new SensorType { Type = "Temperature Probe" }, Nodes = new List<Node>() };

            // A list with no temperature cable gives "0 °F" rather than an error or an empty
            // string.
            Assert.Equal("0 °F", Convert("QuickView.GetVesselTemperatures", new List<Sensor> { probe }, "Min"));
        }

        [Theory]
        [InlineData("64.4", "Amb", "64.4 °F")]
        [InlineData(null, "Amb", "0 °F")]   // a cable without an ambient node
        [InlineData("", "Amb", "0 °F")]     // or without its value
        [InlineData("64.4", "Max", "66 °F")]
        public void GetNodeTemperaturesReadsOneCable(string ambient, string which, string expected)
        {
            // A single cable's ambient value is shown as read, 64.4 with no rounding. A missing or
            // empty ambient node gives 0.
            Assert.Equal(expected, Convert("QuickView.GetNodeTemperatures", Cable(58.2, 50.5, 66, ambient), which));
        }
    }
}
