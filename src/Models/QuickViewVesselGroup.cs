/*
 * Builds the chart state a quick view shows for a group of vessels: series lists for the level and
 * consumption charts, axis maximums and unit labels. SetGroupChartData sorts incoming points into
 * series by category. The SetGroupMax methods derive MaxChartValue or MaxConsumptionChartValue and
 * a label from the Vessels list, falling back to sensor readings when the material's unit code is
 * not recognised. The mass, distance and volume methods all write MaxChartValue and
 * ChartCategoryUnit, so whichever ran last decides what the level chart shows. Each method raises
 * one change notification after its fields are set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using SymeVex.Models.QuickView;
using SymeVex.ViewModels;

namespace SymeVex.Models
{
    public class QuickViewVesselGroup : BaseViewModel

    {
        public string GroupId { get; set; }
        
        public string GroupName { get; set; }

        public string ChartCategoryUnit { get; set; }
        
        public string ConsumptionChartCategoryUnit { get; set; }
        
        public bool HasDistanceSensor { get; set; }
        
        /// <summary>
        /// The axis maximum stays at 50 until a SetGroupMax method runs, and the mass, distance and
        /// consumption methods restore 50 when the largest value is zero.
        /// </summary>
        public double MaxChartValue { get; set; } = 50;
        public double MaxConsumptionChartValue { get; set; } = 50;

        /// <summary>
        /// Holds Distance, Mass and Volume series; it is not created here, so it must be assigned
        /// before SetGroupChartData adds to it.
        /// </summary>
        public  ObservableCollection<SeriesChartData> ChartData { get; set; }
        /// <summary>
        /// Holds Daily and All Readings series and, like ChartData, must be assigned before
        /// SetGroupChartData runs.
        /// </summary>
        public  ObservableCollection<SeriesChartData> ConsumptionChartData { get; set; }
        public ObservableCollection<PickerItem>  ChartTypePickList { get; set; }
        = new ObservableCollection<PickerItem> {new PickerItem("Mass"), new PickerItem("Distance") };

        public ObservableCollection<PickerItem> ConsumptionChartTypePickList { get; set; }
                                                                 = new ObservableCollection<PickerItem>
                                                                 {
                                                                     new PickerItem("Daily"), new PickerItem("All Readings"),
                                                                 };
        
        public PickerItem SelectedChartItem { get; set; }
        public PickerItem SelectedConsumptionChartItem { get; set; }

        public List<Models.Vessel.Vessel> Vessels { get; set; } 
        public CardSetting CardSettings { get; set; }
        
        public bool SameTruck { get; set; }
        
        public void UpdateCardSetting(CardSetting cardSetting)
        {
            CardSettings = cardSetting;
            OnPropertyChanged();
        }

        
       /// <summary>
       /// Splits one vessel's points by CategoryType into at most five series, each named after the
       /// vessel. A category with no points adds no series, and points with any other category are
       /// dropped. Each call appends, so calling it for three vessels that all have mass data
       /// leaves three Mass series in ChartData.
       /// </summary>
       public void SetGroupChartData(List<ChartData> data, string vesselName)
        {
            var distance =  data.FindAll(d => d.CategoryType == "Distance");
            var mass = data.FindAll(d => d.CategoryType == "Mass");
            var volume = data.FindAll(d => d.CategoryType == "Volume");
            var daily = data.FindAll(d => d.CategoryType == "Daily");
            var allReadings = data.FindAll(d => d.CategoryType == "All Readings");
            // Level categories go to ChartData, while Daily and All Readings go to
            // ConsumptionChartData further down.
            if (distance.Count != 0)
            {
                var distanceSeries = new SeriesChartData()
                {
                    CategoryType = "Distance",
                    Name = vesselName,
                    Items = distance
                };
                ChartData.Add(distanceSeries);
                
            }

            if (mass.Count != 0)
            {
                var massSeries = new SeriesChartData()
                {
                    CategoryType = "Mass",
                    Name = vesselName,
                    Items = mass
                };
                ChartData.Add(massSeries);
            }
            
            
            if (volume.Count != 0)
            {
                var volumeSeries = new SeriesChartData()
                {
                    CategoryType = "Volume",
                    Name = vesselName,
                    Items = volume
                };
                ChartData.Add(volumeSeries);
            }
            
            if (daily.Count != 0)
            {
                var dailySeries = new SeriesChartData()
                {
                    CategoryType = "Daily",
                    Name = vesselName,
                    Items = daily
                };
                ConsumptionChartData.Add(dailySeries);
            }
            
            if (allReadings.Count != 0)
            {
                var allReadingsSeries = new SeriesChartData()
                {
                    CategoryType = "All Readings",
                    Name = vesselName,
                    Items = allReadings
                };
                ConsumptionChartData.Add(allReadingsSeries);
            }


            OnPropertyChanged();

        }
        
        /// <summary>
        /// Sets the axis maximum to the largest MaxMass among Vessels, rounded up, so 123.4 gives
        /// 124 and 0 gives the default 50. The label comes from the first vessel's material mass
        /// unit, so "kg" becomes "Mass - Kilograms". With a null or empty Vessels list nothing
        /// changes, but the notification still fires.
        /// </summary>
        public void SetGroupMaxMass()
        {
            if (Vessels != null && Vessels.Count != 0)
            {
                var maxValue = Vessels.Max(v => v.MaxMass);
                MaxChartValue = maxValue == 0 ? 50 : Math.Ceiling(maxValue);

                ChartCategoryUnit = Vessels.FirstOrDefault()?.Material?.MassUnit switch
                {
                    "T" => "Mass - Tons",
                    "lb" => "Mass - Pounds",
                    "oz" => "Mass - Ounces",
                    "bu" => "Mass - Bushels",
                    "kg" => "Mass - Kilograms",
                    "MT" => "Mass - Metric Tons",
                    "g" => "Mass - Grams",
                    _ => null

                };

                // An unknown or missing unit code leaves the label null, so the raw mass unit of
                // the first reading of the first vessel's first distance sensor is used instead,
                // and that may itself be null.
                if (string.IsNullOrEmpty(ChartCategoryUnit))
                {
                    ChartCategoryUnit = Vessels.FirstOrDefault()?.DistanceSensors.FirstOrDefault()?.Readings.FirstOrDefault()
                        ?.MassUnit;
                }
            }
            OnPropertyChanged();
        }
        
        /// <summary>
        /// Applies the same rules as SetGroupMaxMass to MaxDistance and the material's distance
        /// unit, so "ft" with a largest value of 9.2 gives "Distance - Feet" and an axis of 10.
        /// </summary>
        public void SetGroupMaxDistance()
        {
            if (Vessels != null && Vessels.Count != 0)
            {
                var maxValue = Vessels.Max(v => v.MaxDistance);
                MaxChartValue = maxValue == 0 ? 50 : Math.Ceiling(maxValue);

                ChartCategoryUnit = Vessels.FirstOrDefault()?.Material?.DistanceUnit switch
                {
                    "ft" => "Distance - Feet",
                    "in" => "Distance - Inches",
                    "yd" => "Distance - Yards",
                    "m" => "Distance - Meters",
                    "cm" => "Distance - Centimeters",
                    _ => null

                };
                
                if (string.IsNullOrEmpty(ChartCategoryUnit))
                {
                    ChartCategoryUnit =  Vessels.FirstOrDefault()?.DistanceSensors.FirstOrDefault()?.Readings.FirstOrDefault()?.DistanceUnit;
                }

            }
            OnPropertyChanged();
        }
        
        /// <summary>
        /// Takes the largest value among the series' points of the chosen category: "Daily" selects
        /// Daily points and any other type selects All Readings points. At least one such point
        /// must exist, since Max over an empty list throws. An unrecognised mass unit code is kept
        /// as it is, rather than falling back to sensor readings.
        /// </summary>
        public void SetGroupMaxConsumption(SeriesChartData seriesDataSource, string type)
        {
            if(Vessels != null && Vessels.Count != 0)
            {
                double maxValue = 0;
               var readingsSource = new List<ChartData>();
               
               if (type == "Daily")
               {
                   readingsSource = seriesDataSource.Items.FindAll(d => d.CategoryType == "Daily");
                   maxValue = readingsSource.Max(r => r.Value);
               }
               else
               {
                   readingsSource = seriesDataSource.Items.FindAll(d => d.CategoryType == "All Readings");
                    maxValue = readingsSource.Max(r => r.Value);

               }
               MaxConsumptionChartValue = maxValue == 0 ? 50 : Math.Ceiling(maxValue);


               // The switch binds before the concatenation, so type "Daily" with unit "lb" gives
               // "Daily-Pounds", and a null unit gives "Daily-".
               ConsumptionChartCategoryUnit = $"{type}-" + Vessels.FirstOrDefault()?.Material?.MassUnit switch
                {
                    "T" => $"Tons",
                    "lb" => $"Pounds",
                    "oz" => $"Ounces",
                    "bu" => $"Bushels",
                    "kg" => $"Kilograms",
                    "MT" => $"Metric Tons",
                    "g" => $"Grams",
                    _ => Vessels.FirstOrDefault()?.Material?.MassUnit

                };
            }
            
            OnPropertyChanged();
        }
        
        /// <summary>
        /// Uses the largest MaxVolume without rounding up, and when that is zero it uses the
        /// largest Capacity instead. For example, volumes that are all 0 with capacities of 500 and
        /// 800 give an axis of 800.
        /// </summary>
        public void SetGroupMaxVolume()
        {
            if (Vessels != null && Vessels.Count != 0)
            {
                MaxChartValue = Vessels.Max(v => v.MaxVolume);
                MaxChartValue = MaxChartValue == 0 ? Vessels.Max(v => v.Capacity) : MaxChartValue;
                
                ChartCategoryUnit = Vessels.FirstOrDefault()?.Material?.VolumeUnit switch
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

                // Falls back to the generic Units text of the first reading of the first vessel's
                // first distance sensor.
                if (string.IsNullOrEmpty(ChartCategoryUnit))
                {
                    ChartCategoryUnit = Vessels.FirstOrDefault()?.DistanceSensors.FirstOrDefault()?.Readings.FirstOrDefault()
                        ?.Units;
                }
            }
            OnPropertyChanged();
        }
    }
}
