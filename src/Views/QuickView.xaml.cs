/*
 * Code-behind for a Xamarin.Forms page that shows vessel groups as cards, draws charts inside
 * expanders, filters and sorts the groups, shows an unread-notification badge and opens the
 * detail, settings, notification and reading-request pages. Expanding a chart expander makes the
 * view model load the last seven days of readings into the bound group. CreateCharts then rebuilds
 * a Telerik chart from that group, and SetChartData adds one series per call. Picker changes
 * redraw from data already loaded. The ViewModel field is the page's BindingContext and holds the
 * filter state that the picker handlers update before calling ApplyCurrentFilters.
 */
using SymeVex.Converters.QuickView;
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Models.QuickView;
using SymeVex.Models.Vessel;
using SymeVex.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickView : ContentPage
    {
        /// <summary>
        /// Same instance as BindingContext, so XAML bindings and the code here read and write one
        /// view model.
        /// </summary>
        readonly QuickViewViewModel ViewModel;
        /// <summary>
        /// Resolved once in the constructor and used only by SinglePushReadingClick to send reading
        /// requests.
        /// </summary>
        readonly IReadingService _readingService;

        public QuickView()
        {
            InitializeComponent();
            // The site item template is set before BindingContext is assigned, so the template is
            // already in place when the bound items first render.
            BindableLayout.SetItemTemplate(vesselGroupsBySitesLayout, CreateSiteTemplate());
            BindingContext = ViewModel = new QuickViewViewModel();
            Analytics.TrackEvent("QuickView event");
            _readingService = DependencyService.Get<IReadingService>();
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// OnAppearing
        /////////////////////////////////////////////////////////////////////////////////////////////////////////  
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetNotificationBadge();

            // Subscribing on appear and unsubscribing on disappear means the badge refreshes on
            // "RefreshQuickView" only while the page is visible. It also keeps repeated
            // appearances from adding a second handler for the same message.
            MessagingCenter.Subscribe<App>(this, "RefreshQuickView", (sender) =>
            {
                SetNotificationBadge();
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Drops the subscription made in OnAppearing so messages sent while the page is hidden
            // no longer update its badge.
            MessagingCenter.Unsubscribe<App>(this, "RefreshQuickView");
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Chart and Consulption chart functions 
        /////////////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Get Data depends on the expander type; chart or consumption chart
        /// </summary>
        /// <param name="sender">RadExpander</param>
        /// <param name="e">EventArgs</param>
        private async void GetChartData(object sender, PropertyChangedEventArgs e)
        {
            // Wired to the expander's PropertyChanged, so it must ignore every other property.
            // Only a change of IsExpanded to true continues, which means collapsing does nothing
            // and each new expansion reloads the data.
            if (e.PropertyName != "IsExpanded") return;

            RadExpander expander = sender as RadExpander;

            if (expander == null || expander.IsExpanded == false)
            {
                return;
            }

            StackLayout chartContainer = null;

            // A header of "Chart" selects the readings chart; any other header text is treated as
            // the consumption chart.
            if (expander.HeaderText == "Chart")
            {
                chartContainer = expander.FindByName("chartContainer") as StackLayout;
            }
            else
            {
                chartContainer = expander.FindByName("consumptionChartContainer") as StackLayout;
            }

            if (chartContainer == null) return;

            // The container's BindingContext is the card's group; the loaded data and picker
            // selections are stored on this object and read back by CreateCharts.
            QuickViewVesselGroup group = chartContainer.BindingContext as QuickViewVesselGroup;


            if (expander.HeaderText == "Chart")
            {
                // Only the first vessel is checked, so the group needs at least one vessel. A tank
                // group is limited to the single "Volume" chart type.
                if (group.Vessels[0].IsTank)
                {
                    group.ChartTypePickList = new ObservableCollection<PickerItem>() { new PickerItem("Volume") };
                }
            }

            // Loads readings from seven days before now. The header text tells the view model
            // whether to fill ChartData or ConsumptionChartData.
            await ViewModel.GetGroupReadingForChart(group, DateTime.Now.AddDays(-7), expander.HeaderText);

            if (expander.HeaderText == "Chart")
            {
                // After loading, the first chart type becomes the selection, so CreateCharts has a
                // type to match series against; for a tank group that is "Volume".
                group.SelectedChartItem = group.ChartTypePickList[0];
            }

            CreateCharts(chartContainer, group, expander.HeaderText);
        }

        /// <summary>
        /// Redraw the chart or consumption chart for the selected chart type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Picker_SelectionChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker == null) return;

            var type = picker.SelectedItem as PickerItem;

            // "All Readings" and "Daily" are the consumption choices; any other name redraws the
            // readings chart. A null selection has a null name, matches neither and also takes the
            // readings branch.
            if (type?.Name != "All Readings" && type?.Name != "Daily")
            {
                // Both expanders are found through the picker's parent by their XAML names, so the
                // picker must share a named scope with them.
                var chartExpander = picker.Parent.FindByName("expander") as RadExpander;
                var chartContainer = (chartExpander.FindByName("chartContainer") as StackLayout);

                var group = chartContainer.BindingContext as QuickViewVesselGroup;
                CreateCharts(chartContainer, group, "Chart");
                return;
            }

            var consumptionExpander = picker.Parent.FindByName("consumptionExpander") as RadExpander;
            var consumptionChartContainer = (consumptionExpander.FindByName("consumptionChartContainer") as StackLayout);

            var consumptionGroup = consumptionChartContainer.BindingContext as QuickViewVesselGroup;
            CreateCharts(consumptionChartContainer, consumptionGroup, "Consumption");
        }

        private async void VesselInfoTap(object sender, EventArgs e)
        {
            var stackLayout = sender as StackLayout;
            // The tap can come from the card layout itself or from a nested layout. In the nested
            // case the group is taken from the element four parents up.
            var group = stackLayout.BindingContext as QuickViewVesselGroup ??
                        stackLayout.Parent.Parent.Parent.Parent.BindingContext as QuickViewVesselGroup;

            // Settings are not opened for any group containing a tank. They are also not opened
            // when every vessel has only temperature-cable sensors. TrueForAll is true for an
            // empty list, so a group with no vessels also returns here.
            if (group.Vessels.Any(v => v.VesselType.ToLower().Contains("tank"))) return;
            if (group.Vessels.TrueForAll(v => v.HasOnlyTempCableSensors)) return;

            await Navigation.PushModalAsync(new NavigationPage(new QuickViewSetting(group)));
        }

        /// <summary>
        /// Create the chart, selection of the chart legends depends on type
        /// Using CartesianChart, DateTimeContinuousAxis, BarSeries
        /// </summary>
        /// <param name = "chartContainer" > StackLayout from QuickViewCard.xml </ param >
        /// < param name="group">Bind by group card, contain vessel and chart data information</param>
        /// <param name="type">Chart or Consumption Chart</param>
        private void CreateCharts(StackLayout chartContainer, QuickViewVesselGroup group, String type)
        {
            // The type string picks the named layout inside the container: "Chart" uses
            // chartLayout and anything else uses consumptionChartLayout.
            var chartLayout = type == "Chart" ? (StackLayout)chartContainer.FindByName("chartLayout") :
                                                (StackLayout)chartContainer.FindByName("consumptionChartLayout");

            if (chartLayout == null) return;

            if (type == "Chart")
            {
                // Without data the previous chart is left in place, because the early return comes
                // before the layout is cleared.
                if (group.ChartData == null || group.ChartData.Count == 0) return;
            }
            else
            {
                if (group.ConsumptionChartData == null || group.ConsumptionChartData.Count == 0) return;
            }

            // The old chart is removed before the new one is built, so redraws replace the chart
            // rather than stack charts.
            chartLayout.Children.Clear();

            var chart = new RadCartesianChart
            {
                HeightRequest = 300
            };

            if (type == "Chart")
            {
                // Only series whose CategoryType equals the selected chart type are added. If
                // nothing is selected, no series is added and an empty chart is still shown.
                foreach (var serieschart in group.ChartData)
                {
                    if (group.SelectedChartItem?.Name == "Mass" && serieschart.CategoryType == "Mass")
                    {
                        // Each SetGroupMax call runs before SetChartData so that MaxChartValue
                        // holds the maximum for the selected category when it becomes the axis
                        // maximum.
                        group.SetGroupMaxMass();
                        SetChartData(chart, serieschart, group.MaxChartValue, serieschart.Name);
                    }
                    else if (group.SelectedChartItem?.Name == "Distance" && serieschart.CategoryType == "Distance")
                    {
                        group.SetGroupMaxDistance();
                        SetChartData(chart, serieschart, group.MaxChartValue, serieschart.Name);
                    }
                    else if (group.SelectedChartItem?.Name == "Volume" && serieschart.CategoryType == "Volume")
                    {
                        group.SetGroupMaxVolume();
                        SetChartData(chart, serieschart, group.MaxChartValue, serieschart.Name);
                    }
                }
            }
            else
            {
                foreach (var serieschart in group.ConsumptionChartData)
                {
                    // For "Daily" only Daily series are drawn; otherwise only "All Readings"
                    // series are drawn, each after recomputing MaxConsumptionChartValue from that
                    // series.
                    if (group.SelectedConsumptionChartItem?.Name == "Daily")
                    {
                        if (group.SelectedConsumptionChartItem?.Name == "Daily" && serieschart.CategoryType == "Daily")
                        {
                            group.SetGroupMaxConsumption(serieschart, "Daily");
                            SetChartData(chart, serieschart, group.MaxConsumptionChartValue, serieschart.Name);
                        }
                    }
                    else if (group.SelectedConsumptionChartItem?.Name == "All Readings" && serieschart.CategoryType == "All Readings")
                    {
                        group.SetGroupMaxConsumption(serieschart, "All Readings");
                        SetChartData(chart, serieschart, group.MaxConsumptionChartValue, serieschart.Name);
                    }
                }
            }

            chartLayout.Children.Add(chart);

            // LegendProvider ties the legend to this chart, so its entries come from the series
            // DisplayName values set in SetChartData.
            var legend = new RadLegend()
            {
                LegendProvider = chart,
                LegendItemFontSize = 15,
                LegendItemIconSize = new Size(10, 10),
                Orientation = LegendOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            var chartLegends = type == "Chart" ? chartLayout.FindByName("chartLegends") as StackLayout :
                                                 chartLayout.FindByName("consumptionChartLegends") as StackLayout;
            // When the legend layout already has a child, its first child is swapped for the new
            // legend. Repeated redraws therefore keep a single legend instead of adding one each
            // time.
            if (chartLegends?.Children.Count != 0)
            {
                chartLegends.Children.RemoveAt(0);
                chartLegends.Children.Add(legend);
            }
            else
            {
                chartLegends.Children.Add(legend);
            }
        }

        /// <summary>
        /// Add a series to the chart, bars for consumption data and a line otherwise
        /// </summary>
        /// <param name="chart">Chart that receives the series</param>
        /// <param name="seriesDataSource">Series data and its category</param>
        /// <param name="maxValue">Maximum of the vertical axis</param>
        /// <param name="name">Series display name</param>
        private void SetChartData(RadCartesianChart chart, SeriesChartData seriesDataSource, double maxValue, String name)
        {
            // Both axes are replaced on every call. When several series are added, the axes from
            // the last call, including its maximum, are the ones the chart keeps. The "0" label
            // format shows whole numbers, and the axis starts at zero.
            chart.VerticalAxis = new NumericalAxis
            {
                Maximum = maxValue,
                Minimum = 0,
                LabelFormat = "0",
                Location = AxisLocation.Far
            };


            // With MajorStepUnit set to minutes, a MajorStep of 1440 puts one major tick every 24
            // hours, one per day across the seven-day range.
            chart.HorizontalAxis = new DateTimeContinuousAxis
            {
                LabelFormatter = new ChartDateLabelFormatter(),
                LabelFitMode = Telerik.XamarinForms.Chart.AxisLabelFitMode.Rotate,
                MajorStepUnit = TimeInterval.Minute,
                PlotMode = Telerik.XamarinForms.Chart.AxisPlotMode.BetweenTicks,
                MajorStep = 1 * 1440
            };

            // Consumption categories ("Daily", "All Readings") are drawn as bars; every other
            // category is drawn as a line.
            if (seriesDataSource.CategoryType == "Daily" || seriesDataSource.CategoryType == "All Readings")
            {
                // Items must expose SentDttm and Value properties because the bindings look them
                // up by name. ToList hands the series a separate list built from the items at this
                // moment.
                var barSeries = new BarSeries
                {
                    CategoryBinding = new PropertyNameDataPointBinding("SentDttm"),
                    ValueBinding = new PropertyNameDataPointBinding("Value"),
                    DisplayName = name,
                    ItemsSource = seriesDataSource.Items.ToList(),
                };

                chart.Series.Add(barSeries);
            }
            else
            {
                var lineSeries = new LineSeries
                {
                    CategoryBinding = new PropertyNameDataPointBinding("SentDttm"),
                    ValueBinding = new PropertyNameDataPointBinding("Value"),
                    DisplayName = name,
                    ItemsSource = seriesDataSource.Items.ToList(),
                };

                chart.Series.Add(lineSeries);
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Navigation
        /////////////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Set Bell icon Notification Badge
        /// </summary>
        private async void SetNotificationBadge()
        {
            // Stops quietly when no user, user id or account id is available, so no notification
            // request is made before sign-in data exists.
            if (App.CurrentUser == null || App.CurrentUser.Id == null || App.CurrentUser.Account.AccountId == null) return;
            // Waits half a second before asking the notification service for the unread count.
            await Task.Delay(TimeSpan.FromMilliseconds(500));
            var userNotificationCount = await DependencyService.Get<INotificationService>().GetUnreadNotificationCountByUserId(App.CurrentUser.Id, App.CurrentUser.Account.AccountId);

            // The count is reset first, so a result that does not parse as an integer shows 0
            // instead of an older value.
            App.UserNotificationCount = 0;
            if (int.TryParse(userNotificationCount.ToString(), out int notificationCount))
                App.UserNotificationCount = notificationCount;

            // The badge goes on the second toolbar item, so the page must define at least two
            // toolbar items.
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems[1], $"{App.UserNotificationCount}", Color.Red, Color.White);
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Filtering
        /////////////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Filtering button effects and focus on the selected filter
        /// </summary>
        public void OnFilterBtn_Clicked(object sender, EventArgs e)
        {
            // The button's text decides which picker receives focus; a button whose text is none
            // of these four cases does nothing.
            switch (((Button)sender).Text)
            {
                case "Site":
                    SitePicker.Focus();
                    break;
                case "Material":
                    MaterialPicker.Focus();
                    break;
                case "Status":
                    StatusPicker.Focus();
                    break;
                case "Sort":
                    SortTypePicker.Focus();
                    break;
            }
        }

        public void OnSelectSite(object sender, EventArgs e)
        {
            // A null selection is ignored, which also covers the pickers being cleared by
            // ResetFilters.
            if (SitePicker.SelectedItem == null) return;

            var pickerItem = (Models.Site)SitePicker.SelectedItem;
            // Black marks the all-sites choice and the red colour marks an active site filter.
            if (pickerItem.SiteName.Contains("All"))
            {
                filterSiteButton.TextColor = Color.Black;
                filterSiteIcon.Color = Color.Black;
            }
            else
            {
                filterSiteButton.TextColor = Color.FromHex("#C02A2A");
                filterSiteIcon.Color = Color.FromHex("#C02A2A");
            }

            // The exact name "All Sites/Farms" is stored as the SiteId itself, so the view model
            // sees that literal rather than a real id when no site filter applies.
            ViewModel.QuickViewFilter.SiteId = pickerItem.SiteName == "All Sites/Farms" ? "All Sites/Farms" : pickerItem.SiteId;
            ViewModel.ApplyCurrentFilters();
        }

        public void OnSelectMaterial(object sender, EventArgs e)
        {
            if (MaterialPicker.SelectedItem == null) return;

            var pickerItem = (Models.Material)MaterialPicker.SelectedItem;
            if (pickerItem.MaterialName.Contains("All"))
            {
                filterMaterialButton.TextColor = Color.Black;
                filterMaterialIcon.Color = Color.Black;
            }
            else
            {
                filterMaterialButton.TextColor = Color.FromHex("#C02A2A");
                filterMaterialIcon.Color = Color.FromHex("#C02A2A");
            }

            // Same convention as sites: "All Materials/Rations" is stored as the MaterialId when
            // no material filter applies.
            ViewModel.QuickViewFilter.MaterialId = pickerItem.MaterialName == "All Materials/Rations" ? "All Materials/Rations" : pickerItem.MaterialId;
            ViewModel.ApplyCurrentFilters();
        }

        public void OnSelectStatus(object sender, EventArgs e)
        {
            if (StatusPicker.SelectedItem == null) return;

            var pickerItemStatus = StatusPicker.SelectedItem as String;
            // Only the exact string "All Status" shows the filter as inactive.
            if (pickerItemStatus == "All Status")
            {
                filterStatusButton.TextColor = Color.Black;
                filterStatusIcon.Color = Color.Black;
            }
            else
            {
                filterStatusButton.TextColor = Color.FromHex("#C02A2A");
                filterStatusIcon.Color = Color.FromHex("#C02A2A");
            }

            // The selected string is stored unchanged, including "All Status".
            ViewModel.QuickViewFilter.Status = (String)StatusPicker.SelectedItem;
            ViewModel.ApplyCurrentFilters();
        }

        public void OnSelectSortType(object sender, EventArgs e)
        {
            if (SortTypePicker.SelectedItem == null) return;

            var pickerItemSortType = SortTypePicker.SelectedItem as String;
            // "Descending" is shown as an active sort and any other sort value as the default.
            if (pickerItemSortType == "Descending")
            {
                sortButton.TextColor = Color.FromHex("#C02A2A");
                sortButtonIcon.Color = Color.FromHex("#C02A2A");
            }
            else
            {
                sortButton.TextColor = Color.Black;
                sortButtonIcon.Color = Color.Black;
            }

            ViewModel.QuickViewFilter.SortType = (String)SortTypePicker.SelectedItem;
            ViewModel.ApplyCurrentFilters();
        }

        /// <summary>
        /// Reset All Filters
        /// </summary>
        public void ResetFilters(object sender, EventArgs e)
        {
            // If the select handlers run for these changes, their null checks make them return
            // before touching the filter.
            SitePicker.SelectedItem = null;
            MaterialPicker.SelectedItem = null;
            StatusPicker.SelectedItem = null;
            SortTypePicker.SelectedItem = null;
            filterSiteButton.TextColor = Color.Black;
            filterSiteIcon.Color = Color.Black;
            filterMaterialButton.TextColor = Color.Black;
            filterMaterialIcon.Color = Color.Black;
            filterStatusButton.TextColor = Color.Black;
            filterStatusIcon.Color = Color.Black;
            sortButton.TextColor = Color.Black;
            sortButtonIcon.Color = Color.Black;

            // A fresh filter replaces the old one before the reset command runs, so the command
            // works from default filter values.
            ViewModel.QuickViewFilter = new QuickViewFilter();
            ViewModel.ResetFilterCommand.Execute(null);
        }

        /// <summary>
        /// Everytime vessel info is tapped/clicked
        /// the card details of the group are opened
        /// </summary>
        /// <param name="sender">vessel card UI</param>
        /// <param name="e">everytime an event occurs, the sender obj is passed to the event handler</param>
        /// <returns></returns>
        public async void CardDetailsFrame_Tapped(object sender, EventArgs e)
        {
            // IsLoading is set while the details page is pushed and cleared once the push task
            // completes.
            ViewModel.IsLoading = true;
            // The tapped layout's BindingContext must be the group, because the details view model
            // is built from it.
            QuickViewVesselGroup group = (sender as StackLayout).BindingContext as QuickViewVesselGroup;

            await Navigation.PushModalAsync(new NavigationPage(new QuickViewCardDetails(new QuickViewCardDetailsViewModel(group))));
            ViewModel.IsLoading = false;
        }

        public async void CardDetailsBtn_Clicked(object sender, EventArgs e)
        {
            ViewModel.IsLoading = true;
            // Same navigation as the tapped frame, with the group taken from the button's
            // BindingContext.
            QuickViewVesselGroup group = ((Button)sender).BindingContext as QuickViewVesselGroup;
            await Navigation.PushModalAsync(new NavigationPage(new QuickViewCardDetails(new QuickViewCardDetailsViewModel(group))));
            ViewModel.IsLoading = false;
        }

        private async void NotificationClick(object sender, EventArgs e)
        {
            ViewModel.IsLoading = true;
            await Navigation.PushAsync(new NotificationView(new NotificationViewModel()));
            ViewModel.IsLoading = false;
        }

        private async void PushReadingClick(object sender, EventArgs e)
        {
            ViewModel.IsLoading = true;
            // The pushed page receives a new list holding the current vessels, so adding to or
            // removing from it does not change the view model's collection.
            await Navigation.PushModalAsync(new NavigationPage(new PushReadingView(new List<Vessel>(ViewModel.Vessels))));
            ViewModel.IsLoading = false;
        }

        private async void SinglePushReadingClick(object sender, EventArgs e)
        {
            // Nothing is sent unless the user confirms.
            if(!await DisplayAlert("Notification", "Request readings?", "Yes", "No"))
            {
                return;
            }

            // The group comes from the BindingContext of the button's parent layout.
            var group = (((Button)sender).Parent as StackLayout).BindingContext as QuickViewVesselGroup;
            var newReadingRequestList = new List<NewReadingRequest>();
            foreach (var vessel in group.Vessels)
            {
                if(vessel.DistanceSensors != null && vessel.DistanceSensors.Count > 0)
                {
                    foreach(var distanceSensor in vessel.DistanceSensors)
                    {
                        // A distance sensor gets one request per gateway id present, so a gateway
                        // with both ids yields two requests for the same sensor.
                        if(distanceSensor.Gateway.DigiDeviceId != null)
                        {
                            newReadingRequestList.Add(new NewReadingRequest
                            {
                                DigiDeviceId = distanceSensor.Gateway.DigiDeviceId,
                                DigiSensorName = distanceSensor.SensorName,
                            });
                        }
                        if (distanceSensor.Gateway.RemoteItDeviceId != null)
                        {
                            newReadingRequestList.Add(new NewReadingRequest
                            {
                                RemoteItId = distanceSensor.Gateway.RemoteItDeviceId,
                                SensorName = distanceSensor.SensorName,
                            });
                        }
                    }
                }

                if (vessel.TempCableSensors != null && vessel.TempCableSensors.Count > 0)
                {
                    // Every temperature-cable sensor adds one request keyed by its gateway's
                    // RemoteIt id. For example, one vessel with two distance sensors whose
                    // gateways have both ids, plus three cable sensors, gives 2×2 + 3 = 7
                    // requests.
                    newReadingRequestList.AddRange(vessel.TempCableSensors.Select(tempCableSensor => new NewReadingRequest
                    {
                        RemoteItId = tempCableSensor.Gateway.RemoteItDeviceId,
                        SensorName = tempCableSensor.SensorName
                    }));
                }
            }

            // With no sensors to ask, the user is told the request is not supported and the
            // reading service is not called.
            if (newReadingRequestList.Count == 0)
            {
                await DisplayAlert("Notification", "New readings request is not supported", "OK");
                return;
            }

            // All requests for the group are sent in one call; the confirmation below appears only
            // after that call completes.
            await _readingService.NewReadingRequest(newReadingRequestList);

            await DisplayAlert("Notification", "New readings request sent. New readings may take up to 15 minutes to populate.", "OK");
        }
    }
}
