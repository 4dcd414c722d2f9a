/*
 * Combines temperatures from a list of sensors into one °F label, with the converter parameter
 * choosing the figure: mean ambient, mean of averages, lowest minimum or highest maximum. Only
 * sensors that have nodes and whose type is "Temperature Cable" take part. A single ForEach pass
 * adds into local sums, a count and min/max sentinels. A final chain of conditionals then picks
 * and rounds the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SymeVex.Models;
using Xamarin.Forms;

namespace SymeVex.Converters.QuickView
{
    class GetVesselTemperatures : IValueConverter
    {
        public object Convert(object sensorList, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing list or parameter yields the number 0, not a labelled string.
            if (sensorList == null || parameter == null)
            {
                return 0;
            }

            var param = parameter as string;

            List<Sensor> sensors = sensorList as List<Sensor>;

            double sumAvg = 0;
            double sumAmb = 0;
            // The sentinels 9999 and -9999 mark that no sensor has updated min or max yet; they
            // are checked after the loop so that 0 is reported in that case.
            double min = 9999;
            double max = -9999;
            // count tracks contributing sensors for Amb and Avg only; Min and Max leave it at
            // zero.
            int count = 0;

            sensors.ForEach(sensor =>
            {
                if (sensor.Nodes == null || sensor.Nodes.Count == 0 || sensor.SensorType.Type != "Temperature Cable")
                {
                    return;
                }

                if (param == "Amb")
                {
                    var ambientNode = sensor.Nodes.Find(n => n.ShortNodeName == "Ambient");
                    double d;

                    // A sensor whose Ambient node is missing, or whose last value does not parse,
                    // is left out of both the sum and the count, so it does not pull the mean
                    // toward zero.
                    if (ambientNode != null)
                    {
                        if (double.TryParse(ambientNode.LastReading?.Value, out d))
                        {
                            sumAmb += double.Parse(ambientNode.LastReading.Value);
                            count++;
                        }
                    }
                }

                if (param == "Avg")
                {
                    sumAvg += sensor.AverageTemperature;
                    count++;
                }

                if (param == "Min")
                {
                    min = sensor.MinTemperature < min ? sensor.MinTemperature : min;
                }

                if (param == "Max")
                {
                    max = sensor.MaxTemperature > max ? sensor.MaxTemperature : max;
                }
            });



            // Math.Max(count, 1) avoids dividing by zero and gives 0 when nothing contributed. For
            // example, ambient readings 70 and 73 give 143 / 2 = 71.5, which Math.Round's default
            // to-even rounding makes 72. Min and Max are not rounded.
            double returnValue = (param == "Amb") ? (Math.Round(sumAmb / Math.Max(count, 1))) :
                                 (param == "Avg") ? Math.Round(sumAvg / Math.Max(count, 1)) :
                                 (param == "Min") ? ((min == 9999) ? 0 : min) :
                                 (param == "Max") ? ((max == -9999) ? 0 : max) : 0;

            return returnValue.ToString() + " °F";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
