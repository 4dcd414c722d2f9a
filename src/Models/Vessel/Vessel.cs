/*
 * Extends the vessel base model with sensor, material and display data, and turns sensor readings
 * into chart series and HUD text for the UI. Many properties with empty setters compute their
 * value on each get from Sensors, BarnVessels, Feedgroups or VesselType and discard assignments.
 * SetChartData and SetTempProbeChartData build ChartData points and hand them to
 * SetSeriesChartData, which sorts them by category into ChartData or ConsumptionChartData.
 * Consumption points come from the static CalculateDailyConsumptions, which groups readings by
 * calendar day and also writes the vessel's MaxConsumption. The unit setters and SetMaxConsumption
 * fill the axis labels, and every public instance method ends by raising a change notification
 * with an empty property name so bound views refresh every property.
 */
using SymeVex.Models.QuickView;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace SymeVex.Models.Vessel
{
    public class Vessel : VesselBase
    {
        #region Vessel Properties
        public Material Material { get; set; }
        public DateTime MaterialAssignedDttm { get; set; }
        public Vfd Vfd { get; set; }
        public List<Adfi> Adfis { get; set; }
        public List<BarnVessels> BarnVessels { get; set; }
        public Group Group { get; set; }
        public List<Feedgroup> Feedgroups { get; set; }
        /// <summary>
        /// UpdateHudDisplay shows "n/a" while this is null, whatever the card setting.
        /// </summary>
        public Reading LastReading { get; set; }
        public List<Sensor> Sensors { get; set; }
        public List<Sensor> DistanceSensors { get; set; }
        /// <summary>
        /// Used for consumption charts instead of the first distance sensor, but only when the
        /// vessel has more than one distance sensor.
        /// </summary>
        public Sensor AverageDistanceSensor { get; set; }
        public List<Sensor> TempCableSensors { get; set; }
        public Site Site { get; set; }
        public List<Reading> SparklineReading { get; set; }
        public User VesselOwner { get; set; }
        public List<Vessel> VesselGroups { get; set; }
        public StrappingChart StrappingChart { get; set; }
        public Object AdfiChart { get; set; }
        public Object Details { get; set; }
        public List<Object> DTEProjections { get; set; }
        public List<VesselTruck> VesselTrucks { get; set; }
        public Sensor SensorForCableReadingChart { get; set; }
        /// <summary>
        /// Looked up on every get as the first entry in Sensors whose type is "Temperature Probe".
        /// It is null when Sensors is null or nothing matches, and assigned values are discarded.
        /// </summary>
        public Sensor TempProbeSensor
        {
            get
            {
                return Sensors?.Find(s => s.SensorType.Type == "Temperature Probe");
            }

            set
            {
            }
        }
        public bool HasTempProbeSensor
        {
            get
            {
                return (TempProbeSensor != null);
            }

            set
            {
            }
        }
        /// <summary>
        /// Chosen only from the probe's own display unit: "Celsius" gives °C and any other value
        /// gives °F, regardless of CardSetting.MetricUnit. It is null without a probe.
        /// </summary>
        public string TempProbeChartUnit
        {
            get
            {
                return TempProbeSensor != null ? ((TempProbeSensor.TempProbeDisplayUnit == "Celsius") ? "Temperature in °C" : "Temperature in °F") : null;
            }
            set { }
        }
        /// <summary>
        /// Follows the card's metric setting rather than the probe's display unit, so it can
        /// disagree with TempProbeChartUnit. CardSetting must be set whenever a probe exists.
        /// </summary>
        public string TempProbeUnit
        {
            get
            {
                return TempProbeSensor != null ? (CardSetting.MetricUnit ? "C" : "F") : null;
            }
            set { }
        }
        /// <summary>
        /// Upper gauge bound from the probe's 20 mA value, which is treated as Fahrenheit and
        /// converted when metric, e.g. 212 becomes (212 - 32) * 5 / 9 = 100. The result is rounded
        /// to a whole number, and it is 0 without a probe.
        /// </summary>
        public double TempProbeMaxValue
        {
            get
            {
                if(TempProbeSensor == null)
                {
                    return 0;
                }
                return CardSetting.MetricUnit ? Math.Round(((TempProbeSensor.Sensor20mAValue - 32) * 5) / 9) : Math.Round(TempProbeSensor.Sensor20mAValue);
            }
            set { }
        }

        /// <summary>
        /// Lower bound, converted and rounded the same way from TempProbe4Value.
        /// </summary>
        public double TempProbeMinValue
        {
            get
            {
                if (TempProbeSensor == null)
                {
                    return 0;
                }
                return CardSetting.MetricUnit ? Math.Round(((TempProbeSensor.TempProbe4Value - 32) * 5) / 9) : Math.Round(TempProbeSensor.TempProbe4Value);
            }
            set { }
        }
        /// <summary>
        /// Treats the first entry of the probe's Readings as the current one and converts it to the
        /// card's unit based on its own TempUnit. Returns 0 when there is no probe, no Readings
        /// list or no entry.
        /// </summary>
        public double TempProbeValue
        {
            get
            {
                if(TempProbeSensor == null || TempProbeSensor.Readings == null) { return 0; }
                Reading lastReading = TempProbeSensor.Readings.FirstOrDefault();
                if(lastReading == null) { return 0; }
                if (CardSetting.MetricUnit)
                {
                    // Metric: a Fahrenheit reading of 50 becomes (50 - 32) * 5 / 9 = 10. Anything
                    // not marked "F" is taken as Celsius and only rounded.
                    return lastReading.TempUnit == "F" ? Math.Round(((lastReading.Temp - 32) * 5) / 9, 0) : Math.Round(lastReading.Temp, 0);
                }
                else
                {
                    // Imperial: a Celsius reading of 25 becomes 25 * 1.8 + 32 = 77. Anything not
                    // marked "C" is only rounded.
                    return lastReading.TempUnit == "C" ? Math.Round((lastReading.Temp * 1.8) + 32, 0) : Math.Round(lastReading.Temp, 0);
                }
            }
            set { }
        }
        /// <summary>
        /// Once the display unit is "Celsius" or "Fahrenheit", the legend depends only on the
        /// metric setting: metric gives "Temp °C" and imperial gives "Temp °F". Any other display
        /// unit, or no probe, yields null.
        /// </summary>
        public string TempProbeChartLegend
        {
            get
            {
                return TempProbeSensor != null ? (CardSetting.MetricUnit && TempProbeSensor.TempProbeDisplayUnit == "Fahrenheit" ? "Temp °C" : (!CardSetting.MetricUnit && TempProbeSensor.TempProbeDisplayUnit == "Celsius" ? "Temp °F" : (!CardSetting.MetricUnit && TempProbeSensor.TempProbeDisplayUnit == "Fahrenheit" ? "Temp °F" : (CardSetting.MetricUnit && TempProbeSensor.TempProbeDisplayUnit == "Celsius" ? "Temp °C" : null)))) : null;
            }
            set { }
        }
        /// <summary>
        /// True when DistanceSensors holds at least one sensor; evaluated on each get.
        /// </summary>
        public bool HasDistanceSensor { get { return DistanceSensors.Any(); } set { } }
        /// <summary>
        /// Sends SetChartData down the Volume path instead of the distance and mass path.
        /// </summary>
        public bool IsTank { get; set; }
        public bool HasTempCableSensors { get; set; }
        public bool HasOnlyTempCableSensors { get; set; }
        public bool DisplayVesselImage { get; set; }
        /// <summary>
        /// Read by the temperature properties and by UpdateHudDisplay, so it must be assigned
        /// before those run.
        /// </summary>
        public CardSetting CardSetting { get; set; }
        public string HudDisplay { get; set; }
        /// <summary>
        /// Receives the Distance, Mass, Volume and TempProbe series from SetSeriesChartData. It
        /// must be assigned beforehand, because Add is called on it directly.
        /// </summary>
        public ObservableCollection<SeriesChartData> ChartData { get; set; }
        /// <summary>
        /// Receives the Daily and All Readings series. It must likewise be assigned before
        /// consumption charts are built.
        /// </summary>
        public ObservableCollection<SeriesChartData> ConsumptionChartData { get; set; }
        public string ChartUnit { get; set; }
        public PickerItem SelectedItem { get; set; }
        /// <summary>
        /// SetChartData selects the first entry, Mass, each time it runs.
        /// </summary>
        public ObservableCollection<PickerItem> ChartTypePickList { get; set; } = new ObservableCollection<PickerItem>
        {
            new PickerItem("Mass"),
            new PickerItem("Distance")
        };
        public PickerItem SelectedConsumptionChartItem { get; set; }
        /// <summary>
        /// The names match the type values CalculateDailyConsumptions accepts and the account
        /// setting SetChartData uses to preselect an entry.
        /// </summary>
        public ObservableCollection<PickerItem> ConsumptionChartTypePickList { get; set; } = new ObservableCollection<PickerItem>
        {
            new PickerItem("Daily"),
            new PickerItem("All Readings")
        };
        public string ConsumptionChartUnit { get; set; }
        /// <summary>
        /// Default consumption axis maximum. CalculateDailyConsumptions overwrites it with the
        /// largest daily value, and SetMaxConsumption restores 50 when the maximum is 0.
        /// </summary>
        public double MaxConsumption { get; set; } = 50;
        /// <summary>
        /// Only the first BarnVessels entry's Barn is used; null for a null or empty list.
        /// </summary>
        public Barn Barn
        {
            get
            {
                return BarnVessels != null && BarnVessels.Count > 0 ? BarnVessels[0].Barn : null;
            }
            set
            {
            }
        }
        /// <summary>
        /// Built from VesselType: empty for a missing type or any type containing "Tank". Otherwise
        /// spaces are stripped and ".png" is appended, e.g. "Feed Bin" becomes "FeedBin", which
        /// maps to "VerticalCylindricalConeTopBottom.png".
        /// </summary>
        public string ImageSource
        {
            get
            {
                if(string.IsNullOrEmpty(VesselType) || (VesselType != null && VesselType.Contains("Tank"))) { return string.Empty; } else
                {
                    string vesselType = VesselType.Replace(" ", string.Empty);
                    vesselType = vesselType == "FeedBin" ? "VerticalCylindricalConeTopBottom" : vesselType;
                    return vesselType + ".png";
                }
                
            }
            set
            {
            }
        }
        /// <summary>
        /// Only the first feed group's name is used; null when the list is null or empty.
        /// </summary>
        public string FeedgroupName
        {
            get
            {
                return Feedgroups != null && Feedgroups.Count > 0 ? Feedgroups[0].FeedgroupName : null;
            }
            set
            {
            }
        }
        /// <summary>
        /// Same naming rules as ImageSource with a "_RedAlert" suffix, so changing one mapping
        /// without the other unpairs the normal and alert images.
        /// </summary>
        public string RedAlertImageSource
        {
            get
            {
                if (string.IsNullOrEmpty(VesselType) || (VesselType != null && VesselType.Contains("Tank"))) { return string.Empty; }
                else
                {
                    string vesselType = VesselType.Replace(" ", string.Empty);
                    vesselType = vesselType == "FeedBin" ? "VerticalCylindricalConeTopBottom" : vesselType;
                    return vesselType + "_RedAlert.png";
                }
            }
            set
            {
            }
        }
        #endregion

        #region Vessel Methods
        /// <summary>
        /// Formats the HUD text from LastReading according to CardSetting.HudDisplayValue, rounding
        /// to one decimal and appending the reading's unit. For example, mass 1234.56 with unit
        /// "lb" shows "1234.6lb". An unrecognised setting or a missing reading shows "n/a".
        /// </summary>
        public void UpdateHudDisplay()
        {
            if (LastReading != null)
            {
                switch (CardSetting.HudDisplayValue)
                {
                    // Percent Full and Material Height take their number from the vessel's
                    // PercentFull and MaterialHeight rather than from LastReading, yet still show
                    // "n/a" without a reading.
                    case "Percent Full":
                        HudDisplay = Math.Round(PercentFull, 1).ToString() + "%";
                        break;
                    case "Mass":
                        HudDisplay = Math.Round(LastReading.Mass, 1).ToString() + LastReading.MassUnit;
                        break;
                    case "Volume":
                        HudDisplay = Math.Round(LastReading.Volume, 1).ToString() + LastReading.VolumeUnit;
                        break;
                    case "Material Height":
                        HudDisplay = Math.Round(MaterialHeight, 1).ToString() + LastReading.DistanceUnit;
                        break;
                    default:
                        HudDisplay = "n/a";
                        break;
                }
            }
            else
            {
                HudDisplay = "n/a";
            }

            // An empty property name tells bindings that every property may have changed, so the
            // HUD and all computed properties refresh together.
            OnPropertyChanged(string.Empty);
        }
        public string FillImageSource { get; set; }
        /// <summary>
        /// Appends chart series for this vessel. When type is "Chart", it adds distance and mass
        /// series per distance sensor; any other type produces a single consumption series; tanks
        /// get volume series. Series are added, not replaced, so a second call without clearing the
        /// collections adds each series again. The loop walks this instance's sensors, while the
        /// consumption branch reads the vessel argument's sensors and name.
        /// </summary>
        public void SetChartData(Vessel vessel, string type)
        {
            // Resets the chart picker to its first entry, Mass.
            SelectedItem = ChartTypePickList[0];
            //add chart data
            if (!IsTank)
            {
                foreach (var vesselDistanceSensor in DistanceSensors)
                {
                    // Each reading yields two points, one Mass and one Distance, which
                    // SetSeriesChartData later splits into separate series. Sensors with a null or
                    // empty Readings list add nothing.
                    if (type == "Chart")
                    {
                        List<ChartData> chartData = new List<ChartData>();
                        if (vesselDistanceSensor.Readings?.Count > 0)
                        {
                            chartData.AddRange(vesselDistanceSensor.Readings
                            .Select(reading =>
                            {
                                return new ChartData
                                {
                                    SentDttm = reading.SentDttm,
                                    Value = reading.Mass,
                                    Name = DistanceSensors.Count >= 2 ? vesselDistanceSensor.SensorName : VesselName,
                                    CategoryType = "Mass"
                                };
                            }));

                            chartData.AddRange(vesselDistanceSensor.Readings
                                .Select(reading =>
                                {
                                    return new ChartData
                                    {
                                        SentDttm = reading.SentDttm,
                                        Value = reading.Distance,
                                        Name = DistanceSensors.Count >= 2 ? vesselDistanceSensor.SensorName : VesselName,
                                        CategoryType = "Distance"
                                    };
                                }));
                        }

                        if (chartData.Count != 0)
                        {
                            // With two or more distance sensors, each series carries the sensor
                            // name so the lines can be told apart; with one, it carries the vessel
                            // name.
                            SetSeriesChartData(chartData, DistanceSensors.Count >= 2 ? vesselDistanceSensor.SensorName : VesselName);
                        }
                    } else
                    {
                        List<ChartData> chartData = new List<ChartData>();
                        // Readings come from the average sensor when there are several distance
                        // sensors and it exists; otherwise they come from the first distance
                        // sensor, which must exist because DistanceSensors[0] is indexed.
                        List<Reading> dailyConsumptionData = CalculateDailyConsumptions(vessel, vessel.DistanceSensors.Count > 1 && vessel.AverageDistanceSensor != null ? vessel.AverageDistanceSensor.Readings : vessel.DistanceSensors[0].Readings, "Daily");
                        chartData.AddRange(dailyConsumptionData
                            .Select(reading =>
                            {
                                return new ChartData
                                {
                                    SentDttm = reading.SentDttm,
                                    Value = reading.ConsumedMass,
                                    Name = vessel.VesselName,
                                    CategoryType = "Daily"
                                };
                            }));

                        // The same readings are computed again in All Readings mode, so both
                        // picker options have data ready.
                        List<Reading> allReadConsumptionData = CalculateDailyConsumptions(vessel, vessel.DistanceSensors.Count > 1 && vessel.AverageDistanceSensor != null ? vessel.AverageDistanceSensor.Readings : vessel.DistanceSensors[0].Readings, "All Readings");
                        chartData.AddRange(allReadConsumptionData
                            .Select(reading =>
                            {
                                return new ChartData
                                {
                                    SentDttm = reading.SentDttm,
                                    Value = reading.ConsumedMass,
                                    Name = vessel.VesselName,
                                    CategoryType = "All Readings"
                                };
                            }));

                        // Preselects the consumption picker from the current account's calculation
                        // type, defaulting to Daily when unset. A value matching neither option
                        // leaves the selection null.
                        vessel.SelectedConsumptionChartItem = vessel.ConsumptionChartTypePickList.FirstOrDefault(a => a.Name == (string.IsNullOrEmpty(App.CurrentAccount.ConsumptionCalculationType) ? "Daily" : App.CurrentAccount.ConsumptionCalculationType));
                        // Multi-sensor vessels get an " Avg" suffix on the series name, since the
                        // data came from the average sensor.
                        SetSeriesChartData(chartData, vessel.DistanceSensors?.Count >= 2 ? vessel.VesselName + " Avg" : vessel.VesselName);
                        break; // one consumption series for the vessel, not one per sensor


                    }
                    
                }
            }
            else
            {
                // Produces one Volume series per distance sensor, all named after the vessel.
                foreach (var distanceSensor in DistanceSensors)
                {
                    List<ChartData> chartData = new List<ChartData>();
                    if (distanceSensor.Readings?.Count > 0)
                    {
                        foreach (Reading reading in distanceSensor.Readings)
                        {
                            // Tank levels are read from the text Value; only entries that parse as
                            // numbers become points, and the rest are skipped.
                            if (double.TryParse(reading.Value, out double result))
                            {
                                chartData.Add(new ChartData
                                {
                                    SentDttm = reading.SentDttm,
                                    Value = result,
                                    Name = VesselName,
                                    CategoryType = "Volume"
                                });
                            }
                            
                        }
                    }

                    if(chartData.Count != 0)
                    {
                        SetSeriesChartData(chartData, VesselName);
                    }
                }
            }
            OnPropertyChanged(string.Empty);
        }
        /// <summary>
        /// Builds one TempProbe series from the probe's readings, using each raw Temp value without
        /// unit conversion. Requires a temperature probe with a non-null Readings list, as both are
        /// dereferenced directly.
        /// </summary>
        public void SetTempProbeChartData()
        {
            List<ChartData> chartData = new List<ChartData>();
            if (TempProbeSensor.Readings.Count != 0)
            {
                chartData.AddRange(TempProbeSensor.Readings
                .Select(reading =>
                {
                    return new ChartData
                    {
                        SentDttm = reading.SentDttm,
                        Value = reading.Temp,
                        Name = VesselName,
                        CategoryType = "TempProbe"
                    };
                }));
            }

            if (chartData.Count != 0)
            {
                SetSeriesChartData(chartData, VesselName);
            }
            OnPropertyChanged(string.Empty);
        }
        /// <summary>
        /// Splits the points by CategoryType and adds one SeriesChartData per non-empty category,
        /// all sharing the given name. Distance, Mass, Volume and TempProbe go to ChartData; Daily
        /// and All Readings go to ConsumptionChartData; points in other categories are dropped. For
        /// example, 10 readings on the Chart path give 20 points that become two series of 10.
        /// </summary>
        public void SetSeriesChartData(List<ChartData> data, string name)
        {
            List<ChartData> distance = data.FindAll(d => d.CategoryType == "Distance");
            List<ChartData> mass = data.FindAll(d => d.CategoryType == "Mass");
            List<ChartData> volume = data.FindAll(d => d.CategoryType == "Volume");
            List<ChartData> temp = data.FindAll(d => d.CategoryType == "TempProbe");
            List<ChartData> dailyConsumption = data.FindAll(d => d.CategoryType == "Daily");
            List<ChartData> allReadingsConsumption = data.FindAll(d => d.CategoryType == "All Readings");

            if (distance.Count != 0)
            {
                SeriesChartData seriesChartData = new SeriesChartData
                {
                    CategoryType = "Distance",
                    Name = name,
                    Items = distance
                };

                this.ChartData.Add(seriesChartData);
            }

            if (mass.Count != 0)
            {
                SeriesChartData seriesChartData = new SeriesChartData
                {
                    CategoryType = "Mass",
                    Name = name,
                    Items = mass
                };

                ChartData.Add(seriesChartData);
            }

            if (volume.Count != 0)
            {
                SeriesChartData seriesChartData = new SeriesChartData
                {
                    CategoryType = "Volume",
                    Name = name,
                    Items = volume
                };

                ChartData.Add(seriesChartData);
            }

            if (temp.Count != 0)
            {
                SeriesChartData seriesChartData = new SeriesChartData
                {
                    CategoryType = "TempProbe",
                    Name = name,
                    Items = temp
                };

                ChartData.Add(seriesChartData);
            }

            if (dailyConsumption.Count != 0)
            {
                SeriesChartData seriesChartData = new SeriesChartData
                {
                    CategoryType = "Daily",
                    Name = name,
                    Items = dailyConsumption
                };

                ConsumptionChartData.Add(seriesChartData);
            }

            if (allReadingsConsumption.Count != 0)
            {
                SeriesChartData seriesChartData = new SeriesChartData
                {
                    CategoryType = "All Readings",
                    Name = name,
                    Items = allReadingsConsumption
                };

                ConsumptionChartData.Add(seriesChartData);
            }

            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Maps the material's mass abbreviation to an axis label. An unknown or missing unit keeps
        /// the previous ChartUnit.
        /// </summary>
        public void SetMassUnit()
        {
            ChartUnit = Material?.MassUnit switch
            {
                "T" => "Mass - Tons",
                "lb" => "Mass - Pounds",
                "oz" => "Mass - Ounces",
                "bu" => "Mass - Bushels",
                "kg" => "Mass - Kilograms",
                "MT" => "Mass - Metric Tons",
                "g" => "Mass - Grams",
                _ => ChartUnit
            };
            OnPropertyChanged(string.Empty);
        }
        /// <summary>
        /// Unlike SetMassUnit, an unrecognised unit first clears the label. It then falls back to
        /// the raw DistanceUnit of the first reading of the first distance sensor, which may itself
        /// be null.
        /// </summary>
        public void SetDistanceUnit()
        {
            ChartUnit = Material?.DistanceUnit switch
            {
                "ft" => "Distance - Feet",
                "in" => "Distance - Inches",
                "yd" => "Distance - Yards",
                "m" => "Distance - Meters",
                "cm" => "Distance - Centimeters",
                _ => null
            };
            
            if(string.IsNullOrEmpty(ChartUnit))
            {
                ChartUnit = DistanceSensors?.FirstOrDefault()?.Readings?.FirstOrDefault()?.DistanceUnit;
            }
            OnPropertyChanged(string.Empty);
        }
        /// <summary>
        /// Falls back to the Units text of the first distance sensor's first reading when the
        /// material's volume unit is not listed.
        /// </summary>
        public void SetVolumeUnit()
        {
            ChartUnit = Material?.VolumeUnit switch
            {
                "gal" => "Volume - Gallons",
                "ft3" => "Volume - Cubic Feet",
                "in3" => "Volume - Cubic Inch",
                "oz" => "Volume - Ounces",
                "bu" => "Volume - Bushels",
                "m3" => "Volume - Cubic Meter",
                "cm3" => "Volume - Cubic Centimeter",
                "L" => "Volume - Liters",
                "mL" => "Volume - Milliliter",
                "yd3" => "Volume - Cubic Yard",
                _ => null
            };

            if (string.IsNullOrEmpty(ChartUnit))
            {
                ChartUnit = DistanceSensors?.FirstOrDefault()?.Readings?.FirstOrDefault()?.Units;
            }
            OnPropertyChanged(string.Empty);
        }
        /// <summary>
        /// Turns a sensor's readings into one consumption Reading per calendar day, dated at that
        /// day's midnight. Daily mode derives each day's value from mass changes, while All
        /// Readings mode adds up the ConsumedMass already stored on each reading of the day. Either
        /// way the largest daily value is written to vessel.MaxConsumption. Empty input returns an
        /// empty list and leaves it unchanged.
        /// </summary>
        public static List<Reading> CalculateDailyConsumptions(Vessel vessel, List<Reading> readings, string type)
        {
            List<Reading> consumptionReadings = new List<Reading>();
            readings ??= new List<Reading>(); // a sensor whose readings request failed
            // GroupBy is deferred, so grouping only happens when the groups are enumerated below.
            // Groups follow the order in which each day first appears in the input.
            var readingsGroupedByDays = GroupByDay(readings);

            // Returning here keeps an empty sequence away from the Max call at the end, which
            // throws on empty input.
            if (readings.Count < 1) return consumptionReadings;
            if (type == "Daily")
            {
                readingsGroupedByDays.ForEach(group =>
                {
                    var dayReadings = new List<Reading>(group.ToList());
                    if (dayReadings.Count > 0)
                    {
                        // Mass change is measured between the day's last entry and its first, by
                        // list position rather than timestamp. A day with one reading compares it
                        // with itself and yields 0.
                        Reading currentReading = dayReadings[^1];
                        Reading lastReading = dayReadings[0];

                        double consumptionSum = 0.0;
                        // Without a recorded fill time, every day uses the simple difference,
                        // clamped so a negative change counts as 0. For example, masses 10 first
                        // and 14 last give 4, but 14 and 10 give 0.
                        if (vessel.FillDttm != DateTime.MinValue)
                        {
                            // The fill only counts if FillDttm lies between the SentDttm of the
                            // day's last entry and that of its first entry, inclusive.
                            if(dayReadings[^1].SentDttm <= vessel.FillDttm && vessel.FillDttm <= lastReading.SentDttm)
                            {
                                // Only a reading stamped exactly at FillDttm splits the day;
                                // otherwise the simple difference is used.
                                int matchingIntervalIndex = dayReadings.
                                                        FindIndex(r => r.SentDttm == vessel.FillDttm); // Check if there's a matching fill dttm
                                if (matchingIntervalIndex != -1)
                                {
                                    var fillReading = dayReadings[matchingIntervalIndex];
                                    var old = matchingIntervalIndex > 0 ? dayReadings[matchingIntervalIndex - 1] : null;

                                    // With the fill at index 0, the fill reading is the first
                                    // entry itself, so its difference is 0 and the day reports no
                                    // consumption.
                                    switch (matchingIntervalIndex)
                                    {
                                        case <= 0:
                                            {
                                                if (matchingIntervalIndex < 0)
                                                {
                                                    double startCalc = currentReading.Mass - old.Mass;
                                                    consumptionSum += startCalc >= 0 ? startCalc : 0;
                                                }
                                                else
                                                {
                                                    double fillCalc = fillReading.Mass - lastReading.Mass;
                                                    consumptionSum += fillCalc >= 0 ? fillCalc : 0;
                                                }

                                                break;
                                            }
                                        default:
                                            {
                                                // With the fill at the day's last entry, only the
                                                // step from the entry just before it to the last
                                                // entry counts.
                                                if (matchingIntervalIndex >= dayReadings.Count - 1)
                                                {
                                                    double startCalc = currentReading.Mass - old.Mass;
                                                    consumptionSum += startCalc >= 0 ? startCalc : 0;
                                                }
                                                else
                                                {
                                                    // With the fill in the middle, the result is the
                                                    // change from the entry before the fill to the last
                                                    // entry plus the change from the first entry to the
                                                    // fill, each clamped at 0. For example, masses [10,
                                                    // 12, 5, 14] with the fill at index 2 give (14 - 12)
                                                    // + max(5 - 10, 0) = 2.
                                                    if (old != null)
                                                    {
                                                        double oldCalc = currentReading.Mass - old.Mass;
                                                        consumptionSum += oldCalc >= 0 ? oldCalc : 0;
                                                    }

                                                    if (fillReading != null)
                                                    {
                                                        double fillCalc = fillReading.Mass - lastReading.Mass;
                                                        consumptionSum += fillCalc >= 0 ? fillCalc : 0;
                                                    }
                                                }

                                                break;
                                            }
                                    }
                                }
                                else
                                {
                                    double calc = currentReading.Mass - lastReading.Mass;
                                    consumptionSum += calc >= 0 ? calc : 0;
                                }
                            }
                            else
                            {
                                double calc = currentReading.Mass - lastReading.Mass;
                                consumptionSum += calc >= 0 ? calc : 0;
                            }
                        }
                        else
                        {
                            double calc = currentReading.Mass - lastReading.Mass;
                            consumptionSum += calc >= 0 ? calc : 0;
                        }

                        // Stamped with the group key, which is the day's date at midnight.
                        Reading consumptionR = new Reading
                        {
                            ConsumedMass = consumptionSum,
                            SentDttm = group.Key
                        };

                        consumptionReadings.Add(consumptionR);
                    }
                });
            }
            else
            {
                // Each day's total is the sum of the ConsumedMass values already present on its
                // readings.
                readingsGroupedByDays.ForEach(group =>
                {
                    consumptionReadings.Add(SumDayConsumption(group.ToList(), vessel));
                });
            }
            // At least one reading guarantees at least one day, so Max always has a value to
            // compare.
            vessel.MaxConsumption = consumptionReadings.Max(r => r.ConsumedMass);
            return consumptionReadings;
        }
        /// <summary>
        /// Groups by the date part of SentDttm, dropping the time of day.
        /// </summary>
        private static IEnumerable<IGrouping<DateTime, Reading>> GroupByDay(List<Reading> readings)
        {
            return readings
                    .GroupBy(r => r.SentDttm.Date);
        }
        private static Reading SumDayConsumption(List<Reading> readings, Vessel vessel)
        {
            return SumConsumption(readings);
        }

        /// <summary>
        /// An empty list gives a new, empty Reading. Otherwise the result is dated to the first
        /// entry's day and holds the sum of ConsumedMass, e.g. 1.5, 2 and 0.5 give 4.
        /// </summary>
        private static Reading SumConsumption(List<Reading> readings)
        {
            if (readings.Count == 0) return new Reading();

            double sum = 0.0;

            readings.ForEach(record =>
            {
                sum += record.ConsumedMass;
            });

            return new Reading
            {
                SentDttm = readings[0].SentDttm.Date,
                ConsumedMass = sum
            };
        }

        /// <summary>
        /// Sets the consumption axis maximum and label from the series points of the given type. A
        /// null vessel leaves both unchanged but still raises the change notification.
        /// </summary>
        public void SetMaxConsumption(SeriesChartData seriesDataSource, Vessel vessel, string type)
        {
            if (vessel != null)
            {
                double max = 0;

                max = (type == "Daily" ? seriesDataSource.Items.FindAll(d => d.CategoryType == "Daily") : seriesDataSource.Items.FindAll(d => d.CategoryType == "All Readings"))
                                                  .Max(r => r.Value);

                // The largest value is rounded up to a whole number, e.g. 37.2 becomes 38. A
                // maximum of 0 falls back to the default 50.
                MaxConsumption = max == 0 ? 50 : Math.Ceiling(max);

                // The label joins the type and the spelled-out mass unit, e.g. "Daily-Kilograms".
                // An unknown unit is shown as its raw abbreviation.
                ConsumptionChartUnit = type + "-" + (vessel.Material?.MassUnit switch
                {
                    "T" => "Tons",
                    "lb" => "Pounds",
                    "oz" => "Ounces",
                    "bu" => "Bushels",
                    "kg" => "Kilograms",
                    "MT" => "Metric Tons",
                    "g" => "Grams",
                    _ => vessel.Material?.MassUnit
                });
            }
            OnPropertyChanged(string.Empty);
        }

        
        #endregion
    }
}
