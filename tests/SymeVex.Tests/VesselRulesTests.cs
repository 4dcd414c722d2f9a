using System;
using System.Collections.Generic;
using System.Linq;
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
                v.Sensors ??= new List<Sensor>();
                v.Feedgroups ??= new List<Feedgroup>();
                v.CardSetting = JsonConvert.DeserializeObject<CardSetting>(JsonConvert.SerializeObject(setting));
            }
            return new QuickViewVesselGroup { Vessels = vessels.ToList(), CardSettings = setting };
        }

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

            Assert.Equal("12.5", service.GetLatestReading(readings, false).Value);
            Assert.Equal("100%", service.GetLatestReading(readings, true).Value);
            Assert.Null(service.GetLatestReading(new List<Reading> { new Reading { Value = "n/a" } }, false));
            Assert.Null(service.GetLatestReading(new List<Reading>(), false));
        }

        [Fact]
        public void MassVolumeAndHeightAreasAreConvertedToTheAreaUnitAndSummedForTheGroup()
        {
            var material = new Material { MassUnit = "T", BushelValue = 56, BushelValueUnit = "lb" };
            var a = new Vessel { VesselName = "A", MaterialHeight = 2, Material = material,
                LastReading = new Reading { Mass = 1.4, MassUnit = "T", Volume = 100, VolumeUnit = "ft3", DistanceUnit = "ft" } };
            var b = new Vessel { VesselName = "B", MaterialHeight = 1, Material = material,
                LastReading = new Reading { Mass = 0.7, MassUnit = "T", Volume = 50, VolumeUnit = "ft3", DistanceUnit = "ft" } };
            var mass = new Area { Title = "Mass", Field = "lastReading.mass", Unit = "bu" };
            var volume = new Area { Title = "Volume", Field = "lastReading.volume", Unit = "gal" };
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

            Assert.Equal(("A, ", "Yes", "No"), (primary.DisplayValue, Shown(a, "isPrimary"), Shown(b, "isPrimary")));
            Assert.Equal(("B, ", "No", "Yes"), (running.DisplayValue, Shown(a, "isRunning"), Shown(b, "isRunning")));
            Assert.Equal(("A, ", "Yes", "No"), (critical.DisplayValue, Shown(a, "critical"), Shown(b, "critical")));
            string local = sent.ToLocalTime().ToString(System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal($"A: {local}, B: {local}, ", last.DisplayValue);
            Assert.Equal(local, Shown(b, last.Field));
            Assert.Equal("1200", headcount.DisplayValue);
        }

        [Theory]
        [InlineData("Truck A", "3.5 Truck A")]
        [InlineData("Truck B", "Mixed Value")]
        public void TruckAreasAddUpOnlyWhenTheGroupSharesItsPrimaryTruck(string secondTruck, string expected)
        {
            VesselTruck Primary(string name) => new VesselTruck { IsPrimary = true, Truck = new Truck { TruckName = name } };
            var a = new Vessel { VesselName = "A", TruckHeadspace = 1.25, VesselTrucks = new List<VesselTruck> { Primary("Truck A") } };
            var b = new Vessel { VesselName = "B", TruckHeadspace = 2.25, VesselTrucks = new List<VesselTruck> { Primary(secondTruck) } };
            var truckspace = new Area { Title = "Truckspace", Field = "truckSpace" };

            Service().GetDisplayValueForAreas(Group(new[] { truckspace }, a, b));

            Assert.Equal(expected, truckspace.DisplayValue);
        }

        [Theory]
        [InlineData(true, true, "F", 212, 1, "100°C")]   // probe in °F, card in metric
        [InlineData(true, false, "C", 100, 1, "212°F")]  // probe in °C, card in °F
        [InlineData(false, true, "F", 68, 1, "20°C")]    // no probe: the first sensor's temperature
        [InlineData(true, true, "F", 212, 2, "100°C")]   // a group of two: "Mix Value" on the group
        public void TemperatureAreaShowsTheProbeInTheCardsUnit(bool probe, bool metric, string unit, double temp, int vessels, string expected)
        {
            var area = new Area { Title = "Temperature", Field = "tempProbe" };
            var list = Enumerable.Range(0, vessels).Select(i => new Vessel
            {
                VesselName = "V" + i,
                Sensors = new List<Sensor> { new Sensor {
                    SensorType = new SensorType { Type = probe ? "Temperature Probe" : "Radar" },
                    Readings = new List<Reading> { new Reading { Temp = temp, TempUnit = unit } } } }
            }).ToArray();
            var group = Group(new[] { area }, list);
            group.CardSettings.MetricUnit = metric;
            foreach (var v in list) v.CardSetting.MetricUnit = metric;

            Service().GetDisplayValueForAreas(group);

            Assert.All(list, v => Assert.Equal(expected, Shown(v, "tempProbe")));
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

            Assert.Equal((85d, 9.5), (cable.ChartMaxValue, cable.ChartMinValue));
        }

        [Theory]
        [InlineData("Feed Bin", "VerticalCylindricalConeTopBottom.png", "VerticalCylindricalConeTopBottom_RedAlert.png")]
        [InlineData("Rectangular Chute Bottom", "RectangularChuteBottom.png", "RectangularChuteBottom_RedAlert.png")]
        [InlineData("Vertical Tank", "", "")]
        public void VesselPictureIsNamedAfterItsTypeAndTanksHaveNone(string type, string image, string redAlert)
        {
            var vessel = new Vessel { VesselType = type };

            Assert.Equal((image, redAlert), (vessel.ImageSource, vessel.RedAlertImageSource));
        }
    }
}
