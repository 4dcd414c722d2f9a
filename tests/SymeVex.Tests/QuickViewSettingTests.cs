/*
 * Tests the Update QuickView Settings page, opened by tapping an area label on a card, and what it
 * saves to the portal. The first test saves the area, unit, HUD and temperature limits, checks the
 * card and the stored setting, then reopens the page to read them back and reset them. The second
 * test makes the save fail by clearing the portal's access tokens between commands.
 */
using System.Text.Json.Nodes;
using Portal;
using Xunit;

namespace SymeVex.Tests
{
    [Collection("app")]
    public class QuickViewSettingTests
    {
        private readonly AppSession app;

        public QuickViewSettingTests(AppSession app) => this.app = app;

        // Runs the body on the farmer's settings without a saved one for Bin 2 (default areas: Mass, Volume, ...), then puts them back.
        private void WithFarmerSettings(Action body)
        {
            // Every stored setting for group v-bin-2 is removed, whatever its user, so the page
            // opens on defaults. The whole array is cloned first, and the finally block puts that
            // clone back, which also drops any setting the body saved.
            JsonNode saved;
            lock (app.Data.Sync)
            {
                saved = app.Data.Root["quickViewSettings"].DeepClone();
                var list = app.Data.Root["quickViewSettings"].AsArray();
                // ToList copies the matches first, because removing items from the JsonArray while
                // enumerating it would break the enumeration.
                foreach (JsonObject s in list.OfType<JsonObject>().Where(s => PortalData.Str(s, "groupId") == "v-bin-2").ToList()) list.Remove(s);
            }
            try { body(); }
            finally { lock (app.Data.Sync) app.Data.Root["quickViewSettings"] = saved; }
        }

        [Fact]
        public void UpdateSavesAreasHudAndTempLimitsShowsThemOnTheCardAndReadsThemBack()
        {
            WithFarmerSettings(() =>
            {
                // The script picks Volume for area 1 (picker 1), gal as its unit (picker 2) and
                // Mass for the HUD (picker 8). It then turns on toggle 3 and enters 90 and then 95
                // into input 2's neighbour limits: high critical is 90, and high is 95 and later
                // 80.
                string output = app.Run("farmer", "farmer123", "tap Login", "tap Volume",
                    "pick 1 Volume", "pick 2 gal", "pick 8 Mass", "toggle 3", "set 1 90", "set 2 95", "set 2 80", "tap Update");

                string error = AppSession.After(output, "set 2 95");
                // High 95 above high critical 90 shows the error and disables Update. Setting it
                // to 80 clears both.
                Assert.Contains("input #2 HighInput: 95\nValue can't be higher than high critical temp", error);
                Assert.Contains("[Update] (disabled)", error);
                Assert.DoesNotContain("Value can't", AppSession.After(output, "set 2 80"));
                // The area keeps the same reading in both units: 214.2 ft3 × 7.48052 gal per ft3 ≈
                // 1602.33 gal.
                Assert.Contains("Bin 2\n  Starter R...\n    5.2T\n  Volume\n  1602.33 gal\n  Volume\n  214.2 ft3", AppSession.After(output, "tap Update"));
                JsonObject setting;
                lock (app.Data.Sync)
                    setting = app.Data.List("quickViewSettings").Single(s => PortalData.Str(s, "userId") == "user-farmer" && PortalData.Str(s, "groupId") == "v-bin-2");
                // area1 is stored as the reading path "lastReading.volume" with its unit next to
                // it. The two limits come out as 80 for highTemp and 90 for highCriticalTemp.
                Assert.Equal("lastReading.volume|gal|Mass|True|80|90", string.Join("|", PortalData.Str(setting, "area1"), PortalData.Str(setting, "area1Unit"),
                    PortalData.Str(setting, "vesselHudDisplay"), PortalData.Bool(setting, "usingHighTemp"), PortalData.Num(setting, "highTemp"), PortalData.Num(setting, "highCriticalTemp")));

                // A new session reopens the page, which shows the saved setting loaded from the
                // portal.
                output = app.Run("farmer", "farmer123", "tap Login", "tap Volume", "tap Set Default");
                string readBack = AppSession.After(output, "tap Volume");
                Assert.Contains("\"Select Top Left Display Field\"", readBack);
                Assert.Contains("selected: Volume\nUnit\npicker #2 \"Select Unit\": ft3 | yd3 | in3 | *gal*", readBack);
                Assert.Contains("Percent Full | *Mass* |", readBack);
                Assert.Contains("input #1 HighCriticalInput: 90\nHigh Temp (Above)\ninput #2 HighInput: 80", readBack);
                string reset = AppSession.After(output, "tap Set Default");
                // Set Default goes back to Mass in T with Percent Full as the HUD, and hides the
                // temperature inputs.
                Assert.Contains("selected: Mass\nUnit\npicker #2 \"Select Unit\": *T* | lb | oz", reset);
                Assert.Contains("*Percent Full* |", reset);
                Assert.DoesNotContain("HighInput", reset);
            });
        }

        [Fact]
        public void FailedSaveClosesTheSettingsWithoutBreakingTheQuickView()
        {
            WithFarmerSettings(() =>
            {
                // The Action runs after the page has opened and before Update, so the save is
                // refused for lack of a valid token. The app then returns to Login without
                // printing an exception.
                string output = app.Run("farmer", "farmer123", "tap Login", "tap Volume", (Action)(() => app.Data.AccessTokens.Clear()), "tap Update");

                string screen = AppSession.After(output, "tap Update");
                Assert.DoesNotContain("Exception", screen);
                Assert.Contains("=== Login ===", screen);
            });
        }
    }
}
