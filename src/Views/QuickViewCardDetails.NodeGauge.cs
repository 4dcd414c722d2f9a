/*
 * Builds the per-node reading gauge in code: a vertical gauge on a 0–150 scale with a black marker
 * and a text indicator, both bound to LastReading.Value, over a colour gradient band, followed by
 * the node name and a unit caption. CreateReadingGaugeTemplate wraps this in a DataTemplate
 * factory, and CreateNodeView runs that factory once. FindResource supplies the converter and
 * style, checking the page's resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SymeVex.ViewModels;
using Microsoft.AppCenter.Analytics;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataVisualization.Gauges;

namespace SymeVex.Views
{
    public partial class QuickViewCardDetails : ContentPage
    {

        /// <summary>
        /// Returns null when neither dictionary has the key, and callers cast with "as", so a
        /// missing converter or style leaves the name unconverted or the label unstyled instead of
        /// throwing.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        private object CreateNodeView()
        {
            // CreateContent runs the factory lambda, so each call returns a new layout whose
            // bindings resolve against the BindingContext it later inherits.
            return CreateReadingGaugeTemplate().CreateContent();
        }

        private DataTemplate CreateReadingGaugeTemplate()
        {
            // FindResource calls inside the lambda run each time content is created, not when the
            // template is built.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(2, 0),
                    WidthRequest = 65
                };

                var gauge = new RadVerticalGauge
                {
                    StyleId = "gauge",
                    HeightRequest = 150
                };

                // A step of 50 across 0–150 puts axis labels at 0, 50, 100 and 150.
                gauge.Axis = new GaugeLinearAxis
                {
                    Maximum = 150,
                    Minimum = 0,
                    Step = 50,
                    LabelPosition = GaugeElementPosition.Start,
                    TickPosition = GaugeElementPosition.Start,
                    TickOffset = -1,
                    LabelOffset = 5,
                    FontSize = 9
                };

                var shapeIndicator = new GaugeShapeIndicator
                {
                    Fill = Color.Black,
                    Offset = 0,
                    Size = 12
                };
                // The path goes through LastReading, so the marker tracks the node's latest
                // reading value.
                shapeIndicator.SetBinding(GaugeSingleValueIndicatorBase.ValueProperty, "LastReading.Value");
                gauge.Indicators.Add(shapeIndicator);

                var textIndicator = new GaugeTextIndicator
                {
                    TextColor = Color.Black,
                    StrokeThickness = 5,
                    Offset = 10,
                    FontSize = 10
                };
                // Value places the text indicator along the axis and Text sets what it shows, so
                // both bind the same path.
                textIndicator.SetBinding(GaugeSingleValueIndicatorBase.ValueProperty, "LastReading.Value");
                textIndicator.SetBinding(GaugeTextIndicator.TextProperty, "LastReading.Value");
                gauge.Indicators.Add(textIndicator);

                var ranges = new GaugeRangesDefinition
                {
                    Position = GaugeElementPosition.End,
                    StartThickness = 8,
                    EndThickness = 8,
                    Offset = 0
                };
                var gradientRange = new GaugeGradientRange
                {
                    From = 0,
                    To = 150
                };
                // The stop offsets 0, 70 and 150 use the same numbers as the range's From and To.
                gradientRange.GradientStops.Add(new RadGradientStop { Offset = 0, Color = Color.FromHex("#64B6F1") });
                gradientRange.GradientStops.Add(new RadGradientStop { Offset = 70, Color = Color.FromHex("#FEC02B") });
                gradientRange.GradientStops.Add(new RadGradientStop { Offset = 150, Color = Color.FromHex("#C02A2A") });
                ranges.Ranges.Add(gradientRange);
                gauge.Ranges = ranges;

                layout.Children.Add(gauge);

                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 10.5,
                    Margin = new Thickness(0, 0, -5, 0)
                };
                // If the EllipsisName resource is missing, the converter is null and ShortNodeName
                // is shown as is.
                nameLabel.SetBinding(Label.TextProperty, new Binding("ShortNodeName", converter: FindResource("EllipsisName") as IValueConverter));
                layout.Children.Add(nameLabel);

                // FontSize is set locally, and a local value overrides any size the LabelValue
                // style sets.
                var unitLabel = new Label
                {
                    Style = FindResource("LabelValue") as Style,
                    Text = "Degree °F",
                    FontSize = 10
                };
                layout.Children.Add(unitLabel);

                return layout;
            });
        }
    }
}
