/*
 * Shortens a bound name to at most 12 characters for XAML display and ends a cut name with three
 * dots.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Converters.Shared
{
    class EllipsisName : IValueConverter, IMarkupExtension
    {
        // About as many characters as fit on an 85 px vessel tile.
        private const int MaxLength = 12;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = value as string;

            // Null, a value that is not a string, and a name of 12 characters or fewer pass
            // through unchanged.
            if (name == null || name.Length <= MaxLength)
            {
                return value;
            }

            // Keeps 9 characters plus "..." so the result is exactly 12; for example, "Feed Bin
            // North" (14) becomes "Feed Bin ...".
            return name.Substring(0, MaxLength - 3) + "...";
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
