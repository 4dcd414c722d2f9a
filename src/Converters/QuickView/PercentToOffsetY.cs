using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Converters.QuickView
{
    class PercentToOffsetY : IValueConverter, IMarkupExtension
    {
        // PercentFull -> TranslationY of the fill picture: the parameter is the picture height ("150"),
        // an empty vessel sits a whole height down, a full one at 0.
        public object Convert(object percentFull, Type targetType, object parameter, CultureInfo culture)
        {
            if (percentFull == null || parameter == null)
            {
                // Returned as a double so the binding gets the same type as the computed offset.
                return 0d;
            }

            // Invariant culture, so "150" parses the same under every device locale.
            var height = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            var percent = System.Convert.ToDouble(percentFull, CultureInfo.InvariantCulture);

            // A height of 150 at 40% full gives 150 × 0.6 = 90. Values are not clamped: 120% gives
            // −30.
            return height * (1 - percent / 100);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
