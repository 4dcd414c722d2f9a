/*
 * Computes a horizontal offset for a vessel in a binding. A vessel with temperature cable sensors
 * gets half of the main page width less 135, and any other vessel gets zero.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SymeVex.Models;
using SymeVex.Models.Vessel;
using SymeVex.Models.QuickView;

namespace SymeVex.Converters.QuickView
{
    class GetOffSetXForTempCable : IValueConverter
    {
        public object Convert(object inputVessel, Type targetType, object parameter, CultureInfo culture)
        {
            if (inputVessel == null)
            {
                // Null input returns a boxed int 0, while the no-cable path below returns a boxed
                // double 0d.
                return 0;
            }

            var vessel = inputVessel as Vessel;

            if (vessel.HasTempCableSensors)
            {
                // The page width is read at conversion time; for example, a width of 375 gives
                // (375 - 135) / 2 = 120.
                return (Application.Current.MainPage.Width - 135) / 2;
            }
            else
            {
                return 0d;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
