/*
 * Walks one admin session through two detail pages: Bin 2's, with its level, consumption and
 * temperature probe charts and their pickers, and Grain Bin 1's, with its temperature cable
 * readings, gauge and node chart. Level charts are expected to have a fixed 14 points. The daily
 * consumption chart has one point per local day that has readings, so that count comes from
 * ReadingDays, which accepts the count at either the run's start or its end.
 */
using Xunit;

namespace SymeVex.Tests
{
    [Collection("app")]
    public class CardDetailsTests
    {
        private readonly AppSession app;

        public CardDetailsTests(AppSession app) => this.app = app;

        [Fact]
        public void DetailsShowChartsPickersTempCableGaugesAndGoBackCloses()
        {
            // This is taken before Run so that ReadingDays can compare the count at the start with
            // the count now, in case midnight passes during the session.
            DateTime start = DateTime.UtcNow;
            // Go Back returns to the Quick View before the fourth card's chevron opens the second
            // detail page. The numbers after pick and expand select which picker or expander is
            // meant.
            string output = app.Run("admin", "admin123", "tap Login",
                "tap chevron-right #3", "expand Chart", "pick 1 Distance", "tap Consumption Chart", "pick 2 All Readings", "pick 1 Mass",
                "expand Temperature Probe Chart", "tap Go Back",
                "tap chevron-right #4", "expand expander");

            string bin2 = AppSession.After(output, "tap chevron-right #3");
            Assert.Contains("[Go Back]", bin2);
            Assert.Contains("Bin 2\n  North Farm Barns", bin2);
            Assert.Matches(@"Bin 2: .*\(14 points\)", AppSession.After(output, "expand Chart"));
            string distance = AppSession.After(output, "pick 1 Distance");
            Assert.Contains("Distance - Feet", distance);
            // The starred item is the one selected, so Distance has replaced Mass on the level
            // chart's picker.
            Assert.Contains("Mass | *Distance*", distance);
            Assert.Matches($@"Daily-Tons[\s\S]*Bin 2: .*\({app.ReadingDays("s-bin-2", start)} points\)", AppSession.After(output, "tap Consumption Chart"));
            Assert.Contains("All Readings-Tons", AppSession.After(output, "pick 2 All Readings"));
            // Picking Mass again brings back the 14-point level series.
            Assert.Matches(@"\*Mass\* \| Distance[\s\S]*Bin 2: .*\(14 points\)", AppSession.After(output, "pick 1 Mass"));
            string probe = AppSession.After(output, "expand Temperature Probe Chart");
            Assert.Contains("Temperature in °F", probe);
            // [\s\S]* matches across line breaks, so the probe chart may come any number of lines
            // below its heading.
            Assert.Matches(@"- Temperature Probe Chart[\s\S]*chart:\s+Bin 2: .*\(14 points\)", probe);
            Assert.Contains("=== Quick View ===", AppSession.After(output, "tap Go Back"));

            string cable = AppSession.After(output, "tap chevron-right #4");
            Assert.Contains("Grain Bin 1 cable", cable);
            // The ambient node's 65.8 is shown unrounded here, while the Quick View card rounds
            // the cables' ambient mean and shows 66 °F for the same vessel.
            Assert.Contains("Amb\n    65.8 °F\n    Min\n    55.8 °F\n    Avg\n    60.2 °F\n    Max\n    65.8 °F", cable);
            // The gauge's needle value, 55.8, matches the Min shown above it, and a single band
            // covers the whole 0..150 scale.
            Assert.Contains("gauge 0..150: 55.8 \"55.8\"; ranges 0-150\n    N1", cable);
            // The node chart under the expander has 7 points, half the 14 points of the level
            // charts.
            Assert.Matches(@"N3: .*\(7 points\)", AppSession.After(output, "expand expander"));
        }
    }
}
