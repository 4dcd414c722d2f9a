/*
 * Builds, in code, the view for one vessel card: a vertical temperature-probe gauge, a vessel
 * picture with its fill level and alert state, a scrollable strip of temperature cable readings,
 * and a radial tank fill gauge, all in one horizontal stack. LoadDataTemplate creates each control
 * and binds most of them by path to the card's binding context. A few bindings reach up to the
 * nearest ancestor whose binding context is a QuickViewViewModel, so they reflect page-wide state.
 * Resource lookups and the tap handler go through root, so root must be set before
 * LoadDataTemplate runs. parentValues and root are passed on to a nested TempCableSensorTemplate,
 * which builds each sensor item in the strip.
 */
using SymeVex.ViewModels;
using Telerik.XamarinForms.DataVisualization.Gauges;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    public partial class QuickView : ContentPage
    {
        private sealed partial class SiteItemTemplate
        {
            internal sealed partial class GroupItemTemplate
            {
                internal sealed partial class VesselCardTemplate
                {
                    /// <summary>
                    /// Colours the lowest and highest bands of the probe gauge, both below the low
                    /// critical setting and above the high critical setting.
                    /// </summary>
                    private static readonly Color CriticalColor = Color.FromHex("#C02A2A");
                    /// <summary>
                    /// Only passed on unchanged to the nested sensor template; nothing here reads
                    /// it.
                    /// </summary>
                    internal object[] parentValues;
                    /// <summary>
                    /// The page that supplies resources through FindResource and the VesselInfoTap
                    /// handler; if it is null, LoadDataTemplate throws on the first resource
                    /// lookup.
                    /// </summary>
                    internal QuickView root;

                    /// <summary>
                    /// Each call builds a new, unshared tree with its own name scope. That makes
                    /// the method usable as a DataTemplate factory, the same way the sensor strip
                    /// below uses its nested template.
                    /// </summary>
                    internal object LoadDataTemplate()
                    {
                        // Temperature probe gauge
                        var tempProbeAxis = new GaugeLinearAxis
                        {
                            LabelPosition = GaugeElementPosition.Start,
                            TickPosition = GaugeElementPosition.Start
                        };
                        // Both axis limits are bound, so the scale follows each item's probe
                        // range, while the step stays fixed at 20 units.
                        tempProbeAxis.SetBinding(GaugeAxisBase.MaximumProperty, "TempProbeMaxValue");
                        tempProbeAxis.SetBinding(GaugeAxisBase.MinimumProperty, "TempProbeMinValue");
                        tempProbeAxis.SetValue(GaugeLinearAxis.StepProperty, 20d);
                        tempProbeAxis.SetValue(GaugeAxisBase.TickOffsetProperty, -1d);
                        tempProbeAxis.SetValue(GaugeAxisBase.LabelOffsetProperty, 5d);
                        tempProbeAxis.SetValue(GaugeAxisBase.FontSizeProperty, 9d);

                        var tempProbeMarker = new GaugeShapeIndicator();
                        // The marker and the text indicator bind to the same value, so the number
                        // is drawn next to the marker on the axis; the text indicator also binds
                        // its Text to show the value itself.
                        tempProbeMarker.SetBinding(GaugeSingleValueIndicatorBase.ValueProperty, "TempProbeValue");
                        tempProbeMarker.SetValue(GaugeIndicatorBase.FillProperty, Color.Black);
                        tempProbeMarker.SetValue(GaugeIndicatorBase.OffsetProperty, 0d);
                        tempProbeMarker.SetValue(GaugeShapeIndicator.SizeProperty, 12d);

                        var tempProbeText = new GaugeTextIndicator();
                        tempProbeText.SetBinding(GaugeSingleValueIndicatorBase.ValueProperty, "TempProbeValue");
                        tempProbeText.SetBinding(GaugeTextIndicator.TextProperty, "TempProbeValue");
                        tempProbeText.SetValue(GaugeTextIndicator.TextColorProperty, Color.Black);
                        tempProbeText.SetValue(GaugeTextIndicator.FontAttributesProperty, FontAttributes.Bold);
                        tempProbeText.SetValue(GaugeIndicatorBase.OffsetProperty, 10d);
                        tempProbeText.SetValue(GaugeTextIndicator.FontSizeProperty, 12d);

                        var tempProbeRanges = new GaugeRangesDefinition
                        {
                            Position = GaugeElementPosition.End,
                            StartThickness = 8d,
                            EndThickness = 8d,
                            Offset = 0d
                        };
                        // The five bands tile the axis because each band ends at the path where
                        // the next one starts. For example, with a probe range of -40 to 60 and
                        // settings 0, 10, 30 and 40, the bands are red -40..0, yellow 0..10, green
                        // 10..30, yellow 30..40 and red 40..60. The settings must ascend for the
                        // bands not to overlap.
                        tempProbeRanges.Ranges.Add(CreateRange(CriticalColor, "TempProbeMinValue", "CardSetting.LowCriticalTemp"));
                        tempProbeRanges.Ranges.Add(CreateRange(Color.Yellow, "CardSetting.LowCriticalTemp", "CardSetting.LowTemp"));
                        tempProbeRanges.Ranges.Add(CreateRange(Color.Green, "CardSetting.LowTemp", "CardSetting.HighTemp"));
                        tempProbeRanges.Ranges.Add(CreateRange(Color.Yellow, "CardSetting.HighTemp", "CardSetting.HighCriticalTemp"));
                        tempProbeRanges.Ranges.Add(CreateRange(CriticalColor, "CardSetting.HighCriticalTemp", "TempProbeMaxValue"));

                        // The axis, both indicators and the ranges are attached to this gauge,
                        // which is the only control the probe column shows above its two labels.
                        var tempGauge = new RadVerticalGauge { HeightRequest = 150d };
                        tempGauge.SetValue(RadGaugeBase.AxisProperty, tempProbeAxis);
                        tempGauge.Indicators.Add(tempProbeMarker);
                        tempGauge.Indicators.Add(tempProbeText);
                        tempGauge.SetValue(RadGaugeBase.RangesProperty, tempProbeRanges);

                        var displayNameLabel = new Label
                        {
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 10.5,
                            Margin = new Thickness(0, 0, -5, 0)
                        };
                        // The EllipsisName converter comes from the page or application resources
                        // and is also used for the vessel and material names.
                        displayNameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName", converter: (IValueConverter)FindResource("EllipsisName")));

                        var tempProbeLegendLabel = new Label
                        {
                            Style = (Style)FindResource("LabelValue"),
                            FontSize = 12
                        };
                        tempProbeLegendLabel.SetBinding(Label.TextProperty, "TempProbeChartLegend");

                        var tempProbeColumn = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Margin = new Thickness(2, 0),
                            WidthRequest = 65d,
                            Children = { tempGauge, displayNameLabel, tempProbeLegendLabel }
                        };

                        var tempProbeLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(0, 4, 0, 0),
                            Children = { tempProbeColumn }
                        };
                        // Hides the whole probe column, including the gauge and both labels, when
                        // the item has no probe sensor.
                        tempProbeLayout.SetBinding(VisualElement.IsVisibleProperty, "HasTempProbeSensor");

                        // Vessel picture
                        var fillImage = new Image { Style = (Style)FindResource("VesselImage") };
                        // The PercentToOffsetY converter turns PercentFull into a vertical shift,
                        // using the string "150" as its parameter. The white mask below is 150
                        // tall and starts 150 down, so it covers whatever part of the fill image
                        // is pushed into that area.
                        fillImage.SetBinding(VisualElement.TranslationYProperty, new Binding("PercentFull", converter: (IValueConverter)FindResource("PercentToOffsetY"), converterParameter: "150"));
                        fillImage.SetBinding(Image.SourceProperty, "FillImageSource");

                        var fillMask = new BoxView
                        {
                            Style = (Style)FindResource("VesselImage"),
                            Color = Color.White,
                            HeightRequest = 150d,
                            WidthRequest = 85d,
                            TranslationY = 150d
                        };
                        // Shares its visibility path with vesselView, the layout that holds it.
                        fillMask.SetBinding(VisualElement.IsVisibleProperty, "DisplayVesselImage");

                        var vesselImage = new Image { Style = (Style)FindResource("VesselImage") };
                        vesselImage.SetBinding(Image.SourceProperty, "ImageSource");
                        // alertImage shows when Critical is true. This image's visibility goes
                        // through the InvertBool resource converter, so the two images switch as
                        // Critical changes.
                        vesselImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Critical", converter: (IValueConverter)FindResource("InvertBool")));

                        var alertImage = new Image { Style = (Style)FindResource("VesselImage") };
                        alertImage.SetBinding(Image.SourceProperty, "RedAlertImageSource");
                        alertImage.SetBinding(VisualElement.IsVisibleProperty, "Critical");

                        var vesselNameLabel = new Label
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            Margin = new Thickness(0, 5, 0, 0),
                            Style = (Style)FindResource("LabelHeader")
                        };
                        vesselNameLabel.SetBinding(Label.TextProperty, new Binding("VesselName", converter: (IValueConverter)FindResource("EllipsisName")));

                        var materialLabel = new Label
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            Margin = new Thickness(0, -4, 0, 5),
                            FontSize = 12
                        };
                        materialLabel.SetBinding(Label.TextProperty, new Binding("Material.MaterialName", converter: (IValueConverter)FindResource("EllipsisName")));

                        // The white background and a width of 85, the same width as the mask, keep
                        // the name block opaque where it overlaps the fill picture.
                        var nameLayout = new StackLayout
                        {
                            BackgroundColor = Color.White,
                            Margin = new Thickness(0, -5),
                            WidthRequest = 85d,
                            Children = { vesselNameLabel, materialLabel }
                        };

                        var vesselLayout = new StackLayout
                        {
                            Children = { vesselImage, alertImage, nameLayout }
                        };

                        // Shows the HudDisplay text inside a small card-styled frame.
                        var hudLabel = new Label
                        {
                            FontSize = 12,
                            FontAttributes = FontAttributes.Bold,
                            Padding = new Thickness(0),
                            TextColor = Color.Black
                        };
                        hudLabel.SetBinding(Label.TextProperty, "HudDisplay");

                        var hudFrame = new Frame
                        {
                            Padding = new Thickness(3, 1),
                            HorizontalOptions = LayoutOptions.Center,
                            CornerRadius = 3f,
                            Style = (Style)FindResource("Card"),
                            HasShadow = false,
                            Content = hudLabel
                        };

                        // The top margin of 54 moves the HUD frame down, over the middle of the
                        // vessel picture.
                        var hudLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Margin = new Thickness(6, 54, 0, 0),
                            WidthRequest = 85d,
                            VerticalOptions = LayoutOptions.Center,
                            Children = { hudFrame }
                        };

                        // Children added without bounds are placed at the layout's origin, so all
                        // four overlap. Later children draw over earlier ones: the fill image is
                        // at the bottom, then the mask, then the vessel images and names, then the
                        // HUD.
                        var vesselView = new AbsoluteLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
                        vesselView.SetBinding(VisualElement.IsVisibleProperty, "DisplayVesselImage");
                        vesselView.Children.Add(fillImage);
                        vesselView.Children.Add(fillMask);
                        vesselView.Children.Add(vesselLayout);
                        vesselView.Children.Add(hudLayout);

                        // Temperature cable readings
                        var vesselInfoTap = new TapGestureRecognizer();
                        // The tap is attached to the whole cable layout, so tapping the spinner,
                        // the summary or any sensor calls the page's handler.
                        vesselInfoTap.Tapped += root.VesselInfoTap;

                        // The scale is 1 on iOS and 0.6 on Android. On any other platform it is 0,
                        // which shrinks the spinner to nothing.
                        var readingsIndicator = new ActivityIndicator
                        {
                            Color = (Color)FindResource("MainColor"),
                            Margin = new Thickness(0, -45, 0, 0),
                            Scale = Device.RuntimePlatform == Device.iOS ? 1d : Device.RuntimePlatform == Device.Android ? 0.6 : 0d
                        };
                        // This binding goes to the ancestor view model, not the card item, so
                        // every card's spinner follows the same page-wide loading flag.
                        readingsIndicator.SetBinding(ActivityIndicator.IsRunningProperty, CreateViewModelBinding("IsGettingTempCableReadings"));
                        readingsIndicator.SetBinding(VisualElement.IsVisibleProperty, CreateViewModelBinding("IsGettingTempCableReadings"));

                        var summaryLayout = new StackLayout
                        {
                            Margin = new Thickness(10, 0, 5, 0),
                            WidthRequest = 40d,
                            Orientation = StackOrientation.Vertical,
                            Children =
                            {
                                new Label { Text = "Amb" },
                                CreateTemperatureLabel("Amb"),
                                new Label { Text = "Min" },
                                CreateTemperatureLabel("Min"),
                                new Label { Text = "Avg" },
                                CreateTemperatureLabel("Avg"),
                                new Label { Text = "Max" },
                                CreateTemperatureLabel("Max")
                            }
                        };
                        // Uses the same page-wide flag through InvertBool, so the summary and the
                        // spinner switch places while readings load.
                        summaryLayout.SetBinding(VisualElement.IsVisibleProperty, CreateViewModelBinding("IsGettingTempCableReadings", (IValueConverter)FindResource("InvertBool")));

                        // Gets the same root and parentValues, so sensor items look up resources
                        // and context the same way this card does.
                        var sensorTemplate = new TempCableSensorTemplate
                        {
                            parentValues = parentValues,
                            root = root
                        };

                        var sensorList = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(0, 4, 0, 0)
                        };
                        sensorList.SetBinding(BindableLayout.ItemsSourceProperty, "TempCableSensors");
                        // BindableLayout calls LoadDataTemplate once for each entry in
                        // TempCableSensors, so each sensor gets its own view.
                        BindableLayout.SetItemTemplate(sensorList, new DataTemplate(sensorTemplate.LoadDataTemplate));

                        var cableLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { readingsIndicator, summaryLayout, sensorList }
                        };
                        cableLayout.GestureRecognizers.Add(vesselInfoTap);

                        var cableScroll = new ScrollView
                        {
                            Orientation = ScrollOrientation.Horizontal,
                            Content = cableLayout
                        };
                        // Hides the whole horizontal strip, and with it the tap target, when the
                        // item has no cable sensors.
                        cableScroll.SetBinding(VisualElement.IsVisibleProperty, "HasTempCableSensors");

                        var vesselColumn = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Children = { vesselView, cableScroll }
                        };

                        // Tank fill gauge
                        var tankAxis = new GaugeLinearAxis
                        {
                            LabelPosition = GaugeElementPosition.Start,
                            TickPosition = GaugeElementPosition.Start
                        };
                        // The axis is fixed in percent: 0 to 100 with a step of 10 gives eleven
                        // labels, matching the PercentFull value of the needle.
                        tankAxis.SetValue(GaugeAxisBase.MinimumProperty, 0d);
                        tankAxis.SetValue(GaugeAxisBase.MaximumProperty, 100d);
                        tankAxis.SetValue(GaugeLinearAxis.StepProperty, 10d);
                        tankAxis.SetValue(GaugeAxisBase.FontSizeProperty, 11d);
                        tankAxis.SetValue(GaugeAxisBase.TickOffsetProperty, 10d);
                        tankAxis.SetValue(GaugeAxisBase.LabelOffsetProperty, 16d);

                        var tankNeedle = new GaugeNeedleIndicator();
                        tankNeedle.SetBinding(GaugeSingleValueIndicatorBase.ValueProperty, "PercentFull");
                        tankNeedle.Fill = (Color)FindResource("MainColor");

                        // The three tank bands are orange-red from 0 to the critical point, yellow
                        // from the critical point to the low point, and green from the low point
                        // to 100. For example, with a critical point of 10 and a low point of 25,
                        // the bands are 0..10, 10..25 and 25..100.
                        var criticalRange = new GaugeRange();
                        criticalRange.SetValue(GaugeRangeBase.FromProperty, 0d);
                        criticalRange.SetBinding(GaugeRangeBase.ToProperty, "LowLevelCriticalPointPercent");
                        criticalRange.SetValue(GaugeRange.ColorProperty, Color.OrangeRed);

                        var normalRange = new GaugeRange();
                        normalRange.SetBinding(GaugeRangeBase.FromProperty, "LowLevelLowPointPercent");
                        normalRange.SetValue(GaugeRangeBase.ToProperty, 100d);
                        normalRange.SetValue(GaugeRange.ColorProperty, Color.Green);

                        var tankRanges = new GaugeRangesDefinition
                        {
                            StartThickness = 5d,
                            EndThickness = 5d
                        };
                        // The bands are added in ascending order: critical, warning, then normal.
                        tankRanges.Ranges.Add(criticalRange);
                        tankRanges.Ranges.Add(CreateRange(Color.Yellow, "LowLevelCriticalPointPercent", "LowLevelLowPointPercent"));
                        tankRanges.Ranges.Add(normalRange);

                        var tankGauge = new RadRadialGauge
                        {
                            HeightRequest = 250d,
                            WidthRequest = 300d,
                            HorizontalOptions = LayoutOptions.Center
                        };
                        tankGauge.SetValue(RadGaugeBase.AxisProperty, tankAxis);
                        tankGauge.Indicators.Add(tankNeedle);
                        tankGauge.SetValue(RadGaugeBase.RangesProperty, tankRanges);

                        // The negative top and bottom margins pull the neighbouring content into
                        // the empty space around the radial gauge's arc.
                        var tankLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Margin = new Thickness(0, -35, 0, -45),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children = { tankGauge }
                        };
                        // Only tank items show the radial gauge; for other items the probe column
                        // and vessel column take up the row.
                        tankLayout.SetBinding(VisualElement.IsVisibleProperty, "IsTank");

                        // Left to right, the row holds the probe column, the vessel picture with
                        // its cable strip, and the tank gauge; each part hides itself through its
                        // own binding.
                        var content = new StackLayout
                        {
                            Margin = new Thickness(0, 10, 0, 0),
                            Orientation = StackOrientation.Horizontal,
                            Children = { tempProbeLayout, vesselColumn, tankLayout }
                        };

                        // Each card gets its own name scope, so registering "TempGauge" and
                        // "TankGauge" in many cards does not clash. The same names are also set as
                        // StyleId on the two gauges.
                        INameScope nameScope = new NameScope();
                        NameScope.SetNameScope(content, nameScope);
                        nameScope.RegisterName("TempGauge", tempGauge);
                        tempGauge.StyleId = "TempGauge";
                        nameScope.RegisterName("TankGauge", tankGauge);
                        tankGauge.StyleId = "TankGauge";

                        return content;
                    }

                    /// <summary>
                    /// Binds the whole TempCableSensors collection through the
                    /// GetVesselTemperatures converter, passing the reading key as the parameter.
                    /// The summary calls it with "Amb", "Min", "Avg" and "Max", each under a
                    /// caption with the same text. The small negative top margin tucks each value
                    /// under its caption.
                    /// </summary>
                    private Label CreateTemperatureLabel(string reading)
                    {
                        var label = new Label
                        {
                            FontAttributes = FontAttributes.Bold,
                            Margin = new Thickness(0, -4, 0, 0)
                        };
                        label.SetBinding(Label.TextProperty, new Binding("TempCableSensors", converter: (IValueConverter)FindResource("GetVesselTemperatures"), converterParameter: reading));
                        return label;
                    }

                    /// <summary>
                    /// Both ends of the band are bound, so a band moves whenever either bound value
                    /// changes; the colour is fixed when the band is created.
                    /// </summary>
                    private static GaugeRange CreateRange(Color color, string fromPath, string toPath)
                    {
                        var range = new GaugeRange();
                        range.SetValue(GaugeRange.ColorProperty, color);
                        range.SetBinding(GaugeRangeBase.FromProperty, fromPath);
                        range.SetBinding(GaugeRangeBase.ToProperty, toPath);
                        return range;
                    }

                    /// <summary>
                    /// FindAncestorBindingContext walks up the visual tree to the first ancestor
                    /// whose BindingContext is a QuickViewViewModel. The path is then read from
                    /// that view model instead of from the card item.
                    /// </summary>
                    private static Binding CreateViewModelBinding(string path, IValueConverter converter = null)
                    {
                        return new Binding(path, converter: converter,
                            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(QuickViewViewModel)));
                    }

                    /// <summary>
                    /// Looks in the page's resources first and falls back to the application's. If
                    /// the key is missing from both, the application dictionary's indexer throws.
                    /// Callers cast the result directly, so a resource of the wrong type throws at
                    /// the cast.
                    /// </summary>
                    private object FindResource(string key)
                    {
                        if (root.Resources.TryGetValue(key, out var value))
                            return value;
                        return Application.Current.Resources[key];
                    }
                }
            }
        }
    }
}
