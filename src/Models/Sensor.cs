/*
 * Models a sensor and turns its temperature readings into chart series for each of its nodes, in
 * both Fahrenheit and Celsius. GetTemperatureReadingForChart fetches readings through the vessel
 * service resolved in the constructor, groups them by node and passes each node's points to
 * SetChartData. SetMaxMinTemperature then derives the axis bounds and unit label from Readings.
 * Reading values are text read as Fahrenheit, and values that do not parse as numbers are skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SymeVex.Interfaces;
using SymeVex.Models.QuickView;
using SymeVex.Models.Vessel;
using SymeVex.ViewModels;
using Xamarin.Forms;

namespace SymeVex.Models
{
    public class Sensor: BaseViewModel
    {
        /// <summary>
        /// Resolved from the Xamarin.Forms DependencyService when each Sensor is constructed.
        /// </summary>
        private readonly IVesselService _vesselService;
        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public string SensorId { get; set; } //uniqueidentifier
        public string SensorName { get; set; }
        public string NormalizedSensorName { get; set; }
        public string DisplayName { get; set; }
        public DateTime CreatedDttm { get; set; }
        public DateTime UpdateDttm { get; set; }
        public string Status { get; set; } //nvarchar(50)
        public double StatusCheckRate { get; set; }
        public DateTime LastCheckedInDttm { get; set; }
        public double TempProbe4Value { get; set; }
        public double TempProbe20Value { get; set; }
        public double Sensor4mAValue { get; set; }
        public double Sensor20mAValue { get; set; }
        public string TempProbeDisplayUnit { get; set; }
        public Gateway Gateway { get; set; }
        public SensorType SensorType { get; set; }

        public List<Reading> Readings { get; set; }

        public List<Reading> FilteredReadingsForDashBoard { get; set; }
        
        public List<Reading> ConsumptionReadingsForDashBoard { get; set; }
        
        public List<Node> Nodes { get; set; }
        
        //Temperature Probe Fields(not mapped to DB)
        public double AverageTemperature { get; set; }
        
        public double MinTemperature { get; set; }
        
        public double MaxTemperature { get; set; }

        public double ChartMaxValue { get; set; }
        
        public double ChartMinValue { get; set; }
        
        public Reading LatestReading { get; set; }

        public Subscription Subscription { get; set; }
        
        public VesselBase Vessel { get; set; }
        public List<VesselSensor> VesselSensors { get; set; }

        public ObservableCollection<SeriesChartData> TemperatureChartData { get; set; }
        
        public string ChartUnit { get; set; }
        
        public PickerItem SelectedItem { get; set; }
        
        public ObservableCollection<PickerItem>  ChartTypePickList 
        { 
            get; set;
        }
        = new ObservableCollection<PickerItem> {new PickerItem("Celsius"), new PickerItem("Fahrenheit")};
        
        public DateTime CutOffDttm { get; set; }

        public Sensor()
        {
            _vesselService = DependencyService.Get<IVesselService>();
            // The property initialiser runs before this body, so index 1 exists and selects
            // Fahrenheit as the default chart unit.
            SelectedItem = ChartTypePickList[1];
        }

        /// <summary>
        /// The passed sensor's Readings are replaced by those fetched for the given time, with
        /// SentDttm converted to local time, and its TemperatureChartData is replaced with an empty
        /// collection. Nodes and Readings of this instance are then grouped. Each node with at
        /// least one reading gets a sorted copy, oldest first, with the newest as LastReading.
        /// Nodes with no readings keep their previous Readings and add no series.
        /// </summary>
        public async Task GetTemperatureReadingForChart(Sensor sensor, DateTime dateTime)
        {
            sensor.Readings = await _vesselService.GetVesselReadingsOnSelectedDttm(dateTime, sensor.SensorId);
            foreach (var reading in sensor.Readings)
            {
                reading.SentDttm = reading.SentDttm.ToLocalTime();
            }
            sensor.TemperatureChartData = new ObservableCollection<SeriesChartData>();
            Nodes.ForEach(n =>
            {
                // Readings without a Node are left out of every series.
                var res = Readings.FindAll(r => r.Node != null && r.Node.NodeId == n.NodeId);
                if (res.Count != 0)
                {
                    n.Readings = new List<Reading>(res);
                    n.Readings.Sort((a, b) => a.SentDttm.CompareTo(b.SentDttm));
                    n.LastReading = n.Readings.LastOrDefault();
                    var fahrenheitData = new List<ChartData>();
                    var celsiusData = new List<ChartData>();
                    foreach (var reading in n.Readings)
                    {
                        // An unparseable value adds no point to either list, so both lists stay
                        // the same length.
                        if (double.TryParse(reading.Value, out var tempFahrenheit))
                        {
                            var chartData = new ChartData()
                            {
                                SentDttm = reading.SentDttm,
                                Value = tempFahrenheit,
                                Name = reading.Node.ShortNodeName,
                                CategoryType = "Fahrenheit" 
                            };
                            fahrenheitData.Add(chartData);

                            // Converts with (F - 32) * 5 / 9, so 212 gives 100 and 50 gives 10.
                            var chartDataCelsius = new ChartData()
                            {
                                SentDttm = reading.SentDttm,
                                Value = ((tempFahrenheit - 32) * 5 / 9),
                                Name = reading.Node.ShortNodeName,
                                CategoryType = "Celsius" 
                            };
                            celsiusData.Add(chartDataCelsius);
                        }
                    }
                    // Each node adds two series under the same name, told apart by CategoryType.
                    SetChartData(fahrenheitData, n.ShortNodeName);
                    SetChartData(celsiusData, n.ShortNodeName, true);
                }
            });
            OnPropertyChanged();
        }

        /// <summary>
        /// Appends one series to TemperatureChartData, which must already be created.
        /// </summary>
        public void SetChartData(List<ChartData> chartList, string ShortNodeName, bool celsius = false)
        {
            TemperatureChartData.Add( new SeriesChartData
            {
                CategoryType = celsius ? "Celsius": "Fahrenheit",
                Name = ShortNodeName,
                Items = chartList
            });
            OnPropertyChanged();
        }
        
        /// <summary>
        /// Parses every reading value. Unparseable values become null and are ignored by Max and
        /// Min, and if none parse or Readings is empty, both bounds become 0. Bounds use the same
        /// conversion as the chart, so a range of 32 to 212 becomes 0 to 100 in Celsius.
        /// </summary>
        public void SetMaxMinTemperature(bool celsius)
        {
            var temperatures = Readings.Select(r => double.TryParse(r.Value, out var t) ? t : (double?)null).ToList();
            var maxFahrenheit = temperatures.Max() ?? 0;
            var minFahrenheit = temperatures.Min() ?? 0;
            
            ChartMaxValue = celsius ? ((maxFahrenheit - 32) * 5 / 9) : maxFahrenheit;
            ChartMinValue = celsius ? ((minFahrenheit - 32) * 5 / 9) : minFahrenheit;
            ChartUnit = celsius ? "Temperature - Celsius": "Temperature - Fahrenheit";
            if (string.IsNullOrEmpty(ChartUnit))
            {
                ChartUnit = Readings.FirstOrDefault()?.Units;
            }
            OnPropertyChanged();
        }
    }
}
