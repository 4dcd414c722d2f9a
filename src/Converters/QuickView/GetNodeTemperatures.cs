/*
 * Turns one sensor into a temperature label in °F for a Xamarin binding. The converter parameter
 * picks the figure: "Amb" uses the last reading of the node named Ambient, and "Avg", "Min" or
 * "Max" use the sensor's own average, minimum or maximum temperature.
 */
using SymeVex.Models;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SymeVex.Converters.QuickView
{
    class GetNodeTemperatures : IValueConverter
    {
        public object Convert(object sensor, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing sensor or parameter yields the number 0 rather than a labelled string.
            if (sensor == null || parameter == null)
            {
                return 0;
            }

            var valueType = parameter as string;

            Sensor input = sensor as Sensor;

            var ambientNode = input.Nodes.Find(n => n.ShortNodeName == "Ambient");

            // Ambient falls back to 0 when no Ambient node exists, it has no last reading, or its
            // value does not parse as a double. Any parameter other than the four names also gives
            // 0, so the label reads "0 °F".
            double returnValue = (valueType == "Amb") ? ((ambientNode != null && ambientNode?.LastReading != null && double.TryParse(ambientNode.LastReading.Value, out var ambient)) ? ambient : 0) :
                                 (valueType == "Avg") ? input.AverageTemperature :
                                 (valueType == "Min") ? input.MinTemperature :
                                 (valueType == "Max") ? input.MaxTemperature : 0;

            return returnValue.ToString() + " °F";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
