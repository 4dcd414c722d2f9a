// Stand-in for Telerik UI for Xamarin: Chart (RadCartesianChart, axes, series, legend).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Chart
{
    /// <summary>
    /// Keeps chart, axis, series and legend settings as plain properties and draws nothing. Points
    /// reads each series' data back by reflection over ItemsSource, and ItemTitles reads the
    /// legend's entries from the series' DisplayName values.
    /// </summary>
    public enum AxisLabelFitMode { Rotate }
    public enum AxisPlotMode { BetweenTicks }
    public enum AxisLocation { Far }
    public enum TimeInterval { Second, Minute }
    public enum LegendOrientation { Horizontal }

    public abstract class LabelFormatterBase<T>
    {
        public abstract string FormatTypedValue(T value);
    }

    /// <summary>
    /// Unlike Telerik's RadCartesianChart, setting these properties draws nothing; the series are
    /// only stored here.
    /// </summary>
    public class RadCartesianChart : View
    {
        public CartesianAxis HorizontalAxis { get; set; }
        public CartesianAxis VerticalAxis { get; set; }
        public IList<CartesianSeries> Series { get; } = new List<CartesianSeries>();
    }

    public abstract class CartesianAxis
    {
        public object LabelFormatter { get; set; }   // a LabelFormatterBase<T> (Telerik: ILabelFormatter)
        public AxisLabelFitMode LabelFitMode { get; set; }
        public AxisPlotMode PlotMode { get; set; }
        public AxisLocation Location { get; set; }
    }

    public class DateTimeContinuousAxis : CartesianAxis
    {
        public TimeInterval MajorStepUnit { get; set; }
        public double MajorStep { get; set; }
    }

    public class NumericalAxis : CartesianAxis
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public string LabelFormat { get; set; }
    }

    public class PropertyNameDataPointBinding
    {
        public PropertyNameDataPointBinding()
        {
        }

        public PropertyNameDataPointBinding(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        // Reads the named property of a data item (null when the name or the item is missing).
        public object GetValue(object item)
        {
            if (item == null || string.IsNullOrEmpty(PropertyName)) return null;
            PropertyInfo property = item.GetType().GetProperty(PropertyName);
            return property?.GetValue(item);
        }
    }

    public abstract class CartesianSeries
    {
        public IEnumerable ItemsSource { get; set; }
        public string DisplayName { get; set; }
        public PropertyNameDataPointBinding CategoryBinding { get; set; }
        public PropertyNameDataPointBinding ValueBinding { get; set; }

        // The data points: each item of ItemsSource read through CategoryBinding and ValueBinding.
        public IEnumerable<(object Category, object Value)> Points()
        {
            if (ItemsSource == null) return Enumerable.Empty<(object, object)>();
            return ItemsSource.Cast<object>()
                .Select(item => (CategoryBinding?.GetValue(item), ValueBinding?.GetValue(item)))
                .ToList();
        }
    }

    public class LineSeries : CartesianSeries
    {
    }

    public class BarSeries : CartesianSeries
    {
    }

    public class RadLegend : View
    {
        public RadCartesianChart LegendProvider { get; set; }
        public double LegendItemFontSize { get; set; }
        public Size LegendItemIconSize { get; set; }
        public LegendOrientation Orientation { get; set; }

        // The legend entries: the DisplayName of each series of the provider.
        public IEnumerable<string> ItemTitles()
        {
            if (LegendProvider == null) return Enumerable.Empty<string>();
            return LegendProvider.Series.Select(series => series.DisplayName).ToList();
        }
    }
}
