/*
 * End-to-end tests of the Quick View screen, run through AppSession against the in-process portal,
 * mostly as the admin. They cover loading and refresh, filters and sort, group charts and their
 * pickers, a single average series for bins with several sensors, per-card push readings, and the
 * buttons that open other pages. Several tests change the portal's JSON from Action steps between
 * commands or before login, then restore it after the run. The chart point counts rely on
 * ReadingDays, as in the card details test.
 */
using System.Text.Json.Nodes;
using Xunit;

namespace SymeVex.Tests
{
    [Collection("app")]
    public class QuickViewTests
    {
        private readonly AppSession app;

        public QuickViewTests(AppSession app) => this.app = app;

        [Fact]
        public void LoadShowsSitesGroupsAndCardsWithHudAreasTankAndTemperaturesAndPullToRefreshReloads()
        {
            // The Action renames the tank after login and before "refresh", so "Tank One" can only
            // appear if pull-to-refresh loads the data again.
            JsonObject tank = app.Data.Find("vessels", "vesselId", "v-tank-1");
            string output = app.Run("admin", "admin123", "tap Login", (Action)(() => tank["vesselName"] = "Tank One"), "refresh");
            // The name is put back after the run, so the other tests see "Tank 1".
            tank["vesselName"] = "Tank 1";
            string screen = AppSession.After(output, "tap Login");
            Assert.Contains("Tank One", AppSession.After(output, "refresh"));

            foreach (string site in new[] { "Heartland Yard", "North Farm Barns", "South Farm Grain" })
                Assert.Contains("\n" + site + "\n", screen);
            Assert.Contains("Barn 1 Bins", screen);                                    // two vessels, one group
            Assert.Contains("68.5%", screen);                                          // HUD (Percent Full)
            // The card shows its four areas in order, each label followed by its value and unit.
            Assert.Contains("Mass\n  13.49 T\n  Volume\n  540 ft3\n  Headspace (M)", screen);   // four areas
            Assert.Contains("Current\n  641\n  gal", screen);                          // tank info
            // The tank gauge's bands run 0-10, 10-25 and 25-100 on a 0..100 scale, with the needle
            // at 64.1.
            Assert.Contains("gauge 0..100: 64.1; ranges 0-10 10-25 25-100", screen);    // tank gauge bands
            Assert.Contains("gauge -40..140: 41", screen);                             // temperature probe
            Assert.Contains("Amb\n  66 °F\n  Min\n  55.8 °F", screen);                 // temperature cable
        }

        [Fact]
        public void FiltersNarrowSortOrdersAndResetRestoresAllCards()
        {
            // Each pick narrows the list further: North Farm Barns, then Grower Ration, then
            // Critical. Reset clears all three filters before the sort is applied.
            string output = app.Run("admin", "admin123", "tap Login",
                "tap filterSiteButton", "pick North Farm Barns",
                "tap filterMaterialButton", "pick Grower Ration",
                "tap filterStatusButton", "pick Critical",
                "tap Reset",
                "tap sortButton", "pick Descending");

            string site = AppSession.After(output, "pick North Farm Barns");
            Assert.DoesNotContain("Heartland Yard", site);
            Assert.Contains("Bin 2", site);
            string material = AppSession.After(output, "pick Grower Ration");
            Assert.DoesNotContain("Bin 2", material);
            Assert.Contains("Bin 1A", material);
            string status = AppSession.After(output, "pick Critical");
            Assert.DoesNotContain("Bin 1A", status);
            Assert.Contains("Bin 1B", status);
            string reset = AppSession.After(output, "tap Reset");
            Assert.Contains("Tank 1", reset);
            Assert.Contains("Grain Bin 1", reset);
            // After Reset, ascending order puts the group "Barn 1 Bins" before Bin 2. The indented
            // "\n  Bin 2\n" matches only the card name line.
            Assert.True(reset.IndexOf("Barn 1 Bins") < reset.IndexOf("\n  Bin 2\n"), reset);
            string sorted = AppSession.After(output, "pick Descending");
            Assert.True(sorted.IndexOf("\n  Bin 2\n") < sorted.IndexOf("Barn 1 Bins"), sorted);
            // Descending reverses both the groups and the bins inside Barn 1 Bins, so 1B comes
            // before 1A.
            Assert.True(sorted.IndexOf("Bin 1B") < sorted.IndexOf("Bin 1A"), sorted);
        }

        [Fact]
        public void GroupChartsShowLastSevenDaysAndPickersSwitchSeries()
        {
            // Tank first (its list becomes [Volume]); the consumption chart is opened before the level chart.
            DateTime start = DateTime.UtcNow;
            // "#2" means the second button with that label. The consumption chart is opened before
            // the level chart.
            string output = app.Run("admin", "admin123", "tap Login",
                "expand Chart", "tap Consumption Chart #2", "tap Chart #2", "pick 2 Distance", "pick 3 All Readings");

            string tank = AppSession.After(output, "expand Chart");
            Assert.Contains("picker #1 \"Pick Chart Type\": *Volume*", tank);
            Assert.Matches(@"Tank 1: .*\(14 points\)", tank);
            string consumption = AppSession.After(output, "tap Consumption Chart #2");
            Assert.Contains("Daily-Tons", consumption);
            // The daily consumption series has one point per local day with readings, so its count
            // comes from ReadingDays rather than a fixed 14.
            Assert.Matches($@"Bin 1A Consumption: .*\({app.ReadingDays("s-bin-1a", start)} points\)", consumption);
            string level = AppSession.After(output, "tap Chart #2");
            Assert.Contains("Mass - Tons", level);
            // The level chart carries Bin 1B's 14-point series as well as Bin 1A's.
            Assert.Matches(@"Bin 1B: .*\(14 points\)", level);
            string distance = AppSession.After(output, "pick 2 Distance");
            Assert.Contains("Distance - Feet", distance);
            Assert.Contains("Mass | *Distance*", distance);
            string allReadings = AppSession.After(output, "pick 3 All Readings");
            Assert.Contains("All Readings-Tons", allReadings);
            // The starred item shows that All Readings replaced Daily, and the title becomes "All
            // Readings-Tons".
            Assert.Contains("Daily | *All Readings*", allReadings);
        }

        [Fact]
        public void BinsWithSeveralSensorsChartOneAverageOverTheSensorsThatHaveEachReading()
        {
            // Bin 1A: a second sensor 2 T above the first, a third 4 T above with only the 10 newest readings;
            // Bin 1B: two sensors that last reported 8 days ago.
            JsonNode saved;
            // The whole vessels array is cloned so that the finally block can undo all four sensor
            // changes at once.
            lock (app.Data.Sync) saved = app.Data.Root["vessels"].DeepClone();
            JsonArray Sensors(string vesselId) => app.Data.Find("vessels", "vesselId", vesselId)["sensors"].AsArray();
            // Copy keeps the first `readings` readings of the sensor under a new id and shifts
            // each one's mass and ageHours. For example, addHours 192 (8 × 24) moves every reading
            // eight days older.
            JsonObject Copy(JsonNode sensor, string id, double addMass, int readings, double addHours)
            {
                var copy = sensor.DeepClone().AsObject();
                copy["sensorId"] = id;
                copy["readings"] = new JsonArray(copy["readings"].AsArray().Take(readings).Select(r => r.DeepClone()).ToArray());
                foreach (var r in copy["readings"].AsArray())
                    (r["mass"], r["ageHours"]) = ((double)r["mass"] + addMass, (double)r["ageHours"] + addHours);
                return copy;
            }
            string output;
            try
            {
                // The Action comes before "tap Login", so the app loads the changed data the first
                // time it fetches.
                output = app.Run("admin", "admin123", (Action)(() =>
                {
                    lock (app.Data.Sync)
                    {
                        JsonNode a = Sensors("v-bin-1a")[0], b = Sensors("v-bin-1b")[0];
                        Sensors("v-bin-1a").Add(Copy(a, "s-bin-1a-2", 2, 14, 0));
                        Sensors("v-bin-1a").Add(Copy(a, "s-bin-1a-3", 4, 10, 0));
                        // Bin 1B's own sensor is replaced with a copy under the same id, so that
                        // its original readings are also 8 days old.
                        Sensors("v-bin-1b")[0] = Copy(b, "s-bin-1b", 0, 14, 192);
                        Sensors("v-bin-1b").Add(Copy(b, "s-bin-1b-2", 0, 14, 192));
                    }
                }), "tap Login", "tap chevron-right #2", "tap Consumption Chart #1", "tap Go Back", "tap Chart #2", "tap Consumption Chart #2");
            }
            finally
            {
                lock (app.Data.Sync) app.Data.Root["vessels"] = saved;
            }

            Assert.DoesNotContain("\n! ", output);
            string card = AppSession.After(output, "tap Consumption Chart #1");   // before any group chart: no average yet
            // The card's own chart has exactly one "Bin 1A Avg" series; opening it before any
            // group chart shows the average does not depend on a group chart having run.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(card, @"Bin 1A Avg: .*points\)"));
            string level = AppSession.After(output, "tap Chart #2");
            // The average runs from 12.27 at the first point to 7.3 at the last. The last point
            // still appears even though the third sensor, which has only 10 readings, has no
            // reading there.
            Assert.Matches(@"Bin 1A Avg: [^=]*=12\.27, .*=7\.3 \(14 points\)", level);    // the last point too; the third sensor left out of it
            // The legend holds only Bin 1A Avg, because every Bin 1B reading falls outside the
            // 7-day window.
            Assert.Contains("legend: Bin 1A Avg\n", level);                               // Bin 1B has nothing in the last 7 days
            Assert.Contains("Bin 1A Avg Consumption: ", AppSession.After(output, "tap Consumption Chart #2"));
        }

        [Fact]
        public void CardPushReadingAsksThenSendsOneRequestPerSensorGateway()
        {
            int before;
            lock (app.Data.Sync) before = app.Data.ReadingRequests.Count;

            // The first tap is answered No. After matches the last occurrence, so the checks below
            // see the second tap, which is answered Yes.
            string output = app.Run("admin", "admin123", "tap Login",
                "tap SinglePushReadingBtn #2", "alert No", "tap SinglePushReadingBtn #2", "alert Yes");

            Assert.Contains("alert: Notification: Request readings? [Yes] [No]", AppSession.After(output, "tap SinglePushReadingBtn #2"));
            Assert.Contains("New readings request sent.", AppSession.After(output, "alert Yes"));
            JsonArray batch;
            lock (app.Data.Sync)
            {
                Assert.Equal(before + 1, app.Data.ReadingRequests.Count);   // "No" sent nothing
                batch = app.Data.ReadingRequests[^1].Requests;
            }
            // One request per sensor gateway: Digi for Bin 1A and RemoteIt for Bin 1B.
            Assert.Equal(2, batch.Count);                                   // Bin 1A via Digi, Bin 1B via RemoteIt
            string json = batch.ToJsonString();
            Assert.Contains("\"DigiSensorName\":\"SR-1001\"", json);
            Assert.Contains("\"RemoteItId\":\"80:00:00:00:01:0A:00:01\"", json);

            // A group whose sensor has no gateway id: "not supported", and nothing is sent.
            JsonObject gateway = app.Data.Find("vessels", "vesselId", "v-tank-1")["sensors"][0]["gateway"].AsObject();
            // The tank's RemoteIt id is saved, then removed after login, and "refresh" reloads the
            // data so that card #1 has no gateway id.
            string remoteItId = (string)gateway["remoteItDeviceId"];
            try
            {
                output = app.Run("admin", "admin123", "tap Login", (Action)(() => gateway.Remove("remoteItDeviceId")), "refresh",
                    "tap SinglePushReadingBtn #1", "alert Yes");
            }
            finally
            {
                // The id is restored even if Run throws, so later tests still see the tank's
                // gateway.
                gateway["remoteItDeviceId"] = remoteItId;
            }
            Assert.Contains("New readings request is not supported", AppSession.After(output, "alert Yes"));
            // The count is still the one reached by the first run's single batch, so the
            // unsupported request sent nothing.
            lock (app.Data.Sync) Assert.Equal(before + 1, app.Data.ReadingRequests.Count);
        }

        [Fact]
        public void CardAndToolbarOpenSettingsDetailsPushReadingsAndNotificationsAndBellShowsUnreadCount()
        {
            // Each page opened from a card or the toolbar is closed again with Cancel or Go Back
            // before the next one is opened.
            string output = app.Run("admin", "admin123", "tap Login",
                "tap Mass", "tap Cancel", "tap chevron-right #2", "tap Go Back",
                "tap cloud-download", "tap Cancel", "tap bell");

            JsonNode root = app.Data.Root;
            int unread;
            lock (app.Data.Sync)
                unread = root["userNotifications"].AsArray().Count(un => (string)un["userId"] == "user-admin" && !(bool)un["isRead"]
                    && root["notifications"].AsArray().Any(n => (string)n["notificationId"] == (string)un["notificationId"] && (string)n["accountId"] == "acct-heartland"));
            Assert.Contains("toolbar: [cloud-download] [bell (" + unread + ")]", AppSession.After(output, "tap Login"));
            Assert.Contains("=== Update QuickView Settings ===", AppSession.After(output, "tap Mass"));
            string details = AppSession.After(output, "tap chevron-right #2");
            Assert.Contains("[Go Back]", details);
            Assert.Contains("Bin 1B\n  North Farm Barns", details);
            Assert.Contains("=== Quick View ===", AppSession.After(output, "tap Go Back"));
            Assert.Contains("=== Push Readings ===", AppSession.After(output, "tap cloud-download"));
            // The bell opens the notifications grid, with Message and Date columns.
            Assert.Contains("grid: Message | Date", AppSession.After(output, "tap bell"));
        }
    }
}
