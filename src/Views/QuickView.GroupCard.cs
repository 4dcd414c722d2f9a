/*
 * Builds one group card for this page in code: a framed column with a tappable header, a
 * single-push-reading button, wrapping vessel tiles, tank and area summaries, and two collapsible
 * charts. Every value comes from a binding path against the card's binding context (GroupName,
 * Vessels, CardSettings, HasDistanceSensor and the chart pick lists), so the same tree serves
 * whichever group it is bound to. Styles and colors are looked up on the page first and then on
 * the application. Elements that the page's event handlers need later are registered by name in a
 * name scope owned by the card's Frame, and their events are wired to those handlers here.
 */
using System;
using SymeVex.Models;
using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    public partial class QuickView : ContentPage
    {
        /// <summary>
        /// Page-level entries win over application entries with the same key, so the page can
        /// override a shared style. Only the application lookup uses the indexer, and the casts at
        /// the call sites expect the key to exist in one of the two dictionaries.
        /// </summary>
        private object LookupResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Registers the element so a lookup by name in this card's scope can find it. StyleId is
        /// filled from the name only when it is still null, so an explicitly set StyleId is kept.
        /// </summary>
        private static void RegisterTemplateName(Xamarin.Forms.Internals.INameScope scope, string name, Element element)
        {
            scope.RegisterName(name, element);
            if (element.StyleId == null)
                element.StyleId = name;
        }

        /// <summary>
        /// Returns a new 1-unit gray line on each call, because one view instance cannot sit under
        /// more than one parent.
        /// </summary>
        private static BoxView CreateDivider()
        {
            return new BoxView { Color = Color.Gray, HeightRequest = 1 };
        }

        /// <summary>
        /// Assembles the card top to bottom: header, divider, push button, vessel tiles, tank info,
        /// area info, level chart and consumption chart. The order in which children are added to
        /// cardContent is the order they appear on screen.
        /// </summary>
        private View LoadGroupCard()
        {
            var card = new Frame
            {
                Style = (Style)LookupResource("Card"),
                Padding = new Thickness(0, 10, 0, 0),
                Margin = new Thickness(0, 0, 0, 10),
                HasShadow = false
            };
            // Each card gets its own scope on its root Frame, so names such as "expander" or
            // "chartLayout" can repeat across cards without colliding.
            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(card, nameScope);

            var cardContent = new StackLayout { Orientation = StackOrientation.Vertical };
            cardContent.Children.Add(CreateCardHeader());
            cardContent.Children.Add(CreateDivider());

            // Single push reading
            var pushReadingLayout = new StackLayout { HorizontalOptions = LayoutOptions.Start };
            // The 25x25 size and transparent background leave only the red icon visible.
            var singlePushReadingBtn = new Button
            {
                Margin = new Thickness(10, 0, 0, 0),
                WidthRequest = 25,
                HeightRequest = 25,
                BackgroundColor = Color.Transparent,
                ImageSource = new FontImageSource
                {
                    FontFamily = "FASolid",
                    Color = Color.Red,
                    Size = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    Glyph = "\uF381"
                }
            };
            singlePushReadingBtn.Clicked += SinglePushReadingClick;
            // The name lets code working within this card's scope reach the button.
            RegisterTemplateName(nameScope, "SinglePushReadingBtn", singlePushReadingBtn);
            pushReadingLayout.Children.Add(singlePushReadingBtn);
            cardContent.Children.Add(pushReadingLayout);

            // Vessels
            var vesselsLayout = new FlexLayout { Wrap = FlexWrap.Wrap, JustifyContent = FlexJustify.Center };
            // One tile is created per item in the bound Vessels collection. The wrapping, centered
            // FlexLayout moves tiles to a new line when the row is full.
            vesselsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Vessels");
            // The template's factory is LoadVesselTile, so each vessel item gets a freshly built
            // tile.
            BindableLayout.SetItemTemplate(vesselsLayout, new DataTemplate(LoadVesselTile));
            cardContent.Children.Add(vesselsLayout);

            cardContent.Children.Add(CreateTankInfo());
            cardContent.Children.Add(CreateAreasInfo());

            // Level chart
            var chartBorder = new RadBorder { BorderThickness = new Thickness(0) };
            var expander = new RadExpander
            {
                HeaderText = "Chart",
                HeaderLocation = ExpanderHeaderLocation.Top,
                Header = CreateExpanderHeader("Chart")
            };
            // The level chart section is shown only when the bound HasDistanceSensor is true.
            expander.SetBinding(VisualElement.IsVisibleProperty, "HasDistanceSensor");
            // GetChartData is subscribed to every property change on the expander, not only to
            // expanding. That includes the IsVisible update from the binding above.
            expander.PropertyChanged += GetChartData;
            RegisterTemplateName(nameScope, "expander", expander);

            var chartContainer = new StackLayout { BackgroundColor = Color.White };
            RegisterTemplateName(nameScope, "chartContainer", chartContainer);
            chartContainer.Children.Add(CreateChartToolbar("ChartCategoryUnit", "Pick Chart Type", "ChartTypePickList", "SelectedChartItem"));

            var chartLayout = new StackLayout();
            RegisterTemplateName(nameScope, "chartLayout", chartLayout);
            // The chart starts with a date-time horizontal axis, a vertical axis fixed to 0
            // through 50, and one LineSeries with no items source.
            var chart = new RadCartesianChart
            {
                WidthRequest = double.PositiveInfinity,
                HeightRequest = 300,
                HorizontalAxis = new DateTimeContinuousAxis(),
                VerticalAxis = new NumericalAxis { Maximum = 50, Minimum = 0 }
            };
            chart.Series.Add(new LineSeries());
            chartLayout.Children.Add(chart);
            chartContainer.Children.Add(chartLayout);

            var chartLegends = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10)
            };
            RegisterTemplateName(nameScope, "chartLegends", chartLegends);
            // The legend row sits in a horizontal ScrollView, so many legend entries scroll
            // sideways instead of squeezing the row.
            chartContainer.Children.Add(new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = chartLegends });

            // Nesting is border, then expander, then container. The toolbar, chart and legends
            // appear only while the expander is open.
            expander.Content = chartContainer;
            chartBorder.Content = expander;
            cardContent.Children.Add(chartBorder);

            // Consumption chart
            var consumptionBorder = new RadBorder
            {
                Margin = new Thickness(0, -10, 0, 0),
                BorderThickness = new Thickness(0)
            };
            // The border above has a top margin of -10, which pulls this section up against the
            // level chart. This expander leaves HeaderLocation at its default.
            var consumptionExpander = new RadExpander
            {
                HeaderText = "Consumption Chart",
                Header = CreateExpanderHeader("Consumption Chart")
            };
            // This section uses the same visibility binding and the same GetChartData handler as
            // the level chart. The handler therefore receives changes from both expanders and can
            // tell them apart only by sender.
            consumptionExpander.SetBinding(VisualElement.IsVisibleProperty, "HasDistanceSensor");
            consumptionExpander.PropertyChanged += GetChartData;
            RegisterTemplateName(nameScope, "consumptionExpander", consumptionExpander);

            var consumptionChartContainer = new StackLayout { BackgroundColor = Color.White };
            RegisterTemplateName(nameScope, "consumptionChartContainer", consumptionChartContainer);
            // This is the same toolbar as the level chart, pointed at the consumption paths. For
            // example, the picker here binds ConsumptionChartTypePickList and
            // SelectedConsumptionChartItem.
            consumptionChartContainer.Children.Add(CreateChartToolbar("ConsumptionChartCategoryUnit", "Consumption Calculation", "ConsumptionChartTypePickList", "SelectedConsumptionChartItem"));

            var consumptionChartLayout = new StackLayout();
            RegisterTemplateName(nameScope, "consumptionChartLayout", consumptionChartLayout);
            // Unlike the level chart, this chart sets no WidthRequest. It shows its data as a
            // single BarSeries over the same fixed 0 to 50 vertical axis.
            var consumptionChart = new RadCartesianChart
            {
                HeightRequest = 300,
                HorizontalAxis = new DateTimeContinuousAxis(),
                VerticalAxis = new NumericalAxis { Maximum = 50, Minimum = 0 }
            };
            consumptionChart.Series.Add(new BarSeries());
            consumptionChartLayout.Children.Add(consumptionChart);
            consumptionChartContainer.Children.Add(consumptionChartLayout);

            var consumptionChartLegends = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10)
            };
            RegisterTemplateName(nameScope, "consumptionChartLegends", consumptionChartLegends);
            consumptionChartContainer.Children.Add(new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = consumptionChartLegends });

            consumptionExpander.Content = consumptionChartContainer;
            consumptionBorder.Content = consumptionExpander;
            cardContent.Children.Add(consumptionBorder);

            card.Content = cardContent;
            return card;
        }

        /// <summary>
        /// BindableLayout calls this once per vessel item. It passes this page as both root and the
        /// only parentValues entry, then returns whatever LoadDataTemplate builds.
        /// </summary>
        private object LoadVesselTile()
        {
            return new SiteItemTemplate.GroupItemTemplate.VesselCardTemplate
            {
                root = this,
                parentValues = new object[] { this }
            }.LoadDataTemplate();
        }

        /// <summary>
        /// Both the header tap and the arrow button open details for the card. Binding their
        /// BindingContext to "." gives each one the card's own bound object, so the handlers can
        /// read it from the sender.
        /// </summary>
        private StackLayout CreateCardHeader()
        {
            var header = new StackLayout { Style = (Style)LookupResource("Div") };
            var headerTap = new TapGestureRecognizer();
            headerTap.Tapped += CardDetailsFrame_Tapped;
            headerTap.SetBinding(BindableObject.BindingContextProperty, ".");
            header.GestureRecognizers.Add(headerTap);

            var headerRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The negative margins stretch this 10-wide box into the card's padding, drawing an
            // accent strip down the left edge. Its top-left corner is rounded to 8 to follow the
            // card's corner.
            headerRow.Children.Add(new BoxView
            {
                Margin = new Thickness(-10, -10, 0, -7),
                CornerRadius = new CornerRadius(8, 0, 0, 0),
                BackgroundColor = (Color)LookupResource("MainColor"),
                WidthRequest = 10
            });

            var titles = new StackLayout { Orientation = StackOrientation.Vertical };
            var groupName = new Label { Style = (Style)LookupResource("CardTitle") };
            groupName.SetBinding(Label.TextProperty, "GroupName");
            titles.Children.Add(groupName);
            var siteName = new Label { Style = (Style)LookupResource("LabelValue") };
            // The site name is taken from the first vessel only. Other vessels in the group do not
            // affect this label.
            siteName.SetBinding(Label.TextProperty, "Vessels[0].Site.SiteName");
            titles.Children.Add(siteName);
            headerRow.Children.Add(titles);

            // EndAndExpand pushes the button to the far right of the header row, and the -5 right
            // margin nudges it into the edge.
            var detailsBtn = new Button
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 40,
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 0, -5, 0),
                ImageSource = new FontImageSource
                {
                    FontFamily = "FASolid",
                    Size = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Color = Color.Black,
                    Glyph = "\uF054"
                }
            };
            detailsBtn.Clicked += CardDetailsBtn_Clicked;
            detailsBtn.SetBinding(BindableObject.BindingContextProperty, ".");
            headerRow.Children.Add(detailsBtn);

            header.Children.Add(headerRow);
            return header;
        }

        /// <summary>
        /// Shown only when the first vessel's IsTank is true. It lays out material and current
        /// volume side by side and sends taps to VesselInfoTap.
        /// </summary>
        private StackLayout CreateTankInfo()
        {
            var tankInfo = new StackLayout();
            tankInfo.SetBinding(VisualElement.IsVisibleProperty, "Vessels[0].IsTank");
            var tankTap = new TapGestureRecognizer();
            tankTap.Tapped += VesselInfoTap;
            tankInfo.GestureRecognizers.Add(tankTap);
            tankInfo.Children.Add(CreateDivider());

            // No ColumnDefinitions are added. The two columns come from the children's Column
            // values, 0 and 1.
            var tankGrid = new Grid { Margin = new Thickness(0, 10, 0, 5) };
            tankGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var material = new StackLayout();
            Grid.SetRow(material, 0);
            Grid.SetColumn(material, 0);
            material.Children.Add(new Label { Text = "Material", HorizontalTextAlignment = TextAlignment.Center });
            var materialName = new Label
            {
                Margin = new Thickness(0, -4, 0, 0),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };
            materialName.SetBinding(Label.TextProperty, "Vessels[0].Material.MaterialName");
            material.Children.Add(materialName);
            tankGrid.Children.Add(material);

            var current = new StackLayout();
            Grid.SetRow(current, 0);
            Grid.SetColumn(current, 1);
            current.Children.Add(new Label { Text = "Current", HorizontalTextAlignment = TextAlignment.Center });
            var volumeRow = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            var volume = new Label
            {
                Margin = new Thickness(0, -4, 0, 0),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The volume is bound without a converter or format, so it shows the value's default
            // text. The unit beside it is the fixed string "gal".
            volume.SetBinding(Label.TextProperty, "Vessels[0].LastReading.Volume");
            volumeRow.Children.Add(volume);
            volumeRow.Children.Add(new Label
            {
                Margin = new Thickness(0, -4, 0, 0),
                Text = "gal",
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            });
            current.Children.Add(volumeRow);
            tankGrid.Children.Add(current);

            tankInfo.Children.Add(tankGrid);
            return tankInfo;
        }

        /// <summary>
        /// Visibility comes from the GetDisplayVesselImageBool converter applied to the whole
        /// Vessels collection. Taps go to the same VesselInfoTap handler as the tank section.
        /// </summary>
        private StackLayout CreateAreasInfo()
        {
            var areasInfo = new StackLayout { Padding = new Thickness(0, 5, 0, 10) };
            areasInfo.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Vessels", converter: (IValueConverter)LookupResource("GetDisplayVesselImageBool")));
            var areasTap = new TapGestureRecognizer();
            areasTap.Tapped += VesselInfoTap;
            areasInfo.GestureRecognizers.Add(areasTap);
            areasInfo.Children.Add(CreateDivider());

            // The -10 bottom margin is offset by 14 of bottom padding, so the grid overlaps the
            // next element while keeping space below its last row.
            var areasGrid = new Grid
            {
                Margin = new Thickness(0, 8, 0, -10),
                Padding = new Thickness(0, 0, 0, 14)
            };
            areasGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            areasGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // The four calls fill a 2x2 grid in reading order: Areas[0] top-left, [1] top-right,
            // [2] bottom-left, [3] bottom-right.
            areasGrid.Children.Add(CreateAreaCell(0, 0, 0));
            areasGrid.Children.Add(CreateAreaCell(1, 0, 1));
            areasGrid.Children.Add(CreateAreaCell(2, 1, 0));
            areasGrid.Children.Add(CreateAreaCell(3, 1, 1));

            areasInfo.Children.Add(areasGrid);
            return areasInfo;
        }

        /// <summary>
        /// The index selects the CardSettings.Areas entry and is placed into both paths. For
        /// example, index 3 yields "CardSettings.Areas[3].Title" and
        /// "CardSettings.Areas[3].DisplayValue".
        /// </summary>
        private static StackLayout CreateAreaCell(int index, int row, int column)
        {
            var cell = new StackLayout();
            Grid.SetRow(cell, row);
            Grid.SetColumn(cell, column);
            var title = new Label { HorizontalTextAlignment = TextAlignment.Center };
            title.SetBinding(Label.TextProperty, $"CardSettings.Areas[{index}].Title");
            cell.Children.Add(title);
            var value = new Label
            {
                Margin = new Thickness(0, -4, 0, 0),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };
            value.SetBinding(Label.TextProperty, $"CardSettings.Areas[{index}].DisplayValue");
            cell.Children.Add(value);
            return cell;
        }

        /// <summary>
        /// Both chart expanders use this header. The indicator sits at the start with a 15-unit
        /// left margin, and the label text is bold at size 14 and centered vertically.
        /// </summary>
        private ExpanderHeader CreateExpanderHeader(string text)
        {
            return new ExpanderHeader
            {
                IndicatorFontFamily = "FASolid",
                IndicatorText = "\uF054",
                IndicatorFontSize = 14,
                IndicatorColor = (Color)LookupResource("MainColor"),
                BorderColor = Color.Transparent,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Fill,
                IndicatorMargin = new Thickness(15, 0, 0, 0),
                IsInNativeLayout = false,
                IndicatorLocation = ExpandCollapseIndicatorLocation.Start,
                Content = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Text = text,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14
                }
            };
        }

        /// <summary>
        /// The binding paths are parameters, so the level and consumption toolbars share one
        /// layout. The left column holds the fixed "Last 7 Days" caption over the bound unit label;
        /// the right column holds the picker.
        /// </summary>
        private Grid CreateChartToolbar(string categoryUnitPath, string pickerTitle, string pickListPath, string selectedItemPath)
        {
            var toolbar = new Grid { VerticalOptions = LayoutOptions.Center, Margin = new Thickness(10) };

            var titleStack = new StackLayout { HorizontalOptions = LayoutOptions.Start };
            Grid.SetRow(titleStack, 0);
            Grid.SetColumn(titleStack, 0);
            titleStack.Children.Add(new Label { FontAttributes = FontAttributes.Bold, Text = "Last 7 Days" });
            var categoryUnit = new Label();
            categoryUnit.SetBinding(Label.TextProperty, categoryUnitPath);
            titleStack.Children.Add(categoryUnit);
            toolbar.Children.Add(titleStack);

            var pickerStack = new StackLayout { HorizontalOptions = LayoutOptions.End };
            Grid.SetRow(pickerStack, 0);
            Grid.SetColumn(pickerStack, 1);
            var picker = new Picker
            {
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                Title = pickerTitle,
                WidthRequest = 80,
                HeightRequest = 38,
                HorizontalTextAlignment = TextAlignment.Center,
                ItemDisplayBinding = new Binding("Name"),
                TextColor = Color.White,
                BackgroundColor = (Color)LookupResource("MainColor")
            };
            // The handler runs when the picker loses focus, which includes closing it without
            // choosing anything. It is not tied to SelectedIndexChanged.
            picker.Unfocused += Picker_SelectionChanged;
            picker.SetBinding(Picker.ItemsSourceProperty, pickListPath);
            // A Picker's SelectedItem binds two-way by default, so a choice is written back to the
            // bound property.
            picker.SetBinding(Picker.SelectedItemProperty, selectedItemPath);
            // The Frame with CornerRadius 8 and no padding rounds the corners of the colored
            // picker.
            pickerStack.Children.Add(new Frame
            {
                CornerRadius = 8,
                HasShadow = false,
                Padding = new Thickness(0),
                Content = picker
            });
            toolbar.Children.Add(pickerStack);

            return toolbar;
        }
    }
}
