/*
 * Checks how vessel data becomes what the Quick View shows. Some tests sign in fully against the
 * shared portal, and others call VesselService, Vessel, Sensor and MathService directly on objects
 * built in the test. Group builds a card group in which each vessel gets a serialized copy of one
 * CardSetting. The service then writes per-vessel values into those copies and group values into
 * the shared areas, and Shown reads a vessel's copy. Tests that edit portal vessels take a
 * snapshot of the whole vessels array and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Newtonsoft.Json;
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Models.QuickView;
using SymeVex.Models.Vessel;
using SymeVex.Services.Components;
using SymeVex.Services.Shared;
using Xamarin.Forms;
using Xunit;

namespace SymeVex.Tests
{
    // What a user sees of the vessels (VesselService, Vessel, the Quick View's filters): the rules below the Quick View page.
    [Collection("app")]
    public class VesselRulesTests
    {
        private readonly AppSession app;

        public VesselRulesTests(AppSession app) => this.app = app;

        private static VesselService Service()
        {
            DependencyService.Register<IConversionService, ConversionService>(); // as App.InitializeServices does
            return new VesselService();
        }

        // A card group as QuickViewViewModel.BuildVesselGroups makes it: each vessel gets a copy of the group's setting.
        private static QuickViewVesselGroup Group(IEnumerable<Area> areas, params Vessel[] vessels)
        {
            var setting = new CardSetting { HudDisplayValue = "Percent Full", Areas = areas.ToList() };
            foreach (var v in vessels)
            {
                // Null lists become empty, so vessels built without sensors or feed groups still
                // have lists to read.
                v.Sensors ??= new List<Sensor>();
                v.Feedgroups ??= new List<Feedgroup>();
                // The JSON round trip gives every vessel its own CardSetting and Area objects.
                // Without it, one vessel's values would overwrite another's and the group's.
                v.CardSetting = JsonConvert.DeserializeObject<CardSetting>(JsonConvert.SerializeObject(setting));
            }
            return new QuickViewVesselGroup { Vessels = vessels.ToList(), CardSettings = setting };
        }

        /// <summary>
        /// Looks up the vessel's own copy by Field. If no area has that field, Find returns null
        /// and the test fails with a NullReferenceException.
        /// </summary>
        private static string Shown(Vessel v, string field) => v.CardSetting.Areas.Find(a => a.Field == field).DisplayValue;

        [Theory]
        [InlineData("super", "super123", true)]   // SuperAdmin sees every vessel
        [InlineData("admin", "admin123", false)]  // others not one with an archived / cut-off sensor
        public void OnlySuperAdminSeesVesselsWithArchivedSensors(string user, string password, bool seesOldBin)
        {
            string screen = AppSession.After(app.Run(user, password, "tap Login"), "tap Login");

            Assert.Contains("Tank 1", screen);
            Assert.Equal(seesOldBin, screen.Contains("Old Bin"));
        }

        [Fact]
        public void VesselsLoadWithASensorWithoutNumbersNoPrimaryTruckAVolumeTruckOnACableAndANodeWithoutReadings()
        {
            JsonNode saved;
            // The deep copy lets finally restore the whole vessels array at once, undoing all four
            // edits below.
            lock (app.Data.Sync) saved = app.Data.Root["vessels"].DeepClone();
            JsonObject Vessel(string id) => app.Data.Find("vessels", "vesselId", id);
            string screen;
            try
            {
                screen = AppSession.After(app.Run("admin", "admin123", (Action)(() =>
                {
                    lock (app.Data.Sync)
                    {
                        // Bin 1A is left with no primary truck.
                        Vessel("v-bin-1a")["vesselTrucks"][0]["isPrimary"] = false;
                        // Bin 2 gains a second sensor whose only reading is not a number.
                        Vessel("v-bin-2")["sensors"].AsArray().Add(JsonNode.Parse("{\"sensorId\":\"s-bin-2-b\",\"sensorName\":\"SR-2002\",\"status\":\"Active\","
                            + "\"cutOffDttm\":\"2099-12-31T00:00:00Z\",\"sensorType\":{\"type\":\"Radar\"},\"readings\":[{\"ageHours\":1,\"value\":\"n/a\"}]}"));
                        // The grain vessel gets a single primary truck that measures volume rather
                        // than mass.
                        Vessel("v-grain-1")["vesselTrucks"] = JsonNode.Parse("[{\"isPrimary\":true,\"truck\":{\"truckName\":\"Truck 7\",\"usingMass\":false,"
                            + "\"capacityPerCompartment\":100,\"compartments\":4,\"capacityUnit\":\"bu\"}}]");
                        // This node has no readings, so the average comes only from the nodes that
                        // reported.
                        Vessel("v-grain-1")["sensors"][0]["nodes"].AsArray().Add(JsonNode.Parse("{\"nodeId\":\"gb1-n4\",\"nodeName\":\"Node 4\",\"shortNodeName\":\"N4\"}"));
                    }
                }), "tap Login"), "tap Login");
            }
            finally
            {
                lock (app.Data.Sync) app.Data.Root["vessels"] = saved;
            }

            // None of the four edits may produce a line beginning with "! ".
            Assert.DoesNotContain("\n! ", screen);
            Assert.Contains("Bin 1A", screen);
            Assert.Contains("Starter R...\n    47.6%", screen);          // Bin 2 from its one sensor with a number
            Assert.Contains("Avg\n  60 °F", screen);                     // the nodes that reported
        }

        [Fact]
        public void LatestReadingSkipsNonNumericValuesExceptOnTemperatureCables()
        {
            var now = DateTime.Now;
            var readings = new List<Reading>
            {
                new Reading { Value = "10", SentDttm = now.AddHours(-2) },
                new Reading { Value = "100%", SentDttm = now },
                new Reading { Value = "12.5", SentDttm = now.AddHours(-1) }
            };
            var service = Service();

            // "100%" is the newest reading but is not a number. With false, 12.5 (1 h old) is
            // chosen over 10 (2 h old). With true, the newest value is taken as it is.
            Assert.Equal("12.5", service.GetLatestReading(readings, false).Value);
            Assert.Equal("100%", service.GetLatestReading(readings, true).Value);
            // null comes back when no reading qualifies, whether none is numeric or the list is
            // empty.
            Assert.Null(service.GetLatestReading(new List<Reading> { new Reading { Value = "n/a" } }, false));
            Assert.Null(service.GetLatestReading(new List<Reading>(), false));
        }

        [Fact]
        public void MassVolumeAndHeightAreasAreConvertedToTheAreaUnitAndSummedForTheGroup()
        {
            // At 56 lb per bushel with T taken as 2000 lb, 1.4 T is 2800 lb and 2800 / 56 = 50 bu.
            // 0.7 T gives 25 bu, and the group sums to 75 bu.
            var material = new Material { MassUnit = "T", BushelValue = 56, BushelValueUnit = "lb" };
            var a = new Vessel { VesselName = "A", MaterialHeight = 2, Material = material,
                LastReading = new Reading { Mass = 1.4, MassUnit = "T", Volume = 100, VolumeUnit = "ft3", DistanceUnit = "ft" } };
            var b = new Vessel { VesselName = "B", MaterialHeight = 1, Material = material,
                LastReading = new Reading { Mass = 0.7, MassUnit = "T", Volume = 50, VolumeUnit = "ft3", DistanceUnit = "ft" } };
            var mass = new Area { Title = "Mass", Field = "lastReading.mass", Unit = "bu" };
            // Cubic feet to gallons: 100 × 7.48052 = 748.05, 50 gives 374.026, shown as 374.03,
            // and the group total 1122.078 is shown as 1122.08.
            var volume = new Area { Title = "Volume", Field = "lastReading.volume", Unit = "gal" };
            // Heights in feet are multiplied by 12: 2 ft is 24 in, 1 ft is 12 in, and the group
            // total is 36 in.
            var height = new Area { Title = "Material Height", Field = "materialHeight", Unit = "in" };
            var group = Group(new[] { mass, volume, height }, a, b);

            Service().GetDisplayValueForAreas(group);

            Assert.Equal(new[] { "50 bu", "25 bu", "75 bu" }, new[] { Shown(a, mass.Field), Shown(b, mass.Field), mass.DisplayValue });
            Assert.Equal(new[] { "748.05 gal", "374.03 gal", "1122.08 gal" }, new[] { Shown(a, volume.Field), Shown(b, volume.Field), volume.DisplayValue });
            Assert.Equal(new[] { "24 in", "12 in", "36 in" }, new[] { Shown(a, height.Field), Shown(b, height.Field), height.DisplayValue });
        }

        [Fact]
        public void FlagDateAndHeadcountAreasNameTheVesselsOfTheGroup()
        {
            var sent = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            var a = new Vessel { VesselName = "A", IsPrimary = true, Critical = true, LastReading = new Reading { SentDttm = sent },
                Feedgroups = new List<Feedgroup> { new Feedgroup { CurrentCount = 1200 } } };
            var b = new Vessel { VesselName = "B", IsRunning = true, LastReading = new Reading { SentDttm = sent } };
            var primary = new Area { Title = "Primary", Field = "isPrimary" };
            var running = new Area { Title = "Running", Field = "isRunning" };
            var critical = new Area { Title = "Critical", Field = "critical" };
            var last = new Area { Title = "Last Reading", Field = "lastReading.sentDttm" };
            var headcount = new Area { Title = "Headcount", Field = "headcount" };
            var group = Group(new[] { primary, running, critical, last, headcount }, a, b);

            Service().GetDisplayValueForAreas(group);

            // A flag area shows Yes or No per vessel. The group value names the vessels with the
            // flag set, each followed by ", ".
            Assert.Equal(("A, ", "Yes", "No"), (primary.DisplayValue, Shown(a, "isPrimary"), Shown(b, "isPrimary")));
            Assert.Equal(("B, ", "No", "Yes"), (running.DisplayValue, Shown(a, "isRunning"), Shown(b, "isRunning")));
            Assert.Equal(("A, ", "Yes", "No"), (critical.DisplayValue, Shown(a, "critical"), Shown(b, "critical")));
            string local = sent.ToLocalTime().ToString(System.Globalization.CultureInfo.InvariantCulture);
            // The group lists "name: local time, " for every vessel, formatted with the invariant
            // culture.
            Assert.Equal($"A: {local}, B: {local}, ", last.DisplayValue);
            Assert.Equal(local, Shown(b, last.Field));
            // The value comes from A's feed group CurrentCount, since B has only the empty list
            // that Group gave it.
            Assert.Equal("1200", headcount.DisplayValue);
        }

        [Theory]
        [InlineData("Truck A", "3.5 Truck A")]
        [InlineData("Truck B", "Mixed Value")]
        [InlineData(null, "Mixed Value")]                 // a vessel without trucks
        public void TruckAreasAddUpOnlyWhenTheGroupSharesItsPrimaryTruck(string secondTruck, string expected)
        {
            VesselTruck Primary(string name) => new VesselTruck { IsPrimary = true, Truck = new Truck { TruckName = name } };
            // 1.25 + 2.25 = 3.5, shown before the truck name when both primary trucks have the
            // same name. A different name, or no trucks at all, gives "Mixed Value".
            var a = new Vessel { VesselName = "A", TruckHeadspace = 1.25, VesselTrucks = new List<VesselTruck> { Primary("Truck A") } };
            var b = new Vessel { VesselName = "B", TruckHeadspace = 2.25, VesselTrucks = secondTruck == null ? null : new List<VesselTruck> { Primary(secondTruck) } };
            var truckspace = new Area { Title = "Truckspace", Field = "truckSpace" };

            Service().GetDisplayValueForAreas(Group(new[] { truckspace }, a, b));

            Assert.Equal(expected, truckspace.DisplayValue);
        }

        [Theory]
        [InlineData(true, true, "F", 212, 1, "100°C")]   // probe in °F, card in metric
        [InlineData(true, false, "C", 100, 1, "212°F")]  // probe in °C, card in °F
        [InlineData(false, true, "F", 68, 1, "20°C")]    // no probe: the first sensor's temperature
        [InlineData(false, false, "C", 100, 1, "212°F")]
        [InlineData(true, true, "F", 212, 2, "100°C")]   // a group of two: "Mix Value" on the group
        public void TemperatureAreaShowsTheProbeInTheCardsUnit(bool probe, bool metric, string unit, double temp, int vessels, string expected)
        {
            var area = new Area { Title = "Temperature", Field = "tempProbe" };
            // Builds the given number of vessels, each with one sensor carrying a single
            // temperature reading.
            var list = Enumerable.Range(0, vessels).Select(i => new Vessel
            {
                VesselName = "V" + i,
                Sensors = new List<Sensor> { new Sensor {
                    SensorType = new SensorType { Type = probe ? "Temperature Probe" : "Radar" },
                    Readings = new List<Reading> { new Reading { Temp = temp, TempUnit = unit } } } }
            }).ToArray();
            var group = Group(new[] { area }, list);
            // Set on the group and on each copy, because Group copied the setting before this
            // change.
            group.CardSettings.MetricUnit = metric;
            foreach (var v in list) v.CardSetting.MetricUnit = metric;

            Service().GetDisplayValueForAreas(group);

            Assert.All(list, v => Assert.Equal(expected, Shown(v, "tempProbe")));
            // The examples: 212 °F becomes (212 − 32) × 5 / 9 = 100 °C, and 68 °F becomes 20 °C.
            // With more than one vessel the group shows "Mix Value", which is a different text
            // from the truck area's "Mixed Value".
            Assert.Equal(vessels > 1 ? "Mix Value" : expected, area.DisplayValue);
        }

        [Fact]
        public void DailyConsumptionIsEachDaysDropInMassAndARefillCountsAsNone()
        {
            DateTime At(int day, int hour) => new DateTime(2026, 3, day, hour, 0, 0);
            var readings = new List<Reading> // newest first, as the app receives them
            {
                new Reading { SentDttm = At(2, 18), Mass = 8, ConsumedMass = 0.5 },
                new Reading { SentDttm = At(2, 6), Mass = 3, ConsumedMass = 0.25 },
                new Reading { SentDttm = At(1, 18), Mass = 5, ConsumedMass = 1 },
                new Reading { SentDttm = At(1, 6), Mass = 6.5, ConsumedMass = 0.75 }
            };
            var vessel = new Vessel();

            // "Daily" compares each day's masses. Day 2 rises from 3 to 8, which is a refill and
            // gives 0, while day 1 falls from 6.5 to 5 and gives 1.5. "All Readings" sums
            // ConsumedMass per day instead: 0.75 for day 2 and 1.75 for day 1. Both results are
            // dated at midnight.
            var daily = Vessel.CalculateDailyConsumptions(vessel, readings, "Daily");
            var all = Vessel.CalculateDailyConsumptions(vessel, readings, "All Readings");

            Assert.Equal(new[] { (At(2, 0), 0d), (At(1, 0), 1.5) }, daily.Select(r => (r.SentDttm, r.ConsumedMass)));
            Assert.Equal(new[] { (At(2, 0), 0.75), (At(1, 0), 1.75) }, all.Select(r => (r.SentDttm, r.ConsumedMass)));
            Assert.Equal(1.75, vessel.MaxConsumption);     // the largest of the last call's results
        }

        [Fact]
        public void CableChartBoundsAreTheHighestAndLowestTemperatureByValue()
        {
            var cable = new Sensor { Readings = new[] { "9.5", "85", "10.2" }.Select(v => new Reading { Value = v }).ToList() };

            cable.SetMaxMinTemperature(false);

            // Compared as numbers. As strings, "9.5" would be the largest and "10.2" the smallest.
            Assert.Equal((85d, 9.5), (cable.ChartMaxValue, cable.ChartMinValue));
        }

        [Fact]
        public void VesselShapeGivesVolumeAtADistanceAndTheDistanceOfAVolume()
        {
            // A feed bin: 10 ft wide, 2 ft openings, 45° cones (4 ft each), 10 ft wall: 18 ft from the sensor to the bottom.
            var math = new MathService(null, new ConversionService());
            // Each cone narrows from a radius of 5 to a radius of 1 over 4 ft at 45°, so the depth
            // is 4 + 10 + 4 = 18 ft.
            var bin = new Vessel { VesselType = "Feed Bin", Diameter = 10, TopOpening = 2, BottomOpening = 2, TopConeAngle = 45, BottomConeAngle = 45, StraightWall = 10 };
            math.GetVesselCalculation(bin);
            double Cone(double r1, double r2, double h) => Math.PI / 3 * (r1 * r1 + r1 * r2 + r2 * r2) * h;
            var water = new Material { Density = 1, DensityUnit = "lb/ft3" };   // a pound is a cubic foot

            // A distance of 3 ft leaves the full bottom cone, the 10 ft wall, and a 1 ft slice of
            // the top cone narrowing from radius 5 to radius 4.
            Assert.Equal(Cone(1, 5, 4) + Math.PI * 25 * 10 + Cone(5, 4, 1), math.CalculateVesselVolume(3, bin), 6);   // 1 ft into the top cone
            Assert.Equal(0, math.CalculateDistance(math.MaxVolume + 1, bin, water, "lb", false, true));          // full: no distance left
            Assert.Equal(Math.PI / 4, math.CalculateChuteWidthLengthAngle(10, 2, 4), 6);                        // chute walls at 45°

            var silo = new Vessel { VesselType = "Vertical Cylinder", Diameter = 30, StraightWall = 10 };      // 7 ft³ per 0.01 ft
            math.GetVesselCalculation(silo);
            // 3.496 falls between 0.01 ft steps, yet the distance comes back as 3.5 to six places,
            // so CalculateDistance answers on a 0.01 ft grid.
            Assert.Equal(3.5, math.CalculateDistance(math.CalculateVesselVolume(3.496, silo), silo, water, "lb", false, true), 6);
        }

        [Theory]
        [InlineData("Feed Bin", "VerticalCylindricalConeTopBottom.png", "VerticalCylindricalConeTopBottom_RedAlert.png")]
        [InlineData("Rectangular Chute Bottom", "RectangularChuteBottom.png", "RectangularChuteBottom_RedAlert.png")]
        [InlineData("Vertical Tank", "", "")]
        public void VesselPictureIsNamedAfterItsTypeAndTanksHaveNone(string type, string image, string redAlert)
        {
            var vessel = new Vessel { VesselType = type };

            // A type with no picture, here Vertical Tank, gives empty strings for both images.
            Assert.Equal((image, redAlert), (vessel.ImageSource, vessel.RedAlertImageSource));
        }
    }
}
