/*
 * Backs a quick-view screen of vessels grouped by site. It loads sites, vessels, materials and
 * saved per-group card settings from injected services, then groups vessels by their Group, or
 * singly, under each site. LoadData fetches everything, builds the site groups, fetches
 * temperature-cable readings for vessels with those sensors, and then builds the groups again.
 * ApplyCurrentFilters and ResetFilterCommand rebuild the same structure from a filtered or full
 * vessel list, so VesselGroupsBySites is always replaced rather than edited. Chart data is
 * computed per group on demand, and card settings that arrive through MessagingCenter are copied
 * onto matching groups and their vessels.
 */
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Models.QuickView;
using SymeVex.Models.Vessel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using DependencyService = Xamarin.Forms.DependencyService;

namespace SymeVex.ViewModels
{
    /// <summary>
    /// View model whose bound output is VesselGroupsBySites; Vessels and Sites keep the last full
    /// load, and filters and resets start from them.
    /// </summary>
    public class QuickViewViewModel : BaseViewModel
    {
        /// <summary>
        /// Together with _isGettingTempCableReadings this acts as a reentry guard for LoadData; the
        /// second flag stays true while temperature-cable readings are fetched, after this one has
        /// cleared.
        /// </summary>
        private bool _isLoading = false;
        private readonly IVesselService _vesselService;
        private readonly ISiteService _siteService;
        private readonly IMaterialService _materialService;
        private IConversionService _convertService;
        private readonly IAuthService _authService;
        private bool _isGettingTempCableReadings = false;
        public bool IsRefreshing { get => false; set { } }
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged();
            }
        }
        readonly IStatePersistentService _statePersistentService;
        public bool IsGettingTempCableReadings
        {
            get => _isGettingTempCableReadings;
            set
            {
                _isGettingTempCableReadings = value;
                OnPropertyChanged();
            }

        }

        public ObservableCollection<VesselGroupsBySite> VesselGroupsBySites { get; set; }
        /// <summary>
        /// Full vessel list from the last successful load; ApplyCurrentFilters and
        /// ResetFilterCommand always start from it, not from what is currently shown.
        /// </summary>
        public List<Vessel> Vessels { get; set; }
        public List<Vessel> VesselsWithTempCable { get; set; }
        /// <summary>
        /// After loading, an "All Sites/Farms" entry that sets only SiteName is prepended at index
        /// 0.
        /// </summary>
        public List<Site> Sites { get; set; }
        /// <summary>
        /// After loading, an "All Materials/Rations" entry is prepended at index 0; the list stays
        /// null if the service returned null.
        /// </summary>
        public List<Material> Materials { get; set; }
        /// <summary>
        /// Saved per-group card settings, matched by GroupId in BuildVesselGroups to override the
        /// defaults; may be null or empty.
        /// </summary>
        public List<QuickViewCardSettings> QuickViewCardSettings { get; set; }
        public List<string> Status { get; set; }
        public List<string> SortTypes { get; set; }
        /// <summary>
        /// Filter choices read by ApplyCurrentFilters; its SiteId, MaterialId and Status strings
        /// are tested for the "All ..." text, which means no filtering on that field.
        /// </summary>
        public QuickViewFilter QuickViewFilter { get; set; }
        public ICommand LoadDataCommand { get; set; }
        public ICommand ResetFilterCommand { get; set; }

        /// <summary>
        /// Services are resolved through Xamarin.Forms DependencyService, so their registrations
        /// must exist before this constructor runs.
        /// </summary>
        public QuickViewViewModel()
        {
            _vesselService = DependencyService.Get<IVesselService>();
            _siteService = DependencyService.Get<ISiteService>();
            _materialService = DependencyService.Get<IMaterialService>();
            _convertService = DependencyService.Get<IConversionService>();
            _authService = DependencyService.Get<IAuthService>();
            _statePersistentService = DependencyService.Get<IStatePersistentService>();

            Status = new List<string> { "All Status", "Normal", "Critical" };
            SortTypes = new List<string> { "Ascending", "Descending" };
            QuickViewFilter = new QuickViewFilter();
            IsLoading = IsGettingTempCableReadings = false;

            // The command awaits LoadData, which returns at once while a load is in progress, so
            // repeated taps do not start parallel loads.
            LoadDataCommand = new Command(async () => await LoadData());
            // Reset rebuilds from the full Vessels list and bypasses QuickViewFilter; the filter
            // values themselves stay as they were.
            ResetFilterCommand = new Command(() => BuildVesselGroupsBySite(Vessels));

            // Listens for the "UpdateCardSetting" message sent by UpdateQuickViewSettingViewModel
            // and applies the settings it carries to the shown groups.
            MessagingCenter.Subscribe<UpdateQuickViewSettingViewModel, QuickViewCardSettings>(this, "UpdateCardSetting", (sender, quickViewCardSetting) => UpdateCardSetting(quickViewCardSetting));
            InitializeData();
        }

        /// <summary>
        /// Load up from API all sites & vessels that have readings
        /// </summary>
        private async void InitializeData()
        {
            // Fire-and-forget: the constructor returns before loading finishes, and bound
            // properties fill in later through change notifications.
            await LoadData();
        }

        private async Task LoadData()
        {
            // Does nothing while either loading phase is running or the auth service reports no
            // connection, so requests made during a load are dropped, not queued.
            if (IsLoading || IsGettingTempCableReadings || _authService.HasNoConnection()) { return; }

            IsLoading = true;
            // If the account has child accounts and the user is an admin or may view child
            // accounts, the load polls every 100 ms until App.Accounts has been set elsewhere.
            if (App.CurrentUser.Account.Children?.Count > 0)
            {
                if (App.IsAdmin || App.HasViewChildrenAccountsPermission)
                {
                    while (App.Accounts == null)
                    {
                        IsLoading = true;
                        await Task.Delay(100);
                    }
                }
            }

            // The four fetches run one after another, not in parallel.
            Sites = await _siteService.GetSites();
            Vessels = await _vesselService.GetVessels();
            Materials = await _materialService.GetMaterials();
            QuickViewCardSettings = await _statePersistentService.GetQuickViewCardSettings();

            // Vessels and Sites are needed to build groups; Materials and card settings may be
            // null.
            if (Vessels == null || Sites == null)
            {
                IsLoading = false;
                return;
            }

            // The placeholder entries go first so that index 0 of each list means no filter.
            Materials = Materials?.Prepend(new Material { MaterialName = "All Materials/Rations" }).ToList();
            Sites = Sites.Prepend(new Site { SiteName = "All Sites/Farms" }).ToList();
            // Groups are built and IsLoading is cleared before temperature readings are fetched,
            // so cards can appear first and be rebuilt afterwards.
            BuildVesselGroupsBySite(Vessels);
            IsLoading = false;

            VesselsWithTempCable = Vessels.FindAll(v => v.HasTempCableSensors);
            if (VesselsWithTempCable.Count == 0) { return; }

            IsGettingTempCableReadings = true;

            // Readings are fetched one vessel at a time; the return value is not used, and the
            // rebuild below reads whatever the vessel objects now hold.
            foreach (var vessel in VesselsWithTempCable)
            {
                await _vesselService.GetTempCableReadings(vessel);
            }

            IsGettingTempCableReadings = false;
            // Rebuilds from the full Vessels list, which also replaces any filtered view built
            // while the readings were loading.
            BuildVesselGroupsBySite(Vessels); //Update temp sensors  

        }

        /// <summary>
        /// Get the readings on the selected date to display on the group's chart
        /// </summary>
        public async Task GetGroupReadingForChart(QuickViewVesselGroup @group, DateTime dateTime, string type)
        {

            // Every group with the passed GroupId, under any site, is refreshed; the passed group
            // is used only for its GroupId. Each distance sensor of each vessel gets the selected
            // date's readings, their SentDttm is converted to local time, and the group's charts
            // are rebuilt.
            foreach (var g in VesselGroupsBySites)
            {
                foreach (var quickViewVesselGroup in g.Groups.Where(quickViewVesselGroup => quickViewVesselGroup.GroupId == @group.GroupId))
                {
                    foreach (var sensor in quickViewVesselGroup.Vessels.SelectMany(vessel => vessel.DistanceSensors))
                    {
                        sensor.Readings = await _vesselService.GetVesselReadingsOnSelectedDttm(dateTime, sensor.SensorId);
                        if (sensor.Readings != null && sensor.Readings.Count != 0)
                        {
                            foreach (var reading in sensor.Readings)
                            {
                                reading.SentDttm = reading.SentDttm.ToLocalTime();
                            }
                        }
                    }
                    SetGroupChartData(quickViewVesselGroup, type);
                }
            }
            OnPropertyChanged();
        }

        /// <summary>
        /// Rebuilds ChartData from the readings already on each vessel's distance sensors, one
        /// series per vessel that has data; type only decides whether consumption series are built
        /// too.
        /// </summary>
        public void SetGroupChartData(QuickViewVesselGroup quickViewVesselGroup, string type)
        {
            quickViewVesselGroup.SetGroupMaxMass();
            quickViewVesselGroup.ChartData = new ObservableCollection<SeriesChartData>();
            foreach (var vessel in quickViewVesselGroup.Vessels)
            {
                var vesselGroupChartData = new List<ChartData>();

                // Non-tank vessels chart Mass and Distance; tanks chart each reading's parsed
                // Value as Volume.
                if (!vessel.IsTank)
                {
                    if (vessel.DistanceSensors.Count > 1)
                    {
                        // With more than one sensor, the first sensor that has readings is copied
                        // through a JSON round trip, so its Readings can be overwritten with
                        // averages without changing the sensor. If no sensor has readings, Find
                        // returns null, the copy deserializes to null, and an empty sensor is
                        // used, so the loop below does not run.
                        var serializeAverageDistanceSensor = JsonConvert.SerializeObject(vessel.DistanceSensors.Find(s => s.Readings != null && s.Readings.Count != 0));
                        vessel.AverageDistanceSensor = Newtonsoft.Json.JsonConvert.DeserializeObject<Sensor>(serializeAverageDistanceSensor) ?? new Sensor { Readings = new List<Reading>() };

                        for (var c = 0; c < (vessel.AverageDistanceSensor?.Readings?.Count ?? 0); c++)
                        {
                            double mass = 0, volume = 0, distance = 0;

                            // Averages index by index across sensors, and sensors with fewer than
                            // c+1 readings are not counted. Example: masses 10 and 14 at index 0
                            // give 12; if only the first sensor has an index 2, that index keeps
                            // its mass. The copied sensor always has a reading at c, so the count
                            // never reaches zero.
                            int sensorsWithReading = vessel.DistanceSensors.Count;
                            foreach (var vesselDistanceSensor in vessel.DistanceSensors)
                            {
                                if (vesselDistanceSensor?.Readings == null || vesselDistanceSensor.Readings.Count <= c) { sensorsWithReading--; continue; }
                                mass += vesselDistanceSensor.Readings[c].Mass;
                                volume += vesselDistanceSensor.Readings[c].Volume;
                                distance += vesselDistanceSensor.Readings[c].Distance;
                            }
                            if (vessel.AverageDistanceSensor?.Readings[c] != null)
                            {
                                vessel.AverageDistanceSensor.Readings[c].Mass = mass / sensorsWithReading;
                                vessel.AverageDistanceSensor.Readings[c].Volume = volume / sensorsWithReading;
                                vessel.AverageDistanceSensor.Readings[c].Distance = distance / sensorsWithReading;
                            }
                        }

                        // The averaged readings become this vessel's Mass and Distance points,
                        // named after the vessel.
                        vesselGroupChartData.AddRange(vessel.AverageDistanceSensor.Readings.Select(reading => new ChartData
                        {
                            SentDttm = reading.SentDttm, Value = reading.Mass, Name = vessel.VesselName, CategoryType = "Mass"
                        }));
                        vesselGroupChartData.AddRange(vessel.AverageDistanceSensor.Readings.Select(reading => new ChartData
                        {
                            SentDttm = reading.SentDttm, Value = reading.Distance, Name = vessel.VesselName, CategoryType = "Distance"
                        }));
                    }
                    else
                    {
                        // With zero or one sensor, readings are charted directly, and a sensor
                        // with null or empty readings is skipped.
                        foreach (var vesselDistanceSensor in vessel.DistanceSensors.Where(vesselDistanceSensor => vesselDistanceSensor.Readings?.Count > 0))
                        {
                            vesselGroupChartData.AddRange(vesselDistanceSensor.Readings.Select(reading => new ChartData
                            {
                                SentDttm = reading.SentDttm, Value = reading.Mass, Name = vessel.VesselName, CategoryType = "Mass"
                            }));
                            
                            vesselGroupChartData.AddRange(vesselDistanceSensor.Readings.Select(reading => new ChartData
                            {
                                SentDttm = reading.SentDttm, Value = reading.Distance, Name = vessel.VesselName, CategoryType = "Distance"
                            }));
                        }
                    }
                }
                else
                {
                    foreach (var reading in vessel.DistanceSensors.Where(vesselDistanceSensor => vesselDistanceSensor.Readings?.Count > 0).SelectMany(vesselDistanceSensor => vesselDistanceSensor.Readings))
                    {
                        // Readings whose Value does not parse as a double are left out of the tank
                        // series.
                        if (double.TryParse(reading.Value, out double readingValue))
                        {
                            vesselGroupChartData.Add(new ChartData { SentDttm = reading.SentDttm, Value = readingValue, Name = vessel.VesselName, CategoryType = "Volume" });
                        }
                    }
                }

                // A vessel with no points adds no series. The label gets " Avg" at two or more
                // sensors, which is the same case that took the averaging branch.
                if (vesselGroupChartData.Count != 0)
                {
                    quickViewVesselGroup.SetGroupChartData(vesselGroupChartData, vessel.DistanceSensors?.Count >= 2
                        ? vessel.VesselName + " Avg"
                        : vessel.VesselName);
                }

            }

            // Consumption series are built only for the "Consumption Chart" type and only from the
            // group's first vessel: its averaged readings when it has several sensors, otherwise
            // its first sensor's readings.
            if (type == "Consumption Chart")
            {
                quickViewVesselGroup.ConsumptionChartData = new ObservableCollection<SeriesChartData>();
                var vesselGroupConsumptionChartData = new List<ChartData>();
                List<Reading> vesselReadings = new List<Reading>();
                if (quickViewVesselGroup.Vessels[0]?.DistanceSensors?.Count > 1)
                {
                    vesselReadings = quickViewVesselGroup?.Vessels[0]?.AverageDistanceSensor?.Readings;
                }
                else if (quickViewVesselGroup?.Vessels[0]?.DistanceSensors?[0] != null)
                {
                    vesselReadings = quickViewVesselGroup?.Vessels[0]?.DistanceSensors[0]?.Readings;
                }

                // Both the "Daily" and the "All Readings" calculations are added under those
                // category names. The selected picker item then follows the account's
                // ConsumptionCalculationType, or "Daily" when that is empty.
                var vesselGroupDailyConsumptionChartData = Vessel.CalculateDailyConsumptions(quickViewVesselGroup.Vessels[0], vesselReadings, "Daily");
                
                vesselGroupConsumptionChartData.AddRange(vesselGroupDailyConsumptionChartData.Select(reading => new ChartData { SentDttm = reading.SentDttm, Value = reading.ConsumedMass, Name = quickViewVesselGroup.Vessels[0].VesselName, CategoryType = "Daily" }));
                
                var vesselGroupAllReadingsConsumptionChartData = Vessel.CalculateDailyConsumptions(quickViewVesselGroup.Vessels[0], vesselReadings, "All Readings");
                
                vesselGroupConsumptionChartData.AddRange(vesselGroupAllReadingsConsumptionChartData.Select(reading => new ChartData { SentDttm = reading.SentDttm, Value = reading.ConsumedMass, Name = quickViewVesselGroup.Vessels[0].VesselName, CategoryType = "All Readings" }));
                quickViewVesselGroup.SelectedConsumptionChartItem = (quickViewVesselGroup?.ConsumptionChartTypePickList
                    .FirstOrDefault(a => a.Name == (string.IsNullOrEmpty(App.CurrentAccount.ConsumptionCalculationType) ? "Daily" : App.CurrentAccount.ConsumptionCalculationType)));
                // The series label ends in " Avg Consumption" or " Consumption", by the same
                // two-sensor rule.
                quickViewVesselGroup.SetGroupChartData(vesselGroupConsumptionChartData, quickViewVesselGroup.Vessels[0].DistanceSensors?.Count >= 2 ? quickViewVesselGroup.Vessels[0].VesselName + " Avg Consumption" : quickViewVesselGroup.Vessels[0].VesselName + " Consumption");
            }

            OnPropertyChanged();
        }

        /// <summary>
        /// Replaces VesselGroupsBySites with a new collection holding one entry per site that has
        /// at least one of the given vessels, in Sites order; Sites must already be loaded.
        /// </summary>
        private void BuildVesselGroupsBySite(List<Vessel> vessels)
        {
            VesselGroupsBySites = new ObservableCollection<VesselGroupsBySite>();
            Sites.ForEach(site =>
            {
                // Sites without a SiteId are skipped.
                if (site.SiteId == null)
                {
                    return;
                }
                // Vessels are matched on Site.SiteId, so a vessel with no site, or with a site
                // missing from Sites, appears under no entry.
                var vesselsBySiteId = vessels.FindAll(vessel => vessel.Site?.SiteId == site.SiteId);
                if (vesselsBySiteId.Count == 0)
                {
                    return;
                }
                VesselGroupsBySites.Add(new VesselGroupsBySite(site.SiteName, BuildVesselGroups(vesselsBySiteId)));
            });
            OnPropertyChanged();
        }

        /// <summary>
        /// Updating HUD settings triggered by a setting changed message
        /// </summary>
        public void UpdateCardSetting(QuickViewCardSettings quickViewCardSetting)
        {
            var defaultTitleAndFields = new DefaultQuickViewFieldAndTitle().DefaultTitleAndFields;
            Area area1 = new Area { Title = "Mass", Field = "LastReading.Mass", Unit = "T" };
            Area area2 = new Area { Title = "Volume", Field = "LastReading.Volume", Unit = "ft3" };
            Area area3 = new Area { Title = "Headspace (M)", Field = "HeadspaceMass", Unit = "T" };
            Area area4 = new Area { Title = "Last Reading", Field = "LastReading.SentDttm", Unit = "ft" };

            foreach (var vesselGroupBySite in VesselGroupsBySites)
            {
                vesselGroupBySite.Groups.ForEach(g =>
                {
                    if (g.GroupId == quickViewCardSetting.GroupId)
                    {
                        g.CardSettings.HudDisplayValue = quickViewCardSetting.VesselHudDisplay;
                        g.CardSettings.MetricUnit = quickViewCardSetting.MetricUnit;
                        g.CardSettings.UsingHighTemp = quickViewCardSetting.UsingHighTemp;
                        g.CardSettings.UsingLowTemp = quickViewCardSetting.UsingLowTemp;
                        g.CardSettings.LowTemp = quickViewCardSetting.LowTemp;
                        g.CardSettings.LowCriticalTemp = quickViewCardSetting.LowCriticalTemp;
                        g.CardSettings.HighTemp = quickViewCardSetting.HighTemp;
                        g.CardSettings.HighCriticalTemp = quickViewCardSetting.HighCriticalTemp;
                        // Each area's title is looked up in the default list by a case-insensitive
                        // match on the field; an unknown field leaves Title null but keeps Field
                        // and Unit.
                        area1 = new Area { Title = defaultTitleAndFields.Find(t => string.Equals(t.Field, quickViewCardSetting.Area1, StringComparison.CurrentCultureIgnoreCase))?.Title, Field = quickViewCardSetting.Area1, Unit = quickViewCardSetting.Area1Unit };
                        area2 = new Area { Title = defaultTitleAndFields.Find(t => string.Equals(t.Field, quickViewCardSetting.Area2, StringComparison.CurrentCultureIgnoreCase))?.Title, Field = quickViewCardSetting.Area2, Unit = quickViewCardSetting.Area2Unit };
                        area3 = new Area { Title = defaultTitleAndFields.Find(t => string.Equals(t.Field, quickViewCardSetting.Area3, StringComparison.CurrentCultureIgnoreCase))?.Title, Field = quickViewCardSetting.Area3, Unit = quickViewCardSetting.Area3Unit };
                        area4 = new Area { Title = defaultTitleAndFields.Find(t => string.Equals(t.Field, quickViewCardSetting.Area4, StringComparison.CurrentCultureIgnoreCase))?.Title, Field = quickViewCardSetting.Area4, Unit = quickViewCardSetting.Area4Unit };
                        g.CardSettings.Areas = new List<Area> { area1, area2, area3, area4 };

                        // Each vessel gets its own JSON round-trip copy of the group's settings,
                        // so changing one vessel's CardSetting leaves the group and the other
                        // vessels untouched.
                        foreach (var vessel in g.Vessels)
                        {
                            vessel.CardSetting = Newtonsoft.Json.JsonConvert.DeserializeObject<CardSetting>(Newtonsoft.Json.JsonConvert.SerializeObject(g.CardSettings));
                        }

                        // The vessel service recomputes the area display values before the group
                        // applies the updated settings.
                        _vesselService.GetDisplayValueForAreas(g);
                        g.UpdateCardSetting(g.CardSettings);
                    }
                });
            }
            OnPropertyChanged();
        }

        /// <summary>
        /// Groups vessels by Group.GroupId, or by VesselId for vessels without a group, keeping
        /// first-seen order. Each group then gets default card settings, overridden by a saved
        /// QuickViewCardSettings entry with the same GroupId if there is one.
        /// </summary>
        private List<QuickViewVesselGroup> BuildVesselGroups(List<Vessel> vessels)
        {
            List<QuickViewVesselGroup> vesselGroups = new List<QuickViewVesselGroup>();

            vessels.ForEach(vessel =>
            {
                string groupId = vessel.Group != null ? vessel.Group.GroupId : vessel.VesselId;
                string groupName = vessel.Group != null ? vessel.Group.GroupName : vessel.VesselName;

                // A null key never matches, so each vessel whose key is null gets a group of its
                // own.
                var existingGroup = vesselGroups.Find(vg => vg.GroupId == groupId && vg.GroupId != null);
                if (existingGroup != null)
                {
                    existingGroup.Vessels.Add(vessel);
                }
                else
                {
                    vesselGroups.Add(new QuickViewVesselGroup
                    {
                        GroupId = groupId,
                        GroupName = groupName,
                        Vessels = new List<Vessel> { vessel },
                        CardSettings = new CardSetting(),
                        SameTruck = false
                    });
                }
            });

            var defaultTitleAndFields = new DefaultQuickViewFieldAndTitle().DefaultTitleAndFields;
            vesselGroups.ForEach(vg =>
            {
                // True only when every vessel in the group has at least one distance sensor.
                vg.HasDistanceSensor = vg.Vessels.TrueForAll(v => v.DistanceSensors.Count != 0);
                // Defaults: Mass, Volume, Headspace (M) and Last Reading areas, a "Percent Full"
                // HUD, non-metric units and the first chart type selected.
                Area area1 = new Area { Title = "Mass", Field = "LastReading.Mass", Unit = "T" };
                Area area2 = new Area { Title = "Volume", Field = "LastReading.Volume", Unit = "ft3" };
                Area area3 = new Area { Title = "Headspace (M)", Field = "HeadspaceMass", Unit = "T" };
                Area area4 = new Area { Title = "Last Reading", Field = "LastReading.SentDttm", Unit = "ft" };

                vg.CardSettings.Areas = new List<Area> { area1, area2, area3, area4 };
                vg.CardSettings.HudDisplayValue = "Percent Full";
                vg.CardSettings.MetricUnit = false;
                vg.SelectedChartItem = vg.ChartTypePickList[0];
                vg.SelectedConsumptionChartItem = (vg.ConsumptionChartTypePickList
                    .FirstOrDefault(a => a.Name == (string.IsNullOrEmpty(App.CurrentAccount.ConsumptionCalculationType) ? "Daily" : App.CurrentAccount.ConsumptionCalculationType)));

                if (QuickViewCardSettings != null && QuickViewCardSettings.Count != 0)
                {
                    // Only the first saved setting with this GroupId is applied.
                    var setting = QuickViewCardSettings.Find(s => s.GroupId == vg.GroupId);
                    if (setting != null)
                    {
                        vg.CardSettings.HudDisplayValue = setting.VesselHudDisplay;
                        vg.CardSettings.MetricUnit = setting.MetricUnit;
                        vg.CardSettings.UsingLowTemp = setting.UsingLowTemp;
                        vg.CardSettings.UsingHighTemp = setting.UsingHighTemp;
                        vg.CardSettings.LowTemp = setting.LowTemp;
                        vg.CardSettings.LowCriticalTemp = setting.LowCriticalTemp;
                        vg.CardSettings.HighTemp = setting.HighTemp;
                        vg.CardSettings.HighCriticalTemp = setting.HighCriticalTemp;
                        area1 = new Area { Title = defaultTitleAndFields.Find(t => string.Equals(t.Field, setting.Area1, StringComparison.CurrentCultureIgnoreCase))?.Title, Field = setting.Area1, Unit = setting.Area1Unit };
                        area2 = new Area { Title = defaultTitleAndFields.Find(t => string.Equals(t.Field, setting.Area2, StringComparison.CurrentCultureIgnoreCase))?.Title, Field = setting.Area2, Unit = setting.Area2Unit };
                        area3 = new Area { Title = defaultTitleAndFields.Find(t => string.Equals(t.Field, setting.Area3, StringComparison.CurrentCultureIgnoreCase))?.Title, Field = setting.Area3, Unit = setting.Area3Unit };
                        area4 = new Area { Title = defaultTitleAndFields.Find(t => string.Equals(t.Field, setting.Area4, StringComparison.CurrentCultureIgnoreCase))?.Title, Field = setting.Area4, Unit = setting.Area4Unit };
                        vg.CardSettings.Areas = new List<Area> { area1, area2, area3, area4 };
                    }
                }
                // As in UpdateCardSetting, each vessel receives a separate copy of the group's
                // final settings.
                foreach (var vessel in vg.Vessels)
                {
                    vessel.CardSetting =
                        Newtonsoft.Json.JsonConvert.DeserializeObject<CardSetting>(Newtonsoft.Json.JsonConvert.SerializeObject(vg.CardSettings));
                }

                _vesselService.GetDisplayValueForAreas(vg);
            });

            return vesselGroups;
        }
            /// <summary>
            /// Applies the current filters and sort order
            /// </summary>
            public void ApplyCurrentFilters()
        {
            // Filtering starts from the full Vessels list; FindAll and OrderBy return new lists,
            // so Vessels itself is never modified.
            List<Vessel> filteredVessels = Vessels;

            //Site filter
            if (!QuickViewFilter.SiteId.Contains("All Sites"))
            {
                // Reached only when SiteId lacks "All Sites"; vessels without a site are dropped.
                filteredVessels = filteredVessels.FindAll(v => v.Site?.SiteId == QuickViewFilter.SiteId);
            }

            //Material filter
            if (!QuickViewFilter.MaterialId.Contains("All Materials"))
            {
                // Reached only when MaterialId lacks "All Materials"; vessels without a material
                // are dropped.
                filteredVessels = filteredVessels.FindAll(v => v.Material?.MaterialId == QuickViewFilter.MaterialId);
            }

            //Critical Status filter 
            if (!QuickViewFilter.Status.Contains("All Status"))
            {
                // Any status value other than "Critical" that reaches here keeps the vessels whose
                // Critical equals false.
                bool critical = QuickViewFilter.Status == "Critical";
                filteredVessels = filteredVessels.FindAll
                    (v => critical ? v.Critical == true : v.Critical == false);
            }

            //order by filtering
            filteredVessels =
                QuickViewFilter.SortType == "Ascending"
                    ? filteredVessels.OrderBy(vessel => vessel.VesselName).ToList()
                    : filteredVessels.OrderByDescending(vessel => vessel.VesselName).ToList();

            // Vessels are sorted by VesselName, and any SortType other than "Ascending" sorts
            // descending. That order sets the vessel order within each group and the first-seen
            // order of the groups.
            BuildVesselGroupsBySite(filteredVessels);
        }
    }

}
