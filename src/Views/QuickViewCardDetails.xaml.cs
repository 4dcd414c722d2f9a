/*
 * Draws reading charts on a modal details page, building each chart only when its expander is
 * opened. Opening an expander raises PropertyChanged, and GetChartData or GetTempProbeChartData
 * loads the last seven days of readings for the Vessel or Sensor bound to the chart container. The
 * matching Create method then builds a fresh RadCartesianChart, swaps it into the layout and
 * replaces the legend. SetChartData sets the axes and adds a bar or line series. Picker changes
 * redraw from data already loaded without fetching again, and named child controls are found by
 * name under the expander or picker parent.
 */
using SymeVex.Converters.QuickView;
using SymeVex.Models;
using SymeVex.Models.QuickView;
using SymeVex.Models.Vessel;
using SymeVex.ViewModels;
using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.Primitives;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AppleSpecific;

namespace SymeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickViewCardDetails : ContentPage
    {
        /// <summary>
        /// Same object as BindingContext, kept typed so handlers can call its reading-fetch
        /// methods.
        /// </summary>
        QuickViewCardDetailsViewModel ViewModel;

        public QuickViewCardDetails(QuickViewCardDetailsViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = ViewModel = viewModel;
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("QuickView Card Details event");
        }

        /// <summary>
        /// Acts only when IsExpanded turns true, so collapsing does nothing and every re-expand
        /// fetches again. A "Chart" header selects the main chart container, and any other header
        /// is treated as the consumption chart.
        /// </summary>
        private async void GetChartData(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(RadExpander.IsExpanded)) return;
            var expander = sender as RadExpander;
            if (expander is null || !expander.IsExpanded)
                return;
            StackLayout chartContainer;
            if (expander.HeaderText == "Chart")
            {
                chartContainer = expander.FindByName("chartContainer") as StackLayout;
            }
            else {
                chartContainer = expander.FindByName("consumptionChartContainer") as StackLayout;
            }
            // The container's binding context picks the data source: a Vessel is loaded through
            // the view model, and anything else is treated as a Sensor with temperature readings.
            if (chartContainer?.BindingContext is Vessel vessel)
            {
                // Tanks get a one-item picker list holding only "Volume", which is then selected,
                // so the switch in CreateCharts takes its Volume case.
                if (expander.HeaderText == "Chart" && vessel.IsTank)
                {
                    vessel.ChartTypePickList = new ObservableCollection<PickerItem>
                    {
                        new PickerItem("Volume")
                    };
                    vessel.SelectedItem = vessel.ChartTypePickList[0];
                }
                // CreateCharts reads the vessel's chart data, so the fetch is awaited first; the
                // window starts seven days before now.
                await ViewModel.GetReadingForChart(vessel, DateTime.Now.AddDays(-7), expander.HeaderText);
                CreateCharts(chartContainer, vessel, null, expander.HeaderText);
            }
            else
            {
                var sensor = chartContainer.BindingContext as Sensor;
                await sensor.GetTemperatureReadingForChart(sensor, DateTime.Now.AddDays(-7));
                CreateCharts(chartContainer, null, sensor, expander.HeaderText);
            }
        }

        /// <summary>
        /// Temperature-probe variant with the same expand filter and a fixed container name.
        /// </summary>
        private async void GetTempProbeChartData(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(RadExpander.IsExpanded)) return;
            var expander = sender as RadExpander;
            if (expander is null || !expander.IsExpanded)
                return;
            var chartContainer = expander.FindByName("tempProbeChartContainer") as StackLayout;
            if (chartContainer.BindingContext is Vessel vessel)
            {
                await ViewModel.GetReadingForTempProbeChart(vessel, DateTime.Now.AddDays(-7));
                CreateTempProbeCharts(chartContainer, vessel);
            }
        }

        /// <summary>
        /// Plots a single line series from the first ChartData entry whose CategoryType is
        /// "TempProbe", with the axis bounded by the vessel's TempProbeMinValue and
        /// TempProbeMaxValue. If no entry matches, an empty chart is still added.
        /// </summary>
        void CreateTempProbeCharts(StackLayout chartContainer, Vessel vessel)
        {
            var chartLayout = (StackLayout)chartContainer.FindByName("tempProbeChartLayout");
            if (chartLayout is null)
                return;
            var chart = new RadCartesianChart()
            {
                HeightRequest = 300
            };
            if (vessel != null)
            {
                if (vessel.ChartData is null || vessel.ChartData.Count == 0)
                    return;
                // Clearing happens only after the data check, so an empty result leaves the
                // previous chart on screen.
                chartLayout.Children.Clear();
                foreach (var singleChartData in vessel.ChartData)
                {
                    if (singleChartData.CategoryType == "TempProbe")
                    {
                        SetChartData(chart, singleChartData, vessel.TempProbeMaxValue, singleChartData.Name, vessel.TempProbeMinValue);
                        // Stops at the first match, so later "TempProbe" entries are ignored.
                        break;
                    }
                }
            }
            chartLayout.Children.Add(chart);
            var radLegend = new RadLegend()
            {
                LegendProvider = chart,
                LegendItemFontSize = 15,
                LegendItemIconSize = new Size(10, 10),
                Orientation = LegendOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            var legendContainer = chartLayout.FindByName("tempProbeChartLegends") as StackLayout;
            // The legend container holds one legend, so the old first child is swapped for the new
            // one rather than stacking another legend on each redraw.
            if (legendContainer?.Children.Count != 0)
            {
                legendContainer.Children.RemoveAt(0);
                legendContainer.Children.Add(radLegend);
            }
            else
            {
                legendContainer.Children.Add(radLegend);
            }
        }

        /// <summary>
        /// "All Readings" and "Daily" come from the consumption picker, and any other name redraws
        /// the main chart. Expanders are looked up through picker.Parent, so the picker must sit
        /// under the same parent as the named expander. Only data already on the model is redrawn.
        /// </summary>
        void Picker_SelectionChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker is null)
                return;
            var selectedItem = picker.SelectedItem as PickerItem;
            if (selectedItem?.Name == "All Readings" || selectedItem?.Name == "Daily")
            {
                var expander = picker.Parent.FindByName("consumptionExpander") as RadExpander;
                var chartContainer = expander?.FindByName("consumptionChartContainer") as StackLayout;
                if (chartContainer is null)
                    return;
                var vessel = chartContainer.BindingContext as Vessel;
                // At most one of these casts succeeds; CreateCharts checks vessel before sensor.
                var sensor = chartContainer.BindingContext as Sensor;
                CreateCharts(chartContainer, vessel, sensor, "Consumption");
            }
            else
            {
                var expander = picker.Parent.FindByName("expander") as RadExpander;
                var chartContainer = expander?.FindByName("chartContainer") as StackLayout;
                if (chartContainer is null)
                    return;
                var vessel = chartContainer.BindingContext as Vessel;
                var sensor = chartContainer.BindingContext as Sensor;
                CreateCharts(chartContainer, vessel, sensor, "Chart");
            }
        }

        public async void CloseBtn_Click(object sender, EventArgs e)
        {
            // The page is shown modally, so popping the modal stack closes it.
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// A type of "Chart" selects the main layout and legend names, and any other value selects
        /// the consumption ones. A new chart is built on every call.
        /// </summary>
        void CreateCharts(StackLayout chartContainer, Vessel vessel, Sensor sensor, string type)
        {
            var chartLayout = type == "Chart" ? (StackLayout)chartContainer.FindByName("chartLayout") :
                (StackLayout)chartContainer.FindByName("consumptionChartLayout");
            var chart = new RadCartesianChart()
            {
                HeightRequest = 300
            };
            if (chartLayout is null)
                return;
           
            // Cleared before the data checks, so an early return on empty data leaves the layout
            // blank.
            chartLayout.Children.Clear();
            if (vessel != null)
            {
                if (type == "Chart")
                {
                    if (vessel.ChartData is null || vessel.ChartData.Count == 0)
                        return;
                    chartLayout.Children.Clear();
                    foreach (var singleChartData in vessel.ChartData)
                    {
                        // The selected picker name decides which category is plotted. The continue
                        // moves on to the next entry, so every matching entry adds a series to the
                        // same chart. Each SetChartData call replaces both axes, so the last
                        // match's bounds win.
                        switch (vessel.SelectedItem.Name)
                        {
                            case "Mass":
                                if (singleChartData.CategoryType == "Mass")
                                {
                                    vessel.SetMassUnit();
                                    SetChartData(chart, singleChartData, vessel.MaxMass, singleChartData.Name, 0);
                                }
                                continue;
                            case "Distance":
                                if (singleChartData.CategoryType == "Distance")
                                {
                                    vessel.SetDistanceUnit();
                                    SetChartData(chart, singleChartData, vessel.MaxDistance, singleChartData.Name, 0);
                                }
                                continue;
                            case "Volume":
                                if (singleChartData.CategoryType == "Volume")
                                {
                                    vessel.SetVolumeUnit();
                                    // Falls back to Capacity when MaxVolume is 0, so with
                                    // MaxVolume 0 and Capacity 500 the axis runs from 0 to 500.
                                    SetChartData(chart, singleChartData, vessel.MaxVolume == 0 ? vessel.Capacity : vessel.MaxVolume, singleChartData.Name, 0);
                                }
                                continue;
                        }
                    }
                }
                else
                {
                    if (vessel.ConsumptionChartData is null || vessel.ConsumptionChartData.Count == 0)
                        return;
                    foreach (var singleChartData in vessel.ConsumptionChartData)
                    {
                        // Here break leaves only the switch, and the loop still goes through every
                        // entry, as continue does above.
                        switch (vessel.SelectedConsumptionChartItem.Name)
                        {
                            case "Daily":
                                if (singleChartData.CategoryType == "Daily")
                                {
                                    // MaxConsumption is recomputed for each matching entry before
                                    // SetChartData reads it.
                                    vessel.SetMaxConsumption(singleChartData, vessel, vessel.SelectedConsumptionChartItem.Name);
                                    SetChartData(chart, singleChartData, vessel.MaxConsumption, singleChartData.Name, 0);
                                }
                                break;

                            case "All Readings":
                                if (singleChartData.CategoryType == "All Readings")
                                {
                                    vessel.SetMaxConsumption(singleChartData, vessel, vessel.SelectedConsumptionChartItem.Name);
                                    SetChartData(chart, singleChartData, vessel.MaxConsumption, singleChartData.Name, 0);
                                }
                                break;
                        }

                    }
                }
            }
            else if (sensor != null)
            {
                if (sensor.TemperatureChartData is null || sensor.TemperatureChartData.Count == 0)
                    return;
                chartLayout.Children.Clear();
                foreach (var singleChartData in sensor.TemperatureChartData)
                {
                    // SetMaxMinTemperature gets true for Celsius and false for Fahrenheit, and
                    // must run before ChartMaxValue and ChartMinValue are read for the axis.
                    switch (sensor.SelectedItem.Name)
                    {
                        case "Celsius":
                            if (singleChartData.CategoryType == "Celsius")
                            {
                                sensor.SetMaxMinTemperature(true);
                                SetChartData(chart, singleChartData, sensor.ChartMaxValue, singleChartData.Name, sensor.ChartMinValue);
                            }
                            break;
                        case "Fahrenheit":
                            if (singleChartData.CategoryType == "Fahrenheit")
                            {
                                sensor.SetMaxMinTemperature(false);
                                SetChartData(chart, singleChartData, sensor.ChartMaxValue, singleChartData.Name, sensor.ChartMinValue);
                            }
                            break;
                    }
                }
            }
            // Added even when no entry matched the selection, which shows an empty chart.
            chartLayout.Children.Add(chart);
            var radLegend = new RadLegend()
            {
                LegendProvider = chart,
                LegendItemFontSize = 15,
                LegendItemIconSize = new Size(10, 10),
                Orientation = LegendOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            var legendContainer = type == "Chart" ? chartLayout.FindByName("chartLegends") as StackLayout :
                chartLayout.FindByName("consumptionChartLegends") as StackLayout;
            if (legendContainer?.Children.Count != 0)
            {
                legendContainer.Children.RemoveAt(0);
                legendContainer.Children.Add(radLegend);
            }
            else
            {
                legendContainer.Children.Add(radLegend);
            }
        }

        /// <summary>
        /// Replaces both axes on every call, so a chart with several series keeps the bounds from
        /// the last call. Vertical labels use the integer format "0".
        /// </summary>
        void SetChartData(RadCartesianChart chart, SeriesChartData seriesDataSource, double maxValue, string seriesName, double minValue)
        {
            chart.VerticalAxis = new NumericalAxis()
            {
                LabelFormat = "0",
                Maximum = maxValue,
                Minimum = minValue
            };
            chart.HorizontalAxis = new DateTimeContinuousAxis()
            {
                LabelFormatter = new ChartDateLabelFormatter(),
                LabelFitMode = AxisLabelFitMode.Rotate,
                MajorStepUnit = TimeInterval.Minute,
                MajorStep = 1440 * 1,
                PlotMode = AxisPlotMode.BetweenTicks,
            };
            // "Daily" and "All Readings" data is drawn as bars, and every other category (Mass,
            // Distance, Volume, TempProbe, Celsius, Fahrenheit) as a line. Both series bind
            // SentDttm as the category and Value as the value, so items must expose those property
            // names. ToList hands the chart a separate list, so later changes to Items are not
            // reflected until the chart is rebuilt.
            switch (seriesDataSource.CategoryType)
            {
                case "Daily":
                case "All Readings":
                    var barSeries = new BarSeries
                    {
                        CategoryBinding = new PropertyNameDataPointBinding()
                        {
                            PropertyName = "SentDttm"
                        },
                        ValueBinding = new PropertyNameDataPointBinding()
                        {
                            PropertyName = "Value"
                        },
                        DisplayName = seriesName,
                        ItemsSource = seriesDataSource.Items.ToList()
                    };
                    chart.Series.Add(barSeries);
                    break;
                default:
                    var lineSeries = new LineSeries
                    {
                        CategoryBinding = new PropertyNameDataPointBinding()
                        {
                            PropertyName = "SentDttm"
                        },
                        ValueBinding = new PropertyNameDataPointBinding()
                        {
                            PropertyName = "Value"
                        },
                        DisplayName = seriesName,
                        ItemsSource = seriesDataSource.Items.ToList()
                    };
                    chart.Series.Add(lineSeries);
                    break;
            }
        }
    }
}
