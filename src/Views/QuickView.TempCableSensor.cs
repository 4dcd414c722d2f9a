/*
 * Builds the per-item view for a temperature cable sensor on the QuickView page. The view is a
 * vertical gauge with two indicators bound to AverageTemperature, a bold name label and a fixed
 * units caption. The nested helper produces one instance of this view by calling the factory
 * method and materialising its content, so it depends on the page reference it holds.
 */
using SymeVex.ViewModels;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataVisualization.Gauges;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    public partial class QuickView : ContentPage
    {
        #region UI
        /// <summary>
        /// The returned DataTemplate wraps a factory that builds new controls on every call, so
        /// items never share a gauge. The bindings set no Source, so they resolve against whatever
        /// BindingContext the generated view receives.
        /// </summary>
        private DataTemplate CreateTempCableSensorTemplate(object item, BindableObject container)
        {
            return new DataTemplate(() =>
            {
                var shapeIndicator = new GaugeShapeIndicator()
                {
                    Fill = Color.Black,
                    Offset = 0,
                    Size = 12
                };
                // Places the black marker along the axis at the averaged temperature.
                shapeIndicator.SetBinding(GaugeSingleValueIndicatorBase.ValueProperty, new Binding() { Path = "AverageTemperature" });

                var textIndicator = new GaugeTextIndicator()
                {
                    TextColor = Color.Black,
                    StrokeThickness = 5,
                    Offset = 10,
                    FontSize = 10,
                };
                // Value places the text along the axis and Text shows the number, so an
                // AverageTemperature of 72 draws "72" beside the 72 mark.
                textIndicator.SetBinding(GaugeSingleValueIndicatorBase.ValueProperty, new Binding() { Path = "AverageTemperature" });
                textIndicator.SetBinding(GaugeTextIndicator.TextProperty, new Binding() { Path = "AverageTemperature" });

                // With Minimum 0, Maximum 150 and Step 50, the axis labels land at 0, 50, 100 and
                // 150.
                var gauge = new RadVerticalGauge()
                {
                    StyleId = "gauge",
                    HeightRequest = 150,
                    Axis = new GaugeLinearAxis()
                    {
                        Maximum = 150,
                        Minimum = 0,
                        Step = 50,
                        LabelPosition = GaugeElementPosition.Start,
                        TickPosition = GaugeElementPosition.Start,
                        TickOffset = -1,
                        LabelOffset = 5,
                        FontSize = 9
                    },
                    Indicators =
                    {
                        shapeIndicator,
                        textIndicator
                    },
                    Ranges = new GaugeRangesDefinition()
                    {
                        Position = GaugeElementPosition.End,
                        StartThickness = 8,
                        EndThickness = 8,
                        Offset = 0,
                        Ranges =
                        {
                            new GaugeGradientRange()
                            {
                                // The stop offsets use the same 0–150 scale as From and To, so the
                                // middle colour sits at 70.
                                From = 0,
                                To = 150,
                                GradientStops =
                                {
                                    new RadGradientStop() { Offset = 0, Color = Color.FromHex("64B6F1") },
                                    new RadGradientStop() { Offset = 70, Color = Color.FromHex("FEC02B") },
                                    new RadGradientStop() { Offset = 150, Color = Color.FromHex("C02A2A") }
                                }
                            }
                        }
                    }
                };

                var nameLabel = new Label()
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 10.5,
                    Margin = new Thickness(0, 0, -5, 0)
                };
                // Reads the converter from the page's own Resources dictionary, while the caption
                // below uses GetStaticResource.
                nameLabel.SetBinding(Label.TextProperty, new Binding() { Path = "DisplayName", Converter = (IValueConverter)Resources["EllipsisName"] });

                // WidthRequest keeps each sensor column 65 units wide.
                return new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(2, 0, 2, 0),
                    Children = {
                        gauge,
                        nameLabel,
                        new Label() {
                            Style = (Style)GetStaticResource("LabelValue"),
                            Text = "Degree °F",
                            FontSize = 10
                        }
                    },
                    WidthRequest = 65
                };
            });
        } 

        /// <summary>
        /// root must be set before LoadDataTemplate is called, because the template factory is an
        /// instance method of the page.
        /// </summary>
        private sealed class TempCableSensorTemplate
        {
            internal object[] parentValues;
            internal QuickView root;

            internal object LoadDataTemplate()
            {
                // CreateContent runs the factory once and returns a new StackLayout.
                return root.CreateTempCableSensorTemplate(null, null).CreateContent();
            }
        }
        #endregion
    }
}
