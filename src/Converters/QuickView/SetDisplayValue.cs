/*
 * Builds the headline text for a vessel card from the card's chosen display setting: percent full,
 * mass, volume or material height. Each value is rounded to one decimal and followed by its unit,
 * taken from the vessel's last reading, or "%" for percent. A null vessel or an unrecognised
 * setting shows "n/a".
 */
using SymeVex.Services.Shared;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SymeVex.Converters.QuickView
{
    class SetDisplayValue : IValueConverter
    {
        private readonly ConversionService _convertService;
        public SetDisplayValue()
        {
            _convertService = DependencyService.Get<ConversionService>();
        }

        public object Convert(object vessel, Type targetType, object parameter, CultureInfo culture)
        {
            if (vessel == null)
            {
                return "n/a";
            }

            var input = (Models.Vessel.Vessel)vessel;

            // Settings are matched as exact strings, so any other spelling or casing falls through
            // to "n/a".
            switch (input.CardSetting.HudDisplayValue)
            {
                case "Percent Full":
                    return Math.Round(input.PercentFull, 1).ToString() + "%";
                case "Mass":
                    return Math.Round(input.LastReading.Mass, 1).ToString() + input.LastReading.MassUnit;
                case "Volume":
                    return Math.Round(input.LastReading.Volume, 1).ToString() + input.LastReading.VolumeUnit;
                case "Material Height":
                    // Material height takes its unit from the reading's distance unit; for
                    // example, 12.345 becomes "12.3" followed by that unit. The number is
                    // formatted with the current culture's decimal separator.
                    return Math.Round(input.MaterialHeight, 1).ToString() + input.LastReading.DistanceUnit;
                default:
                    return "n/a";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
