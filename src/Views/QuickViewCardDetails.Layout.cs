/*
 * Builds this page's visual tree in code instead of XAML. The page holds a "Go Back" title-bar
 * button and an absolute layout that contains a vertical scrolling list bound to Vessels.
 * VesselTemplateLoader.LoadDataTemplate builds one card per vessel. Each card has a name header,
 * four figure cells, a list of temperature cable sensors and three collapsible chart sections. The
 * chart sections register named containers in a name scope owned by that card. They forward
 * expander property changes to the page's chart-data handlers.
 */
using SymeVex.ViewModels;
using System;
using System.ComponentModel;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using System.Linq;
using SymeVex.Converters.QuickView;
using SymeVex.Converters.Shared;

namespace SymeVex.Views
{
    public partial class QuickViewCardDetails : ContentPage
    {
        /// <summary>
        /// Stretched over the whole root layout with proportional bounds (0,0,1,1) and
        /// AbsoluteLayoutFlags.All, so it always fills its parent.
        /// </summary>
        private StackLayout contentLayout;

        /// <summary>
        /// The converters are registered under string keys so that resource lookups in this page
        /// can find them. The template's parentValues are filled before the template is attached to
        /// the list. LoadDataTemplate only runs later, once for each item in Vessels.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "PercentToOffsetY", new PercentToOffsetY() },
                { "SetDisplayValue", new SetDisplayValue() },
                { "GetNodeTemperatures", new GetNodeTemperatures() },
                { "GetOffSetXForTempCable", new GetOffSetXForTempCable() },
                { "InvertBool", new InvertBool() },
                { "EllipsisName", new EllipsisName() }
            };

            NavigationPage.SetHasNavigationBar(this, true);
            BackgroundColor = (Color)Application.Current.Resources["AppBackGroundColor"];

            var closeBtn = new Button
            {
                Text = "Go Back",
                TextColor = Color.White,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent
            };
            closeBtn.Clicked += CloseBtn_Click;
            NavigationPage.SetTitleView(this, closeBtn);

            var rootLayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };

            contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            AbsoluteLayout.SetLayoutBounds(contentLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(contentLayout, AbsoluteLayoutFlags.All);

            var scrollView = new ScrollView();

            var vesselsLayout = new StackLayout();
            vesselsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Vessels");
            vesselsLayout.Orientation = StackOrientation.Vertical;

            var templateLoader = new VesselTemplateLoader { root = this };
            var vesselTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[]
            {
                vesselTemplate,
                vesselsLayout,
                scrollView,
                contentLayout,
                rootLayout,
                this
            };
            BindableLayout.SetItemTemplate(vesselsLayout, vesselTemplate);

            scrollView.Content = vesselsLayout;
            contentLayout.Children.Add(scrollView);
            rootLayout.Children.Add(contentLayout);
            Content = rootLayout;
        }

        private sealed partial class VesselTemplateLoader
        {
            /// <summary>
            /// Holds the enclosing objects from the vessel template out to the page: template,
            /// list, scroll view, content layout, root layout, then the page itself.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// The page that supplies style and colour lookups through FindResource and the
            /// handlers wired into each card.
            /// </summary>
            internal QuickViewCardDetails root;

            /// <summary>
            /// Runs once per vessel item. The card's binding context is that vessel, so paths such
            /// as "VesselName" and "Site.SiteName" are resolved against it.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var card = new Frame
                {
                    Style = (Style)root.FindResource("Card"),
                    HasShadow = false,
                    CornerRadius = 8f,
                    Margin = new Thickness(0, 0, 0, 15)
                };
                // A fresh scope per card lets every card register the same names ("expander",
                // "chartLayout" and so on) without clashing, since names must be unique within one
                // scope.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(card, nameScope);

                // The negative margins pull the content out past the frame's padding, so the
                // accent bar and separator reach the card's edges.
                var cardLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(-20, -10, -20, -20)
                };

                // Vessel name
                var titleRow = new StackLayout { Orientation = StackOrientation.Horizontal };
                // Coloured accent strip, 10 wide, with only its top-left corner rounded to 8 to
                // match the card's corner radius of 8.
                titleRow.Children.Add(new BoxView
                {
                    Margin = new Thickness(0, -10, 0, -7),
                    CornerRadius = new CornerRadius(8, 0, 0, 0),
                    BackgroundColor = (Color)root.FindResource("MainColor"),
                    WidthRequest = 10
                });
                var titleText = new StackLayout { Orientation = StackOrientation.Vertical };
                var vesselNameLabel = new Label { Style = (Style)root.FindResource("CardTitle") };
                vesselNameLabel.SetBinding(Label.TextProperty, "VesselName");
                titleText.Children.Add(vesselNameLabel);
                var siteNameLabel = new Label { Style = (Style)root.FindResource("LabelValue") };
                siteNameLabel.SetBinding(Label.TextProperty, "Site.SiteName");
                titleText.Children.Add(siteNameLabel);
                titleRow.Children.Add(titleText);
                cardLayout.Children.Add(titleRow);

                // One-unit-high gray divider between the header and the figures.
                cardLayout.Children.Add(new BoxView { Color = Color.Gray, HeightRequest = 1 });

                // Figures
                var figuresGrid = new Grid { Margin = new Thickness(0, 10, 0, 5) };
                // Each Add takes (column, row), giving a 2×2 grid: Material and Current on row 0,
                // Vessel Type and Last Reading on row 1. "{0:g}" formats the reading time as a
                // short date plus short time.
                figuresGrid.Children.Add(CreateFigure("Material", new Binding("Material.MaterialName")), 0, 0);
                figuresGrid.Children.Add(CreateFigure("Current", new Binding("HudDisplay")), 1, 0);
                figuresGrid.Children.Add(CreateFigure("Vessel Type", new Binding("VesselType")), 0, 1);
                figuresGrid.Children.Add(CreateFigure("Last Reading", new Binding("LastReading.SentDttm", stringFormat: "{0:g}")), 1, 1);
                cardLayout.Children.Add(figuresGrid);

                // Temperature cable sensors
                var tempCableSensorsLayout = new StackLayout { Orientation = StackOrientation.Vertical };
                // The whole sensor list is hidden when the vessel reports no temperature cable
                // sensors. Each sensor item is drawn by the page's CreateTempCableSensorCard.
                tempCableSensorsLayout.SetBinding(VisualElement.IsVisibleProperty, "HasTempCableSensors");
                tempCableSensorsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "TempCableSensors");
                BindableLayout.SetItemTemplate(tempCableSensorsLayout, new DataTemplate(root.CreateTempCableSensorCard));
                cardLayout.Children.Add(tempCableSensorsLayout);

                // Level chart
                cardLayout.Children.Add(CreateChartExpander(nameScope, "Chart", "expander", "chart", "HasDistanceSensor",
                    CreateChartToolbar("ChartUnit", "Pick Chart Type", "ChartTypePickList", "SelectedItem"), root.GetChartData));

                // Consumption chart
                cardLayout.Children.Add(CreateChartExpander(nameScope, "Consumption Chart", "consumptionExpander", "consumptionChart", "HasDistanceSensor",
                    CreateChartToolbar("ConsumptionChartUnit", "Consumption Calculation", "ConsumptionChartTypePickList", "SelectedConsumptionChartItem"), root.GetChartData));

                // Temperature probe chart
                cardLayout.Children.Add(CreateChartExpander(nameScope, "Temperature Probe Chart", "tempProbeExpander", "tempProbeChart", "HasTempProbeSensor",
                    CreateChartToolbar("TempProbeChartUnit", null, null, null), root.GetTempProbeChartData));

                // The three chart sections added above differ only in their names and bindings.
                // Level and consumption are both shown by HasDistanceSensor and fed by
                // GetChartData. The probe chart uses HasTempProbeSensor and GetTempProbeChartData.
                card.Content = cardLayout;
                return card;
            }

            /// <summary>
            /// Stacks a centred caption over a bold, centred value. The -4 top margin tightens the
            /// gap between the two labels.
            /// </summary>
            private static StackLayout CreateFigure(string title, Binding valueBinding)
            {
                var figure = new StackLayout();
                figure.Children.Add(new Label { Text = title, HorizontalTextAlignment = TextAlignment.Center });
                var value = new Label
                {
                    Margin = new Thickness(0, -4, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                value.SetBinding(Label.TextProperty, valueBinding);
                figure.Children.Add(value);
                return figure;
            }

            /// <summary>
            /// Column 0 always shows "Last 7 Days" plus a unit label bound to unitPath. A null
            /// pickListPath, as for the probe chart, returns that title alone, and pickerTitle and
            /// selectedItemPath are ignored.
            /// </summary>
            private Grid CreateChartToolbar(string unitPath, string pickerTitle, string pickListPath, string selectedItemPath)
            {
                var chartHeader = new Grid { VerticalOptions = LayoutOptions.Center, Margin = new Thickness(10) };
                var chartTitle = new StackLayout { HorizontalOptions = LayoutOptions.Start };
                chartTitle.Children.Add(new Label { FontAttributes = FontAttributes.Bold, Text = "Last 7 Days" });
                var unitLabel = new Label();
                unitLabel.SetBinding(Label.TextProperty, unitPath);
                chartTitle.Children.Add(unitLabel);
                chartHeader.Children.Add(chartTitle, 0, 0);

                if (pickListPath == null)
                    return chartHeader;

                var chartTypePicker = new Picker
                {
                    FontSize = 14,
                    VerticalTextAlignment = TextAlignment.Center,
                    Title = pickerTitle,
                    WidthRequest = 80,
                    HeightRequest = 38,
                    HorizontalTextAlignment = TextAlignment.Center,
                    ItemDisplayBinding = new Binding("Name"),
                    TextColor = Color.White,
                    BackgroundColor = (Color)root.FindResource("MainColor")
                };
                // The page handler runs when the picker loses focus, after the user closes it,
                // rather than on every index change. The SelectedItem binding below carries the
                // choice into the view model.
                chartTypePicker.Unfocused += root.Picker_SelectionChanged;
                chartTypePicker.SetBinding(Picker.ItemsSourceProperty, pickListPath);
                // Each list entry shows its Name property, through ItemDisplayBinding.
                chartTypePicker.SetBinding(Picker.SelectedItemProperty, selectedItemPath);
                var pickerLayout = new StackLayout { HorizontalOptions = LayoutOptions.End };
                pickerLayout.Children.Add(new Frame
                {
                    CornerRadius = 8f,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Content = chartTypePicker
                });
                chartHeader.Children.Add(pickerLayout, 1, 0);
                return chartHeader;
            }

            /// <summary>
            /// Registers the expander under expanderName and three children named from chartName.
            /// For "chart" these are "chartContainer", "chartLayout" and "chartLegends". Handlers
            /// can then find them by name in this card's scope, and each StyleId matches the
            /// registered name.
            /// </summary>
            private RadBorder CreateChartExpander(INameScope nameScope, string headerText, string expanderName, string chartName,
                string isVisiblePath, Grid chartToolbar, PropertyChangedEventHandler getChartData)
            {
                var expander = new RadExpander
                {
                    StyleId = expanderName,
                    HeaderText = headerText,
                    Header = new ExpanderHeader
                    {
                        IndicatorFontFamily = "FASolid",
                        IndicatorText = "\uF054",
                        IndicatorFontSize = 14,
                        IndicatorColor = (Color)root.FindResource("MainColor"),
                        BorderColor = Color.Transparent,
                        HeightRequest = 50,
                        HorizontalOptions = LayoutOptions.Fill,
                        IndicatorMargin = new Thickness(15, 0, 0, 0),
                        IsInNativeLayout = false,
                        IndicatorLocation = ExpandCollapseIndicatorLocation.Start,
                        Content = new Label
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Text = headerText,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 14
                        }
                    }
                };
                expander.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
                // PropertyChanged fires for any property of the expander, not only its expanded
                // state. The handler therefore receives every change, with the expander as sender.
                expander.PropertyChanged += getChartData;
                nameScope.RegisterName(expanderName, expander);

                var chartContainer = new StackLayout { StyleId = chartName + "Container", BackgroundColor = Color.White };
                nameScope.RegisterName(chartName + "Container", chartContainer);
                // The toolbar sits first, above the chart area and the legend strip.
                chartContainer.Children.Add(chartToolbar);

                var chartLayout = new StackLayout { StyleId = chartName + "Layout" };
                nameScope.RegisterName(chartName + "Layout", chartLayout);
                chartContainer.Children.Add(chartLayout);

                var chartLegends = new StackLayout
                {
                    StyleId = chartName + "Legends",
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                nameScope.RegisterName(chartName + "Legends", chartLegends);
                // The legends sit in a horizontal scroll view, so a long row of entries scrolls
                // instead of being squeezed.
                chartContainer.Children.Add(new ScrollView
                {
                    Margin = new Thickness(10),
                    Orientation = ScrollOrientation.Horizontal,
                    Content = chartLegends
                });

                expander.Content = chartContainer;
                // Wrapped in a border with zero thickness around the expander.
                return new RadBorder
                {
                    BorderThickness = new Thickness(0),
                    Content = expander
                };
            }
        }
    }
}
