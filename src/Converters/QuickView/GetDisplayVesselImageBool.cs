/*
 * Turns a bound vessel or list of vessels into a bool telling whether a vessel picture shows, for
 * XAML bindings; it acts as its own markup extension.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SymeVex.Models.Vessel;

namespace SymeVex.Converters.QuickView
{
    class GetDisplayVesselImageBool : IValueConverter, IMarkupExtension
    {
        // A vessel -> whether its picture shows; a list of vessels -> whether any of them shows one.
        public object Convert(object input, Type targetType, object parameter, CultureInfo culture)
        {
            if (input is Vessel vessel)
            {
                return vessel.DisplayVesselImage;
            }

            if (input is IEnumerable<Vessel> vessels)
            {
                // Null entries are skipped, and an empty list gives false.
                return vessels.Any(v => v != null && v.DisplayVesselImage);
            }

            // Null or any other type gives false.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // There is no conversion back; it yields null.
            return null;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
