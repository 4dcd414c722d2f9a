/*
 * Loads the current account's vessels from the web API and works out the figures shown on vessel
 * cards: fill, headspace, truck loads, consumption rate and empty date. It then rolls those
 * figures up into display strings for a group of vessels. GetVessels fetches, filters and sorts
 * the list, then runs a fixed chain on each vessel; each step reads values that earlier steps
 * stored on the same Vessel object. Temperature cable readings are fetched separately by
 * GetTempCableReadings and reduced per node by CalculateReadings. GetDisplayValueForAreas later
 * reads the computed properties by name through reflection and writes both each vessel's card
 * areas and the group's own area.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Models.Vessel;
using Newtonsoft.Json;
using Xamarin.Forms;
using SymeVex.Models.QuickView;

namespace SymeVex.Services.Components
{
    /// <summary>
    /// Keeps no state of its own besides the three resolved services, so every result lives on the
    /// Vessel, Sensor and Area objects passed in or returned.
    /// </summary>
    public class VesselService : IVesselService
    {
        private readonly IHttpService _httpService;
        private readonly IReadingService _readingService;
        private readonly IConversionService _convertService;

        /// <summary>
        /// Resolves the three collaborators from the Xamarin.Forms DependencyService when
        /// constructed, so their implementations must be registered before a VesselService is
        /// created.
        /// </summary>
        public VesselService()
        {
            _httpService = DependencyService.Get<IHttpService>();
            _readingService = DependencyService.Get<IReadingService>();
            _convertService = DependencyService.Get<IConversionService>();
        }

        /// <summary>
        /// Returns the vessels the current user may see, with all card figures computed; a null or
        /// empty API result is returned unchanged, so callers must handle null.
        /// </summary>
        public async Task<List<Vessel>> GetVessels()
        {
            var vessels = new List<Vessel>();

            // Child-account routing applies only when the signed-in user's account has at least
            // one child and the user is an admin or holds the view-children permission; every
            // other user takes the single-account GET in the else branch.
            if (App.CurrentUser.Account.Children?.Count is > 0 && (App.IsAdmin || App.HasViewChildrenAccountsPermission))
            {
                if (App.CurrentAccount.AccountId == "All Accounts")
                {
                    // The "All Accounts" selection posts every id in App.AccountIds as a JSON
                    // array in the body instead of placing a single account id in the URL.
                    var content = new StringContent(JsonConvert.SerializeObject(App.AccountIds), Encoding.UTF8, "application/json");
                    vessels = await _httpService.PostAsync<List<Vessel>>($"api/vessel/GetVesselsForParentAccount", content);
                }
                else 
                {
                    // A specific child account is fetched by account id and user id, the same
                    // request used for users without child-account access.
                    vessels = await _httpService.GetAsync<List<Vessel>>($"api/vessel/getvesselsbyaccountid/{App.CurrentAccount.AccountId}/{App.CurrentUser.Id}");
                }
            }
            else
            {
                vessels = await _httpService.GetAsync<List<Vessel>>($"api/vessel/getvesselsbyaccountid/{App.CurrentAccount.AccountId}/{App.CurrentUser.Id}");
            }

            // Null and empty lists return here, before the filters and calculations, because those
            // steps call methods on the list.
            if (vessels is null || vessels?.Count is 0)
            {
                return vessels;
            }

            //Sort by Vessel Name
            vessels = vessels.FindAll(v => v.VesselId != "-9999").OrderBy(vessel => vessel.VesselName).ToList();

            // By here vessels with VesselId "-9999" are dropped and the rest ordered by
            // VesselName, and the filtering below keeps that order. Users without the SuperAdmin
            // role keep a vessel only if every sensor has a CutOffDttm not earlier than now and a
            // Status other than "Archived". A vessel with a null or empty Sensors list is kept,
            // through the ?? true fallback and TrueForAll over no items.
            var displayedVessels = new List<Vessel>();
            //If Admin, display all vessels, otherwise filter out vessels with any archived sensors
            if (App.CurrentUser.Roles.Find(r => r.Name == "SuperAdmin") == null)
            {
                // Display only vessels that are not archived
                displayedVessels = vessels.FindAll(v => v.Sensors?.TrueForAll(s => s.CutOffDttm >= DateTime.Now && s.Status != "Archived") ?? true);
            }
            else
            {
                // SuperAdmin users get the same list object rather than a copy, so the per-vessel
                // changes below apply to it directly.
                displayedVessels = vessels;
            }

            // The per-vessel steps depend on this order: DistanceSensors before CalculateVessel,
            // PercentFull before SetFillImageSource, headspace and current mass before the truck
            // counts, and ConsumptionRate before CalculateVesselEmptyDate.
            displayedVessels.ForEach(vessel =>
                {
                    if (vessel.Sensors?.Count > 0)
                    {
                        vessel.Sensors.ForEach(sensor =>
                                {
                                    // Each sensor gets a small back-reference that holds only the
                                    // owning vessel's id and name.
                                    sensor.Vessel = new VesselBase { VesselId = vessel.VesselId, VesselName = vessel.VesselName };

                                    // Convert sensor reading SentDttm to Local Time
                                    sensor.Readings?.ForEach(reading =>
                                    {
                                        // SentDttm is moved to local time so that the four-hour
                                        // health check at the end compares two local times against
                                        // DateTime.Now.
                                        reading.SentDttm = reading.SentDttm.ToLocalTime();
                                    });
                                });
                    }

                    //Get non temp cable sensors
                    vessel.DistanceSensors = GetSensorKinds(vessel, "Distance");
                    
                    //Calculations for Vessel based on non temp cable sensors
                    CalculateVessel(vessel);
                    //Set Fill Image Source
                    SetFillImageSource(vessel);
                    
                    //Get Temp Cable Sensors and Readings
                    vessel.TempCableSensors = GetSensorKinds(vessel, "Temperature Cable");
                    // A vessel may carry both distance and cable sensors; this is true when at
                    // least one sensor is a temperature cable.
                    vessel.HasTempCableSensors = HasTempCableSensors(vessel);

                    //Update vessel info
                    vessel.IsTank = vessel.VesselType.Contains("Tank");
                    // The vessel image is hidden for tanks and for vessels whose every sensor is a
                    // temperature cable. A vessel with no sensors still shows it, because
                    // HasOnlyTempCableSensors returns false in that case.
                    vessel.DisplayVesselImage = !vessel.IsTank && !HasOnlyTempCableSensors(vessel);
                    vessel.HasOnlyTempCableSensors = HasOnlyTempCableSensors(vessel);

                    // Each truck's TotalCapacity is set first, because both truck calculations
                    // below divide by it.
                    if (vessel.VesselTrucks is not null and { Count: > 0 })
                    {
                        //Truck Total Capacity Calculation
                        vessel.VesselTrucks.ForEach(vt =>
                            vt.Truck.TotalCapacity = vt.Truck.CapacityPerCompartment * vt.Truck.Compartments);

                        // Both results count loads of the primary truck, e.g. 20 units of
                        // headspace over a 25-unit truck gives 0.8.
                        vessel.TruckHeadspace = CalculateTruckHeadspace(vessel);
                        vessel.TrucksUntilEmpty = CalculateTrucksUntilEmpty(vessel);
                    }

                    //Total Vessel Consumption Rate & Empty Date
                    if (vessel.Feedgroups is not null and { Count: > 0 })
                    {
                        // The raw rate is stored for every vessel with feedgroups, but only
                        // primary vessels get it converted into the material's unit and an empty
                        // date worked out.
                        vessel.ConsumptionRate = CalculateConsumptionRate(vessel);
                        if (vessel.IsPrimary)
                        {
                            CalculateVesselEmptyDate(vessel);
                        }
                    }
                });

            foreach (var v in displayedVessels)
            {
                // VesselHealth is true only when the last reading was sent within the past four
                // hours; a vessel with no LastReading compares against null and gets false.
                var fourHoursAgo = DateTime.Now.AddHours(-4);
                v.VesselHealth = fourHoursAgo <= v.LastReading?.SentDttm;
            }

            return displayedVessels;
        }

        /// <summary>
        /// Fetches one sensor's readings for a chosen time, which is written into the URL in the
        /// round-trip "o" format.
        /// </summary>
        public async Task<List<Reading>> GetVesselReadingsOnSelectedDttm(DateTime dateTime, string sensorId)
        {
            return await _httpService.GetAsync<List<Reading>>($"api/vessel/GetVesselReadings/{sensorId}/{dateTime:o}");
        }

        #region Calculations

        /// <summary>
        /// Sets PercentFull, the headspace values, MaterialHeight, CurrentMass and LastReading from
        /// the newest numeric reading. It follows one of three paths: vessels using a strapping
        /// chart, tanks read from their first sensor, and other vessels read from their distance
        /// sensors. Vessels whose sensors are all temperature cables leave the method with their
        /// values untouched.
        /// </summary>
        private void CalculateVessel(Vessel vessel)
        {
            if (HasOnlyTempCableSensors(vessel))
            {
                return;
            }

            if (vessel.UsingStrapping)
            {
                Reading res = null;

                if (vessel.DistanceSensors is not null and { Count: not 0 })
                {
                    // The first distance sensor that has any readings supplies res.
                    // GetLatestReading skips values that do not parse as numbers, so res is null
                    // when that sensor has only text or percent readings.
                    var distSensor = vessel.DistanceSensors.Find(s => s.Readings != null && s.Readings.Count != 0);
                    if (distSensor != null)
                    {
                        res = GetLatestReading(distSensor.Readings, false);
                    }
                }

                if (res != null)
                {
                    //Average distance sensors (if more than 1);
                    if (vessel.DistanceSensors?.Count >= 2)
                    {
                        // With two or more distance sensors, res is overwritten with the mean of
                        // each sensor's newest numeric reading. Sensors without one are left out
                        // of both the sums and the count: with three sensors, one of them empty,
                        // sensorCount becomes 2 and each sum is halved. res is the Reading object
                        // held in the first sensor's own list, so that stored reading changes too.
                        var lastReadingMass = 0.0;
                        var lastReadingVolume = 0.0;
                        var lastReadingDistance = 0.0;
                        var sensorCount = vessel.DistanceSensors.Count;

                        vessel.DistanceSensors.ForEach(sensor =>
                            {
                                //Account for skipping sensor if they do not have (numeric) readings
                                var reading = sensor.Readings is null ? null : GetLatestReading(sensor.Readings, false);
                                if (reading is null)
                                {
                                    sensorCount--;
                                    return;
                                }

                                lastReadingMass += reading.Mass;
                                lastReadingVolume += reading.Volume;
                                lastReadingDistance += reading.Distance;
                            });

                        res.Mass = lastReadingMass / sensorCount;
                        res.Volume = lastReadingVolume / sensorCount;
                        res.Distance = lastReadingDistance / sensorCount;

                        vessel.LastReading = res;
                    }


                    // A current loop whose output is not a distance supplies the percentage
                    // straight from the strapping table. Mass, volume, headspace and height are
                    // then zeroed so the card hides them.
                    if (vessel.StrappingChart.UsingCurrentLoop && !vessel.StrappingChart.CurrentLoop.DistanceOutput)
                    {
                        vessel.PercentFull = res.StrappingTableOutputValue;
                        vessel.HeadspaceMass = 0; //Hide Headspace & Current Mass
                        vessel.CurrentMass = 0; //Hide Headspace & Current Mass  
                        vessel.HeadspaceVolume = 0; //Hide Headspace & Current Mass                  
                        vessel.HeadspaceDistance = 0; //Hide Headspace & Current Mass                  
                        vessel.MaterialHeight = 0;
                        vessel.CurrentMass = 0; //Hide Headspace & Current Mass 

                        return;
                    }
                    else
                    {
                        // Percent full is volume over MaxVolume, so 300 of 1200 gives 25.
                        // HeadspaceDistance is the measured distance itself, and MaterialHeight is
                        // MaxDistance minus that distance.
                        vessel.PercentFull = res.Volume / vessel.MaxVolume * 100;
                        vessel.HeadspaceMass = vessel.MaxMass - res.Mass;
                        vessel.HeadspaceVolume = vessel.MaxVolume - res.Volume;
                        vessel.HeadspaceDistance = res.Distance;
                        vessel.MaterialHeight = vessel.MaxDistance - res.Distance;
                        vessel.CurrentMass = res.Mass;
                        vessel.LastReading = res;
                        // MassUnit falls back to "T" when the vessel has no material.
                        vessel.LastReading.MassUnit = vessel.Material is not null ? vessel.Material.MassUnit : "T";

                        return;
                    }
                }

                // ignore Outlier Check if res comes back null              
                vessel.PercentFull =
                    vessel.MaxMass = vessel.CurrentMass = vessel.HeadspaceMass = vessel.HeadspaceVolume = vessel.HeadspaceDistance = 0;
                // By here a strapping vessel without a usable reading has had PercentFull,
                // MaxMass, CurrentMass and all three headspace values set to 0 by the chained
                // assignment. MaterialHeight and LastReading are not touched on this path.
                return;
            }

            // Tanks are any VesselType containing "Tank". They ignore DistanceSensors and read the
            // first sensor of the whole list, using its reading's Value string rather than the
            // distance-derived fields.
            if (vessel.VesselType.Contains("Tank"))
            {
                if (vessel.Sensors is null or { Count: 0 })
                    return;

                //Tank Reading "Value" is what is shown on reports/charts so we use this instead of other distance calculations like normal vessels
                var latestReading = GetLatestReading(vessel.Sensors[0]?.Readings, false);

                if (latestReading == null)
                    return;

                // A Value that does not parse gives a volume of 0, and the volume unit is copied
                // from the reading's Units.
                latestReading.Volume = double.TryParse(latestReading.Value, out var parsedValue) ? double.Parse(latestReading.Value) : 0;
                latestReading.VolumeUnit = latestReading.Units;
                // The same Reading object becomes both the vessel's LastReading and the first
                // sensor's LatestReading.
                vessel.LastReading = vessel.Sensors[0].LatestReading = latestReading;

                // Percent full drops to 0 rather than going above 100 once volume exceeds
                // capacity: 500 of 1000 gives 50, and 1200 of 1000 gives 0. Headspace likewise
                // becomes 0 at or above capacity, and MaxDistance is set to the capacity.
                vessel.PercentFull = latestReading.Volume / vessel.Capacity <= 1 ? latestReading.Volume / vessel.Capacity * 100 : 0;
                vessel.HeadspaceVolume = vessel.Capacity <= latestReading.Volume ? 0 : vessel.Capacity - latestReading.Volume;
                vessel.MaxDistance = vessel.Capacity;
            }
            else
            {
                // Other vessels without strapping choose and average readings the same way as the
                // strapping path, but have no current-loop case.
                Reading res = null;
                if (vessel.DistanceSensors is not null and { Count: not 0 })
                {
                    var distSensor = vessel.DistanceSensors.Find(s => s.Readings != null && s.Readings.Count != 0);

                    if (distSensor != null)
                    {
                        res = GetLatestReading(distSensor.Readings, false);
                    }
                }

                if (res != null)
                {
                    //Average distance sensors (if more than 1);
                    if (vessel.DistanceSensors?.Count >= 2)
                    {
                        var lastReadingMass = 0.0;
                        var lastReadingVolume = 0.0;
                        var lastReadingDistance = 0.0;
                        var sensorCount = vessel.DistanceSensors.Count;

                        vessel.DistanceSensors.ForEach(sensor =>
                        {
                            //Account for skipping sensor if they do not have (numeric) readings
                            var reading = sensor.Readings is null ? null : GetLatestReading(sensor.Readings, false);
                            if (reading is null)
                            {
                                sensorCount--;
                                return;
                            }

                            lastReadingMass += reading.Mass;
                            lastReadingVolume += reading.Volume;
                            lastReadingDistance += reading.Distance;
                        });

                        res.Mass = lastReadingMass / sensorCount;
                        res.Volume = lastReadingVolume / sensorCount;
                        res.Distance = lastReadingDistance / sensorCount;

                        vessel.LastReading = res;
                    }

                    // Percent full here always comes from volume over MaxVolume, e.g. 600 of 800
                    // gives 75.
                    vessel.PercentFull = res.Volume / vessel.MaxVolume * 100;
                    vessel.HeadspaceMass = vessel.MaxMass - res.Mass;
                    vessel.HeadspaceVolume = vessel.MaxVolume - res.Volume;
                    vessel.HeadspaceDistance = res.Distance;
                    vessel.MaterialHeight = vessel.MaxDistance - res.Distance;
                    vessel.CurrentMass = res.Mass;
                    vessel.LastReading = res;
                    vessel.LastReading.MassUnit = vessel.Material is not null ? vessel.Material.MassUnit : "T";
                    
                    return;
                }
 
                // ignore Outlier Check if res comes back null              
                vessel.PercentFull =
                    vessel.MaxMass = vessel.CurrentMass = vessel.HeadspaceMass = vessel.HeadspaceVolume = vessel.HeadspaceDistance = 0;
            }
        }

        //Get temp cable readings
        public async Task GetTempCableReadings(Vessel vessel)
        {
            // Fetches the readings from the last hour (counted from UTC now) for each temperature
            // cable sensor, replaces that sensor's Readings with them, and reduces them per node.
            // Sensors are handled one after another, each request awaited before the next starts.
            // Vessels with no sensors are left untouched.
            if (vessel.Sensors is null or { Count: 0 })
            {
                return;
            }

            foreach (var sensor in vessel.Sensors.Where(sensor => sensor.SensorType.Type == "Temperature Cable"))
            {
                sensor.Readings = await _readingService.GetVesselTempCableReadings(sensor.SensorId, DateTime.UtcNow.AddHours(-1));

                CalculateReadings(vessel, sensor);
            }
        }

        //Filter OUT the useless "%" reading type for temp cables and convert F to C
        private void CalculateSensorReadings(Vessel vessel)
        {
            // Runs CalculateReadings over every sensor of the vessel, whatever its type.
            if (vessel.Sensors is not null and { Count: not 0 })
            {
                vessel.Sensors.ForEach(s =>
                {
                    CalculateReadings(vessel, s);
                });
            }
        }

        /// <summary>
        /// Drops readings whose units are "%", then splits the rest across the sensor's nodes by
        /// NodeId. For temperature cables it builds a Celsius copy of each node's readings. Finally
        /// it sets the sensor's average, maximum and minimum from each node's newest numeric
        /// reading. Without readings nothing changes; without nodes only the "%" filter is applied.
        /// </summary>
        private void CalculateReadings(Vessel vessel, Sensor sensor)
        {
            if (sensor.Readings is null or { Count: 0 })
            {
                return;
            }

            // Remove Temp Cable percentage sensors
            sensor.Readings = sensor.Readings.FindAll(r => r.Units != "%");

            if (sensor.Nodes?.Count > 0 && sensor.Readings.Count > 0)
            {
                var nodeTempSum = 0.0;
                // 9999 and -9999 are starting values for the minimum and maximum; if no node
                // supplies a number they stay in place and are mapped back to 0 below.
                var nodeMin = 9999.0;
                var nodeMax = -9999.0;
                var nodeCount = 0;

                sensor.Nodes.ForEach(n =>
                {
                    //Get Node Readings
                    n.Readings = sensor.Readings.FindAll(r => r.Node != null && r.Node.NodeId == n.NodeId);

                    // Nodes with no readings add nothing to the statistics.
                    if (n.Readings.Count == 0)
                    {
                        return;
                    }

                    //Create a list of Node Readings in C
                    n.ReadingsInCelsius = new List<Reading>();

                    //Convert to Celsius
                    n.Readings.ForEach(reading =>
                    {
                        if (sensor.SensorType.Type != "Temperature Cable")
                            return;

                        // The JSON round trip makes a separate Reading, so converting it leaves
                        // the original Fahrenheit reading in n.Readings as it was.
                        var tempReadingInCelsius = JsonConvert.DeserializeObject<Reading>(JsonConvert.SerializeObject(reading));
                        if (tempReadingInCelsius == null)
                            return;

                        // Numeric values go through (F − 32) × 5 / 9, so 212 becomes 100; other
                        // values are copied unchanged. The result is formatted with the current
                        // culture.
                        tempReadingInCelsius.Value = double.TryParse(reading.Value, out var temp) ?
                                                        ((double.Parse(reading.Value) - 32) * 5 / 9).ToString() :
                                                        reading.Value;

                        tempReadingInCelsius.Units = "C";

                        n.ReadingsInCelsius.Add(tempReadingInCelsius);
                    });

                    //Calculate Node Readings
                    n.LastReading = GetLatestReading(n.Readings, true);

                    if (n.LastReading is not null and { })
                    {
                        if (double.TryParse(n.LastReading.Value, out _))
                        {
                            nodeTempSum += double.Parse(n.LastReading.Value);
                            nodeCount++;
                            nodeMin = double.Parse(n.LastReading.Value) < nodeMin ? double.Parse(n.LastReading.Value) : nodeMin;
                            nodeMax = double.Parse(n.LastReading.Value) > nodeMax ? double.Parse(n.LastReading.Value) : nodeMax;
                        }
                    }
                });

                // Math.Max keeps the divisor at least 1, so when no node is numeric the average is
                // 0. For example, 20.0, 21.5 and 22.0 average 21.1666…, which rounds to 21.2.
                sensor.AverageTemperature = Math.Round(nodeTempSum / Math.Max(nodeCount, 1), 1);

                //Catch sensors with no readings. nodeMax and nodeMin are not updated and still have the hard value we set earlier.
                //Need to set them back to 0 if this is still true.
                sensor.MaxTemperature = nodeMax == -9999 ? 0 : nodeMax;
                sensor.MinTemperature = nodeMin == 9999 ? 0 : nodeMin;
            }
        }

        //Grabs the readings from that are sent. Sometimes it will send temp cable readings (as %)
        //So to get the readings, we need to iterate and find one with a value that can be converted to a number
        public Reading GetLatestReading(List<Reading> readings, bool IsTempCableSensor)
        {
            // Returns the reading with the latest SentDttm, or null when none qualifies. Without
            // the temperature-cable flag it first drops readings whose Value does not parse as a
            // double, so an older numeric reading wins over a newer text one. The list itself must
            // not be null.
            if (readings.Count == 0)
            {
                return null;
            }
            // OrderByDescending is a stable sort, so readings with the same SentDttm keep their
            // original list order.
            var sortedReadings = readings.OrderByDescending(reading => reading.SentDttm).ToList();

            if (!IsTempCableSensor)
            {
                sortedReadings = sortedReadings.FindAll(reading => double.TryParse(reading.Value, out _));
            }

            if (sortedReadings.Count != 0)
            {
                return sortedReadings[0];
            }

            return null;
        }

        //Assign fill image for vessel card (Green, Yellow, or Red)
        private void SetFillImageSource(Vessel vessel)
        {
            // Any VesselType without "Rectangular" is treated as a cylinder. Above 75 is green, 25
            // to 75 inclusive is yellow, and below 25 is red, so 80 percent on a rectangular
            // vessel gives VesselFillGreen_Rectangular.png. A NaN PercentFull fails every
            // comparison and leaves an empty source.
            var vesselType = vessel.VesselType.Contains("Rectangular") ? "Rectangular" : "Cylinder";
            var fillColor = vessel.PercentFull > 75 ? "Green" : (vessel.PercentFull <= 75 && vessel.PercentFull >= 25) ? "Yellow" : vessel.PercentFull < 25 ? "Red" : null;
            vessel.FillImageSource = fillColor == null ? string.Empty : "VesselFill" + fillColor + "_" + vesselType + ".png";
        }

        public bool HasOnlyTempCableSensors(Vessel vessel)
        {
            // A vessel with no sensors does not count as cable-only, so CalculateVessel still runs
            // its other paths for it.
            if ((vessel.Sensors == null || vessel.Sensors.Count == 0))
                return false;

            return vessel.Sensors.TrueForAll(s => s.SensorType.Type == "Temperature Cable");
        }

        public bool HasTempCableSensors(Vessel vessel)
        {
            var hasTempCable = false;

            if ((vessel.Sensors == null || vessel.Sensors.Count == 0))
                return hasTempCable;

            var tempCableSensor = vessel.Sensors.Find(s => s.SensorType.Type == "Temperature Cable");
            hasTempCable = tempCableSensor != null;
            return hasTempCable;
        }
        #endregion

        #region Helper Methods

        //Get Sensor Kinds (Temp Cable or Distance)
        private static List<Sensor> GetSensorKinds(Vessel vessel, string sensorKind)
        {
            // The "Distance" kind takes every sensor that is neither a temperature cable nor a
            // temperature probe; any other kind string selects temperature cables only. A new list
            // is returned, empty when the vessel has no sensors.
            var sensorList = new List<Sensor>();

            if (vessel.Sensors == null || vessel.Sensors.Count == 0)
                return sensorList;

            if (sensorKind == "Distance")
            {
                //Get only "Distance sensors"
                vessel.Sensors.ForEach(s =>
                {
                    if (s.SensorType.Type != "Temperature Cable" && s.SensorType.Type != "Temperature Probe")
                        sensorList.Add(s);
                });
            }
            else
            {
                //Get only "Temp Cable sensors"
                vessel.Sensors.ForEach(s =>
                {
                    if (s.SensorType.Type == "Temperature Cable")
                        sensorList.Add(s);
                });
            }

            return sensorList;
        }

        private static double CalculateConsumptionRate(Vessel vessel)
        {
            // Only the first feedgroup is used, and its name is also stored on the vessel here.
            if (vessel.Feedgroups is null or { Count: 0 })
            {
                return 0.0;
            }

            vessel.FeedgroupName = vessel.Feedgroups[0].FeedgroupName;

            // Elapsed time divided by the milliseconds in a week (7 × 24 × 3600 × 1000) and
            // rounded up gives the current week number, so 10 days gives 1.43 and then week 2. A
            // start date in the future gives 0 or less, which yields a rate of 0.
            var weeksOnFeedGroup = Math.Ceiling((DateTime.Now - vessel.Feedgroups[0].StartDttm).TotalMilliseconds / 604800000);

            if (weeksOnFeedGroup <= 0)
            {
                return 0.0;
            }

            // The ADFI rows are sorted by week in place, on the feedgroup's own list.
            vessel.Feedgroups[0].Adfi.AdfiRows.Sort((a, b) => (int)(a.Week - b.Week));

            if (weeksOnFeedGroup > vessel.Feedgroups[0].Adfi.AdfiRows.Count)
            {
                // Beyond the last row, the last row's amount applies. The rate is head count times
                // amount divided by 2000, so 500 head at 4 gives 1.
                return vessel.Feedgroups[0].CurrentCount * vessel.Feedgroups[0].Adfi.AdfiRows.Last().Amount / 2000;
            }
            else
            {
                // Within range, the row whose Week equals the computed week number is used.
                return vessel.Feedgroups[0].CurrentCount * vessel.Feedgroups[0].Adfi.AdfiRows.Find(w => w.Week == weeksOnFeedGroup).Amount / 2000;
            }
        }

        /// <summary>
        /// Fills each card area of a vessel group, writing both the group's Area.DisplayValue and
        /// the matching area on every vessel's CardSetting. The area's Field chooses the rule:
        /// converted numeric sums, truck counts, dates, yes/no flags, head count, temperature, or a
        /// plain copy of the property. Fields are matched by lower-cased substring, and the first
        /// matching branch wins.
        /// </summary>
        public void GetDisplayValueForAreas(QuickViewVesselGroup vesselGroup)
        {
            foreach (var vessel in vesselGroup.Vessels)
            {
                // Every vessel's HUD display is refreshed before any area value is read.
                vessel.UpdateHudDisplay();
            }

            foreach (var area in vesselGroup.CardSettings.Areas)
            {
                if (area.Field.ToLower().Contains("mass") || 
                    area.Field.ToLower().Contains("aeratedMass") || 
                    area.Field.ToLower().Contains("distance") ||
                    area.Field.ToLower().Contains("height") ||
                    area.Field.ToLower().Contains("volume"))
                {
                    var tempValue = 0D;

                    // Sum pulls one vessel at a time through Where and then the selector, so
                    // tempValue still holds that vessel's own parsed value when
                    // GetMassDistanceVolumeDisplayValue receives it. Vessels whose property is
                    // null or not numeric add nothing and keep their card text.
                    var sum = vesselGroup.Vessels
                        .Select(vessel => new
                        {
                            vessel,
                            propValue = GetPropertyValue(vessel, area.Field)
                        })
                        .Where(a => a.propValue != null && double.TryParse(a.propValue.ToString(), out tempValue))
                        .Select(a => a.vessel)
                        .Sum(vessel => GetMassDistanceVolumeDisplayValue(area, vessel, tempValue));

                    // The group shows the converted total rounded to two places followed by the
                    // area's unit: 12.3 and 7.1 with unit "T" show "19.4 T".
                    area.DisplayValue = Math.Round(sum, 2).ToString(CultureInfo.InvariantCulture) + " " + area.Unit;
                }
                else if (area.Field.Contains("TruckSpace", StringComparison.InvariantCultureIgnoreCase) ||
                         area.Field.Contains("TrucksToEmpty", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Truck totals need every vessel to have a primary truck with the same
                    // TruckName. Otherwise the group shows "Mixed Value" and the vessel cards keep
                    // their earlier text.
                    if (!SameTruckCheck(vesselGroup.Vessels))
                    {
                        area.DisplayValue = "Mixed Value";
                        continue;
                    }

                    var totalValue = 0.0;
                    vesselGroup.Vessels.ForEach(vessel =>
                    {
                        if (area.Field.Contains("TruckSpace", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The truck name comes from the first vessel's primary truck, which
                            // SameTruckCheck has already matched against every vessel's.
                            vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => a.Field.Contains(area.Field, StringComparison.InvariantCultureIgnoreCase))]
                                    .DisplayValue = Math.Round(vessel.TruckHeadspace, 2).ToString(CultureInfo.InvariantCulture) + " " +
                                    vesselGroup.Vessels[0].VesselTrucks.Find(v => v.IsPrimary).Truck.TruckName;

                            totalValue += vessel.TruckHeadspace;
                        }
                        else
                        {
                            vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => a.Field.Contains(area.Field, StringComparison.InvariantCultureIgnoreCase))]
                                    .DisplayValue = Math.Round(vessel.TrucksUntilEmpty, 2).ToString(CultureInfo.InvariantCulture) + " " +
                                    vesselGroup.Vessels[0].VesselTrucks.Find(v => v.IsPrimary).Truck.TruckName;

                            totalValue += vessel.TrucksUntilEmpty;
                        }
                    });

                    var truckName = vesselGroup.Vessels[0].VesselTrucks.Find(v => v.IsPrimary).Truck.TruckName;
                    area.DisplayValue = Math.Round(totalValue, 2).ToString(CultureInfo.InvariantCulture) + " " + truckName;
                }
                else if (area.Field.ToLower().Contains("dttm")) //Display latest date from reading of all vessels
                {
                    // Each vessel holding a DateTime is appended to the group text as "Name: local
                    // time, ". Its own card area gets the local time, or "None" when the value is
                    // not a DateTime. Vessels whose value is null are skipped entirely.
                    foreach (var vessel in vesselGroup.Vessels)
                    {
                        var selectedVesselAreaDttm = GetPropertyValue(vessel, area.Field);

                        if (selectedVesselAreaDttm != null)
                        {
                            if (selectedVesselAreaDttm is DateTime)
                            {
                                var date = (DateTime) selectedVesselAreaDttm;
                                area.DisplayValue = $"{area.DisplayValue}{vessel.VesselName}: {date.ToLocalTime().ToString(CultureInfo.InvariantCulture)}, ";
                            }

                            var selectedAreaDate = GetPropertyValue(vessel, vessel.CardSetting.Areas.Find(a => a.Field == area.Field).Field);
                            if (selectedAreaDate is DateTime)
                            {
                                var date = (DateTime)selectedAreaDate;
                                vessel.CardSetting.Areas.Find(a => a.Field == area.Field).DisplayValue = date.ToLocalTime().ToString(CultureInfo.InvariantCulture);  
                            }
                            else
                            {
                                vessel.CardSetting.Areas.Find(a => a.Field == area.Field).DisplayValue = "None";
                            }
                        }
                    }
                }
                else if (area.Field.ToLower().Contains("primary") || area.Field.ToLower().Contains("running") || area.Field.ToLower().Contains("critical"))
                {
                    // Each vessel card shows Yes or No, and the group text lists the names of the
                    // vessels whose flag is true.
                    SetPrimaryRunningCritical(vesselGroup.Vessels, area);
                }
                else if (area.Field.ToLower().Contains("headcount"))
                {
                    area.DisplayValue = "N/A";

                    // Head count is taken only from the first vessel's first feedgroup; otherwise
                    // the area stays "N/A".
                    if (vesselGroup.Vessels[0]?.Feedgroups?.Count > 0)
                    {
                        area.DisplayValue = vesselGroup.Vessels[0].Feedgroups[0].CurrentCount.ToString();
                    }
                }
                else if (area.Title.ToLower().Contains("temperature"))
                {
                    // This branch is chosen by the area's Title, not its Field. Each vessel card
                    // is reset to "None", then filled from the vessel's temperature probe if it
                    // has one, or else from the first reading of its first sensor.
                    area.DisplayValue = "None";

                    foreach (var v in vesselGroup.Vessels)
                    {
                        v.CardSetting.Areas[v.CardSetting.Areas.FindIndex(a => a.Field.Contains(area.Field, StringComparison.CurrentCultureIgnoreCase))].DisplayValue = "None";

                        if (v.TempProbeSensor is null)
                        {
                            if (v.Sensors?.Count > 0)
                            {
                                if (v.Sensors[0].Readings?.Count > 0)
                                {
                                    string temp;
                                    var vesselTempArea = v.CardSetting.Areas[v.CardSetting.Areas.FindIndex(a => a.Field.Contains(area.Field, StringComparison.CurrentCultureIgnoreCase))];

                                    // For vessels without a probe, the metric choice follows the
                                    // first vessel's card setting, while the probe branch below
                                    // uses each vessel's own setting.
                                    if (vesselGroup.Vessels[0].CardSetting.MetricUnit && v.Sensors[0].Readings[0].TempUnit == "F")
                                    {
                                        // Fahrenheit to Celsius multiplies by 5/9 and Celsius to
                                        // Fahrenheit by 9/5 and adds 32, both rounded to whole
                                        // degrees: 68 °F shows 20°C and 20 °C shows 68°F.
                                        temp = Math.Round((v.Sensors[0].Readings[0].Temp - 32) * (0.5555555555555556), 0) + "°C";
                                    }
                                    else if (!vesselGroup.Vessels[0].CardSetting.MetricUnit && v.Sensors[0].Readings[0].TempUnit == "C")
                                    {
                                        temp = Math.Round(v.Sensors[0].Readings[0].Temp * (9 / 5d) + 32, 0) + "°F";
                                    }
                                    else
                                    {
                                        temp = Math.Round(v.Sensors[0].Readings[0].Temp, 0) + (v.Sensors[0].Readings[0].TempUnit == "C" ? "°C" : "°F");
                                    }

                                    // The group area takes the last converted vessel's text; with
                                    // more than one vessel it is replaced by "Mix Value" after the
                                    // loop.
                                    vesselTempArea.DisplayValue = area.DisplayValue = temp;
                                }
                            }
                        }
                        else
                        {
                            if (v.TempProbeSensor.Readings?.Count > 0)
                            {
                                string temp;
                                var vesselTempArea = v.CardSetting.Areas[v.CardSetting.Areas.FindIndex(a => a.Field.Contains(area.Field, StringComparison.CurrentCultureIgnoreCase))];

                                if (v.CardSetting.MetricUnit)
                                {
                                    if (v.TempProbeSensor.Readings[0].TempUnit == "F")
                                    {
                                        temp = Math.Round((v.TempProbeSensor.Readings[0].Temp - 32) * (0.5555555555555556), 0) + "°C";
                                    }
                                    else
                                    {
                                        // A unit that already matches the choice is shown with its
                                        // own TempUnit after the degree sign.
                                        temp = Math.Round(v.TempProbeSensor.Readings[0].Temp, 0) + "°" + v.TempProbeSensor.Readings[0].TempUnit;
                                    }
                                }
                                else
                                {
                                    if (v.TempProbeSensor.Readings[0].TempUnit == "C")
                                    {
                                        temp = Math.Round(v.TempProbeSensor.Readings[0].Temp * (9 / 5d) + 32, 0) + "°F";
                                    }
                                    else
                                    {
                                        temp = Math.Round(v.TempProbeSensor.Readings[0].Temp, 0) + "°" + v.TempProbeSensor.Readings[0].TempUnit;
                                    }
                                }

                                vesselTempArea.DisplayValue = area.DisplayValue = temp;
                            }
                        }
                    }

                    if (vesselGroup.Vessels is { Count: > 1 })
                    {
                        area.DisplayValue = "Mix Value";
                    }
                }
                else
                {
                    // Any other field is copied as text: each vessel card shows its own value and
                    // the group shows the first vessel's. A null value leaves the existing text in
                    // place.
                    foreach (var vessel in vesselGroup.Vessels)
                    {
                        var vesselValue = GetPropertyValue(vessel, area.Field);

                        if (vesselValue != null)
                        {
                            vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => a.Field.Contains(area.Field, StringComparison.CurrentCultureIgnoreCase))]
                                .DisplayValue = vesselValue.ToString();
                        }
                    }

                    var resultValue = GetPropertyValue(vesselGroup.Vessels[0], area.Field);

                    if (resultValue != null)
                    {
                        area.DisplayValue = resultValue.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Converts one vessel's raw value from the unit on its LastReading into the area's unit.
        /// It writes the value, rounded to two places, to the vessel's card and returns the
        /// unrounded converted value for the group sum. A vessel without LastReading shows 0 and
        /// adds 0.
        /// </summary>
        private double GetMassDistanceVolumeDisplayValue(Area area, Vessel vessel, double tempValue)
        {
            if (vessel.LastReading == null)
            {
                vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => a.Field.Contains(area.Field, StringComparison.CurrentCultureIgnoreCase))]
                                .DisplayValue = 0 + " " + area.Unit;

                return 0;
            }

            if (area.Field.ToLower().Contains("mass"))
            {
                if (vessel.Material is not null)
                {
                    // With a material, its bushel unit and bushel value are passed along so the
                    // mass conversion can use them.
                    tempValue = _convertService.ConvertMass(vessel.LastReading.MassUnit, area.Unit, tempValue, vessel.Material?.BushelValueUnit, vessel.Material.BushelValue);
                }
                else
                {
                    tempValue = _convertService.ConvertMass(vessel.LastReading.MassUnit, area.Unit, tempValue);
                }
            }
            else if (area.Field.ToLower().Contains("aeratedMass"))
            {
                if (vessel.Material is not null)
                {
                    tempValue = _convertService.ConvertMass(vessel.LastReading.MassUnit, area.Unit, tempValue, vessel.Material?.BushelValueUnit, vessel.Material.BushelValue);
                }
                else
                {
                    tempValue = _convertService.ConvertMass(vessel.LastReading.MassUnit, area.Unit, tempValue);
                }                
            }
            else if (area.Field.ToLower().Contains("distance") || area.Field.ToLower().Contains("height"))
            {
                // Distance and height both convert from the reading's DistanceUnit.
                tempValue = _convertService.ConvertDistance(vessel.LastReading.DistanceUnit, area.Unit, tempValue);
            }
            else if (area.Field.ToLower().Contains("volume"))
            {
                tempValue = _convertService.ConvertVolume(vessel.LastReading.VolumeUnit, area.Unit, tempValue);
            }


            vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => a.Field.Contains(area.Field, StringComparison.CurrentCultureIgnoreCase))]
                                .DisplayValue = Math.Round(tempValue, 2).ToString(CultureInfo.InvariantCulture) + " " + area.Unit;

            return tempValue;
        }

        /// <summary>
        /// Reads a property by name through reflection, upper-casing the first letter of each
        /// dotted segment, so "lastReading.mass" reads LastReading and then Mass. It returns null
        /// for a null source or name, an unknown property, or a null link along the path. The name
        /// must not be empty.
        /// </summary>
        private static object GetPropertyValue(object src, string propName)
        {
            if (src == null || propName == null) return null;

            if (propName.Contains("."))//complex type nested
            {
                // Splits only at the first dot; the remainder is resolved recursively against the
                // intermediate value.
                var parts = propName.Split(new char[] { '.' }, 2);
                return GetPropertyValue(GetPropertyValue(src, parts[0][0].ToString().ToUpper() + parts[0].Substring(1)), parts[1]);
            }
            else
            {
                var prop = src.GetType().GetProperty(propName[0].ToString().ToUpper() + propName.Substring(1));
                return prop != null ? prop.GetValue(src, null) : null;
            }
        }

        /// <summary>
        /// Only the exact fields "isPrimary" and "isRunning" map to those flags; every other field
        /// routed here reads Critical. The vessel card area whose Field equals the area's, ignoring
        /// case, gets Yes or No, and the names of Yes vessels are appended to the group text, each
        /// followed by ", ".
        /// </summary>
        private static void SetPrimaryRunningCritical(List<Vessel> vessels, Area area)
        {
            foreach (var vessel in vessels)
            {
                switch (area.Field)
                {
                    case "isPrimary":
                        if (vessel.IsPrimary)
                        {
                            vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => string.Equals(a.Field, area.Field, StringComparison.CurrentCultureIgnoreCase))]
                                .DisplayValue = "Yes";

                            area.DisplayValue += vessel.VesselName + ", ";
                        }
                        else
                        {
                            vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => string.Equals(a.Field, area.Field, StringComparison.CurrentCultureIgnoreCase))]
                                .DisplayValue = "No";
                        }
                        break;
                    case "isRunning":
                        if (vessel.IsRunning)
                        {
                            vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => string.Equals(a.Field, area.Field, StringComparison.CurrentCultureIgnoreCase))]
                                        .DisplayValue = "Yes";
                            area.DisplayValue += vessel.VesselName + ", ";
                        }
                        else
                        {
                            vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => string.Equals(a.Field, area.Field, StringComparison.CurrentCultureIgnoreCase))]
                                .DisplayValue = "No";
                        }
                        break;
                    default:
                        if (vessel.Critical)
                        {
                            vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => string.Equals(a.Field, area.Field, StringComparison.CurrentCultureIgnoreCase))]
                                        .DisplayValue = "Yes";
                            area.DisplayValue += vessel.VesselName + ", ";
                        }
                        else
                        {
                            vessel.CardSetting.Areas[vessel.CardSetting.Areas.FindIndex(a => string.Equals(a.Field, area.Field, StringComparison.CurrentCultureIgnoreCase))]
                                .DisplayValue = "No";
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Converts ConsumptionRate from "T" through "lb" into the material's mass unit. For
        /// primary feed bins with a positive rate, EmptyDttm becomes the last reading's time plus
        /// current mass divided by the rate, rounded to whole days: 10 at 2 per day gives 5 days
        /// later. Nothing changes when the vessel has no material.
        /// </summary>
        private void CalculateVesselEmptyDate(Vessel vessel)
        {
            if (vessel.Material == null)
            {
                return;
            }
                    
            //Set weird override value to lb
            var consumptionRateConversionL = _convertService.ConvertMass("T", "lb", vessel.ConsumptionRate, vessel.Material.BushelValueUnit, vessel.Material.BushelValue);  
            vessel.ConsumptionRate = _convertService.ConvertMass("lb", vessel.Material.MassUnit, consumptionRateConversionL, vessel.Material.BushelValueUnit, vessel.Material.BushelValue);

            if (vessel.IsPrimary &&
                vessel.VesselType == "Feed Bin" &&
                vessel.Feedgroups[0] != null)
            {
                // A zero, negative or NaN rate leaves EmptyDttm unset, which also keeps the
                // division below from running on zero.
                if (!(vessel.ConsumptionRate > 0))
                {
                    return;
                }

                // The mass is first converted from the reading's unit into the material's unit, so
                // it matches the converted rate.
                if (vessel.LastReading != null)
                    vessel.EmptyDttm = vessel.LastReading.SentDttm.AddDays(Math.Round(_convertService.ConvertMass(vessel.LastReading.MassUnit, vessel.Material?.MassUnit, vessel.LastReading.Mass, vessel.Material.BushelValueUnit, vessel.Material.BushelValue) / vessel.ConsumptionRate)).ToLocalTime();
            }
        }


        /// <summary>
        /// Counts how many loads of the first primary truck fit into the headspace, using mass or
        /// volume headspace according to the truck's UsingMass. When the vessel's unit differs from
        /// the truck's CapacityUnit, the truck's capacity is converted into the vessel's unit
        /// first. No primary truck, or zero headspace, gives 0.
        /// </summary>
        private double CalculateTruckHeadspace(Vessel vessel)
        {
            if (vessel?.VesselTrucks is null or { Count: 0 } || !vessel.VesselTrucks.Exists(vt => vt.IsPrimary))
            {
                return 0;
            }

            var vesselTruck = vessel?.VesselTrucks.FindAll(vt => vt.IsPrimary)[0];
            var capacityType = vesselTruck.Truck.UsingMass ? "Mass" : "Volume";
            var headspace = capacityType == "Mass" ? vessel.HeadspaceMass : vessel.HeadspaceVolume;
            var material = vessel.Material;

            if (headspace == 0)
            {
                return 0;
            }

            if (GetUnit(vessel, capacityType) != vesselTruck.Truck.CapacityUnit)
            {
                return headspace / ConvertTruckUnit(vesselTruck.Truck.CapacityUnit, GetUnit(vessel, capacityType), vesselTruck.Truck.TotalCapacity, capacityType, material);
            }
            else
            {
                return headspace / vesselTruck.Truck.TotalCapacity;
            }
        }

        /// <summary>
        /// Works like CalculateTruckHeadspace but divides the current contents instead: CurrentMass
        /// for mass trucks, or the Volume of the first distance sensor's LatestReading for volume
        /// trucks, which is 0 when that reading is missing.
        /// </summary>
        private double CalculateTrucksUntilEmpty(Vessel vessel)
        {
            if (vessel?.VesselTrucks is null or { Count: 0 } || !vessel.VesselTrucks.Exists(vt => vt.IsPrimary))
            {
                return 0;
            }

            var vesselTruck = vessel?.VesselTrucks.FindAll(vt => vt.IsPrimary)[0];
            var capacityType = vesselTruck.Truck.UsingMass ? "Mass" : "Volume";
            var capacity = capacityType == "Mass" ? vessel.CurrentMass : vessel.DistanceSensors.FirstOrDefault()?.LatestReading?.Volume ?? 0;
            var material = vessel.Material;

            if (!double.TryParse(capacity.ToString(CultureInfo.InvariantCulture), out _))
            {
                return 0;
            }

            if (capacity == 0)
            {
                return 0;
            }

            if (GetUnit(vessel, capacityType) != vesselTruck.Truck.CapacityUnit)
            {
                return capacity / ConvertTruckUnit(vesselTruck.Truck.CapacityUnit, GetUnit(vessel, capacityType), vesselTruck.Truck.TotalCapacity, capacityType, material);
            }
            else
            {
                return capacity / vesselTruck.Truck.TotalCapacity;
            }
        }

        /// <summary>
        /// Mass and "Percent Full" use the reading's MassUnit. Volume uses "ft3" for feed bins and
        /// the reading's VolumeUnit otherwise, and anything else uses DistanceUnit. Without a
        /// LastReading it returns "n/a", which sends callers to the conversion path unless the
        /// truck unit is also "n/a".
        /// </summary>
        private string GetUnit(Vessel vessel, string displayType)
        {
            if (vessel?.LastReading == null)
            {
                return "n/a";
            }

            if (displayType.Contains("Mass") || displayType.Contains("Percent Full"))
            {
                return vessel.LastReading.MassUnit;
            }
            else if (displayType == "Volume")
            {
                return vessel.VesselType == "Feed Bin" ? "ft3" : vessel.LastReading.VolumeUnit;
            }
            else
            {
                return vessel.LastReading.DistanceUnit;
            }
        }

        /// <summary>
        /// Converts the truck's capacity from the truck's unit into the vessel's unit. Mass goes
        /// through ConvertMass, with bushel data when a material exists; any other type goes
        /// through ConvertVolume.
        /// </summary>
        private double ConvertTruckUnit(string truckUnit, string vesselUnit, double truckCapacity, string capacityType, Material material)
        {
            if (capacityType == "Mass")
            {
                if (material == null)
                    return _convertService.ConvertMass(truckUnit, vesselUnit, truckCapacity);
                else
                    return _convertService.ConvertMass(truckUnit, vesselUnit, truckCapacity, material?.BushelValueUnit, material.BushelValue);
            }
            else
            {
                return _convertService.ConvertVolume(truckUnit, vesselUnit, truckCapacity);
            }
        }

        /// <summary>
        /// True only when every vessel has at least one primary truck and every primary truck has
        /// the first one's TruckName. A vessel with none, or a name that differs even by letter
        /// case, gives false, and an empty vessel list also gives false.
        /// </summary>
        private bool SameTruckCheck(List<Vessel> vessels)
        {
            var foundPrimaryTrucks = new List<VesselTruck>();
            foreach (var primaryTruckGroup in vessels.Select(vessel => vessel.VesselTrucks?.FindAll(vt => vt.IsPrimary) ?? new List<VesselTruck>()))
            {
                if (primaryTruckGroup.Count != 0)
                {
                    foundPrimaryTrucks.AddRange(primaryTruckGroup);
                }
                else
                {
                    return false;
                }
            }

            if (foundPrimaryTrucks.Count == 0)
            {
                return false;
            }

            var sameTruck = foundPrimaryTrucks.FindAll(t => foundPrimaryTrucks[0].Truck.TruckName == t.Truck.TruckName);

            return sameTruck.Count == foundPrimaryTrucks.Count;
        }

        #endregion
    }
}
