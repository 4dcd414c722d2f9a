/*
 * Builds, in code, a card view for a temperature cable sensor whose data all comes through
 * bindings resolved against the card's BindingContext. The card stacks a title row (display name
 * and vessel name), a horizontally scrolling strip of a fixed Amb/Min/Avg/Max column followed by
 * one view per item in Nodes, and a collapsible chart section. The card gets its own name scope,
 * and the expander, chart container, chart layout and legend layout are registered in it by name.
 * The expander's PropertyChanged event goes to GetChartData and the chart type picker's Unfocused
 * event goes to Picker_SelectionChanged.
 */
using System;
using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    public partial class QuickViewCardDetails : ContentPage
    {
        /// <summary>
        /// Nothing is bound when this runs; every binding path below resolves only once a
        /// BindingContext is set on the returned Frame or inherited from a parent.
        /// </summary>
        private object CreateTempCableSensorCard()
        {
            var card = new Frame
            {
                Style = (Style)FindResource("Card"),
                HasShadow = false,
                CornerRadius = 8f,
                Margin = new Thickness(0, 0, 0, 15)
            };
            // Each card gets a new name scope, so the names registered below belong to this card
            // and not to the page's scope or another card's.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(card, nameScope);

            var cardLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(-20, -10, -20, -20)
            };

            var titleRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The accent strip is 10 units wide, and its top-left radius of 8 matches the card's
            // CornerRadius of 8.
            titleRow.Children.Add(new BoxView
            {
                Margin = new Thickness(0, -10, 0, -7),
                CornerRadius = new CornerRadius(8, 0, 0, 0),
                BackgroundColor = (Color)FindResource("MainColor"),
                WidthRequest = 10
            });
            var titleText = new StackLayout { Orientation = StackOrientation.Vertical };
            var titleLabel = new Label { Style = (Style)FindResource("CardTitle") };
            titleLabel.SetBinding(Label.TextProperty, "DisplayName");
            titleText.Children.Add(titleLabel);
            var vesselLabel = new Label { Style = (Style)FindResource("LabelValue") };
            vesselLabel.SetBinding(Label.TextProperty, "Vessel.VesselName");
            titleText.Children.Add(vesselLabel);
            var titleWrapper = new StackLayout();
            titleWrapper.Children.Add(titleText);
            titleRow.Children.Add(titleWrapper);
            cardLayout.Children.Add(titleRow);

            cardLayout.Children.Add(new BoxView { Color = Color.Gray, HeightRequest = 1 });

            var temperatureLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            // Local function that appends a caption label and a bold value label to
            // temperatureLayout, so the order of calls below sets the top-to-bottom order of the
            // column.
            void AddTemperature(string parameter)
            {
                temperatureLayout.Children.Add(new Label { Text = parameter });
                var valueLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(0, -4, 0, 0)
                };
                // Path "." hands the whole binding context to the converter, and the caption text
                // is the converter parameter, so for example AddTemperature("Max") shows the
                // converter's result for the context with parameter "Max".
                valueLabel.SetBinding(Label.TextProperty, new Binding(".",
                    converter: (IValueConverter)FindResource("GetNodeTemperatures"),
                    converterParameter: parameter));
                temperatureLayout.Children.Add(valueLabel);
            }
            AddTemperature("Amb");
            AddTemperature("Min");
            AddTemperature("Avg");
            AddTemperature("Max");

            var nodesLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 5, 0, 0)
            };
            // One child view per Nodes item is built by CreateNodeView and placed to the right of
            // the temperature column, so a long list scrolls sideways with it.
            nodesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Nodes");
            BindableLayout.SetItemTemplate(nodesLayout, new DataTemplate(CreateNodeView));

            var readingsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            readingsLayout.Children.Add(temperatureLayout);
            readingsLayout.Children.Add(nodesLayout);
            cardLayout.Children.Add(new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Padding = new Thickness(10, 10, 10, 0),
                Content = readingsLayout
            });

            // Both StyleId and the registered name are "expander", so the control can be found
            // under that name within the card.
            var expander = new RadExpander { StyleId = "expander", HeaderText = "Chart" };
            nameScope.RegisterName("expander", expander);
            // GetChartData is subscribed to every property change of the expander, not only to
            // expanding.
            expander.PropertyChanged += GetChartData;
            expander.Header = new ExpanderHeader
            {
                IndicatorFontFamily = "FASolid",
                IndicatorText = "\uF054",
                IndicatorFontSize = 14,
                IndicatorColor = (Color)FindResource("MainColor"),
                BorderColor = Color.Transparent,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Fill,
                IndicatorMargin = new Thickness(15, 0, 0, 0),
                IsInNativeLayout = false,
                IndicatorLocation = ExpandCollapseIndicatorLocation.Start,
                Content = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Text = "Chart",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14
                }
            };

            var chartContainer = new StackLayout { StyleId = "chartContainer", BackgroundColor = Color.White };
            nameScope.RegisterName("chartContainer", chartContainer);

            var chartHeader = new Grid { VerticalOptions = LayoutOptions.Center, Margin = new Thickness(10) };
            var chartTitle = new StackLayout { HorizontalOptions = LayoutOptions.Start };
            chartTitle.Children.Add(new Label { FontAttributes = FontAttributes.Bold, Text = "Last 7 Days" });
            var unitLabel = new Label();
            unitLabel.SetBinding(Label.TextProperty, "ChartUnit");
            chartTitle.Children.Add(unitLabel);
            // The title goes in column 0 of the header grid, and the picker goes in column 1
            // below.
            chartHeader.Children.Add(chartTitle, 0, 0);

            var chartTypePicker = new Picker
            {
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                Title = "Pick Chart Type",
                WidthRequest = 80,
                HeightRequest = 38,
                HorizontalTextAlignment = TextAlignment.Center,
                ItemDisplayBinding = new Binding("Name"),
                TextColor = Color.White,
                BackgroundColor = (Color)FindResource("MainColor")
            };
            // The handler runs when the picker loses focus, not when its selected index changes.
            chartTypePicker.Unfocused += Picker_SelectionChanged;
            chartTypePicker.SetBinding(Picker.ItemsSourceProperty, "ChartTypePickList");
            // Picker.SelectedItem binds two-way by default, so a choice is written back to the
            // context's SelectedItem.
            chartTypePicker.SetBinding(Picker.SelectedItemProperty, "SelectedItem");
            var pickerLayout = new StackLayout { HorizontalOptions = LayoutOptions.End };
            pickerLayout.Children.Add(new Frame
            {
                CornerRadius = 8f,
                Padding = new Thickness(0),
                HasShadow = false,
                Content = chartTypePicker
            });
            chartHeader.Children.Add(pickerLayout, 1, 0);
            chartContainer.Children.Add(chartHeader);

            // The vertical axis is fixed at 0 to 50, and the one LineSeries is added with no items
            // source or bindings, so the chart starts empty.
            var chart = new RadCartesianChart
            {
                HeightRequest = 300,
                HorizontalAxis = new DateTimeContinuousAxis(),
                VerticalAxis = new NumericalAxis { Maximum = 50, Minimum = 0 }
            };
            chart.Series.Add(new LineSeries());
            var chartLayout = new StackLayout { StyleId = "chartLayout" };
            // Registered so the chart's container can be found by name within the card.
            nameScope.RegisterName("chartLayout", chartLayout);
            chartLayout.Children.Add(chart);
            chartContainer.Children.Add(chartLayout);

            // The legend row starts empty, is registered by name, and sits in its own horizontal
            // ScrollView so a wide legend scrolls.
            var chartLegends = new StackLayout
            {
                StyleId = "chartLegends",
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            nameScope.RegisterName("chartLegends", chartLegends);
            chartContainer.Children.Add(new ScrollView
            {
                Margin = new Thickness(10),
                Orientation = ScrollOrientation.Horizontal,
                Content = chartLegends
            });

            // The header, chart and legends are shown only while the expander is expanded.
            expander.Content = chartContainer;

            var chartSection = new StackLayout { VerticalOptions = LayoutOptions.End };
            // The bottom-left and bottom-right radii of 8 match the card's corners, and the zero
            // border thickness keeps the border itself invisible.
            chartSection.Children.Add(new RadBorder
            {
                CornerRadius = new Thickness(0, 0, 8, 8),
                BorderThickness = new Thickness(0),
                Content = expander
            });
            cardLayout.Children.Add(chartSection);

            card.Content = cardLayout;
            return card;
        }
    }
}
