// Stand-in for Telerik UI for Xamarin: Chart (RadCartesianChart, axes, series, legend).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Chart
{
    public enum AxisLabelFitMode { None, MultiLine, Rotate }
    public enum AxisPlotMode { BetweenTicks, OnTicks }
    public enum AxisLocation { Near, Far }
    public enum TimeInterval { Millisecond, Second, Minute, Hour, Day, Week, Month, Quarter, Year }
    public enum LegendOrientation { Horizontal, Vertical }

    public interface ILabelFormatter
    {
        string FormatValue(object value);
    }

    public abstract class LabelFormatterBase<T> : ILabelFormatter
    {
        public abstract string FormatTypedValue(T value);

        public string FormatValue(object value)
        {
            return value is T typed ? FormatTypedValue(typed) : value?.ToString();
        }
    }

    public class RadCartesianChart : View
    {
        public static readonly BindableProperty HorizontalAxisProperty = Prop.Part<RadCartesianChart, CartesianAxis>(nameof(HorizontalAxis));
        public static readonly BindableProperty VerticalAxisProperty = Prop.Part<RadCartesianChart, CartesianAxis>(nameof(VerticalAxis));

        public RadCartesianChart()
        {
            Series = new ChildList<CartesianSeries>(this);
        }

        public CartesianAxis HorizontalAxis
        {
            get => (CartesianAxis)GetValue(HorizontalAxisProperty);
            set => SetValue(HorizontalAxisProperty, value);
        }

        public CartesianAxis VerticalAxis
        {
            get => (CartesianAxis)GetValue(VerticalAxisProperty);
            set => SetValue(VerticalAxisProperty, value);
        }

        public IList<CartesianSeries> Series { get; }

        public override IEnumerable<Element> LogicalChildren
        {
            get
            {
                var children = new List<Element>();
                if (HorizontalAxis != null) children.Add(HorizontalAxis);
                if (VerticalAxis != null) children.Add(VerticalAxis);
                children.AddRange(Series);
                return children;
            }
        }
    }

    public abstract class CartesianAxis : Element
    {
        public ILabelFormatter LabelFormatter { get; set; }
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
        public static readonly BindableProperty MinimumProperty = Prop.Of<NumericalAxis, double>(nameof(Minimum));
        public static readonly BindableProperty MaximumProperty = Prop.Of<NumericalAxis, double>(nameof(Maximum));

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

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

    public abstract class CartesianSeries : Element
    {
        public static readonly BindableProperty ItemsSourceProperty = Prop.Of<CartesianSeries, IEnumerable>(nameof(ItemsSource));
        public static readonly BindableProperty DisplayNameProperty = Prop.Of<CartesianSeries, string>(nameof(DisplayName));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string DisplayName
        {
            get => (string)GetValue(DisplayNameProperty);
            set => SetValue(DisplayNameProperty, value);
        }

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
