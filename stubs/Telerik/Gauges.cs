// Stand-in for Telerik UI for Xamarin: DataVisualization.Gauges (vertical and radial gauges, axis, indicators, ranges).
using System.Collections.Generic;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataVisualization.Gauges
{
    public enum GaugeElementPosition { Start, End }

    public abstract class RadGaugeBase : View
    {
        public static readonly BindableProperty AxisProperty = Prop.Part<RadGaugeBase, GaugeAxisBase>(nameof(Axis));
        public static readonly BindableProperty RangesProperty = Prop.Part<RadGaugeBase, GaugeRangesDefinition>(nameof(Ranges));

        protected RadGaugeBase()
        {
            Indicators = new ChildList<GaugeIndicatorBase>(this);
        }

        public GaugeAxisBase Axis
        {
            get => (GaugeAxisBase)GetValue(AxisProperty);
            set => SetValue(AxisProperty, value);
        }

        public GaugeRangesDefinition Ranges
        {
            get => (GaugeRangesDefinition)GetValue(RangesProperty);
            set => SetValue(RangesProperty, value);
        }

        public IList<GaugeIndicatorBase> Indicators { get; }

        public override IEnumerable<Element> LogicalChildren => Prop.Children(Axis, Indicators, Ranges);
    }

    /// <summary>
    /// Draws nothing in this stub: the gauge only holds its axis, indicators and ranges as logical
    /// children, unlike Telerik's RadVerticalGauge, which renders them.
    /// </summary>
    public class RadVerticalGauge : RadGaugeBase
    {
    }

    /// <summary>
    /// Also renders nothing here, unlike Telerik's RadRadialGauge, which draws the axis, ranges and
    /// indicators.
    /// </summary>
    public class RadRadialGauge : RadGaugeBase
    {
    }

    public abstract class GaugeAxisBase : Element
    {
        public static readonly BindableProperty MinimumProperty = Prop.Of<GaugeAxisBase, double>(nameof(Minimum));
        public static readonly BindableProperty MaximumProperty = Prop.Of<GaugeAxisBase, double>(nameof(Maximum), 100d);
        public static readonly BindableProperty StepProperty = Prop.Of<GaugeAxisBase, double>(nameof(Step));
        public static readonly BindableProperty TickOffsetProperty = Prop.Of<GaugeAxisBase, double>(nameof(TickOffset));
        public static readonly BindableProperty LabelOffsetProperty = Prop.Of<GaugeAxisBase, double>(nameof(LabelOffset));
        public static readonly BindableProperty FontSizeProperty = Prop.Of<GaugeAxisBase, double>(nameof(FontSize));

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

        public double Step
        {
            get => (double)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        public double TickOffset
        {
            get => (double)GetValue(TickOffsetProperty);
            set => SetValue(TickOffsetProperty, value);
        }

        public double LabelOffset
        {
            get => (double)GetValue(LabelOffsetProperty);
            set => SetValue(LabelOffsetProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
    }

    public class GaugeLinearAxis : GaugeAxisBase
    {
        public GaugeElementPosition LabelPosition { get; set; }
        public GaugeElementPosition TickPosition { get; set; }
    }

    public abstract class GaugeIndicatorBase : Element
    {
        public static readonly BindableProperty FillProperty = Prop.Of<GaugeIndicatorBase, Color>(nameof(Fill));
        public static readonly BindableProperty OffsetProperty = Prop.Of<GaugeIndicatorBase, double>(nameof(Offset));

        public Color Fill
        {
            get => (Color)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        public double Offset
        {
            get => (double)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }
    }

    public abstract class GaugeSingleValueIndicatorBase : GaugeIndicatorBase
    {
        public static readonly BindableProperty ValueProperty = Prop.Of<GaugeSingleValueIndicatorBase, double>(nameof(Value));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    public class GaugeShapeIndicator : GaugeSingleValueIndicatorBase
    {
        public static readonly BindableProperty SizeProperty = Prop.Of<GaugeShapeIndicator, double>(nameof(Size));

        public double Size
        {
            get => (double)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }
    }

    public class GaugeNeedleIndicator : GaugeSingleValueIndicatorBase
    {
    }

    public class GaugeTextIndicator : GaugeSingleValueIndicatorBase
    {
        public static readonly BindableProperty TextProperty = Prop.Of<GaugeTextIndicator, string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = Prop.Of<GaugeTextIndicator, Color>(nameof(TextColor));
        public static readonly BindableProperty FontAttributesProperty = Prop.Of<GaugeTextIndicator, FontAttributes>("FontAttributes");
        public static readonly BindableProperty FontSizeProperty = Prop.Of<GaugeTextIndicator, double>(nameof(FontSize));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double StrokeThickness { get; set; }
    }

    public class GaugeRangesDefinition : Element
    {
        public GaugeRangesDefinition()
        {
            Ranges = new ChildList<GaugeRangeBase>(this);
        }

        public GaugeElementPosition Position { get; set; }
        public double StartThickness { get; set; }
        public double EndThickness { get; set; }
        public double Offset { get; set; }
        public IList<GaugeRangeBase> Ranges { get; }

        public override IEnumerable<Element> LogicalChildren => Ranges;
    }

    public abstract class GaugeRangeBase : Element
    {
        public static readonly BindableProperty FromProperty = Prop.Of<GaugeRangeBase, double>(nameof(From));
        public static readonly BindableProperty ToProperty = Prop.Of<GaugeRangeBase, double>(nameof(To));

        public double From
        {
            get => (double)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        public double To
        {
            get => (double)GetValue(ToProperty);
            set => SetValue(ToProperty, value);
        }
    }

    public class GaugeRange : GaugeRangeBase
    {
        /// <summary>
        /// Only the bindable property is declared here, with no Color CLR property as Telerik's
        /// GaugeRange has, so code sets the colour with SetValue(ColorProperty, ...).
        /// </summary>
        public static readonly BindableProperty ColorProperty = Prop.Of<GaugeRange, Color>("Color");
    }

    public class GaugeGradientRange : GaugeRangeBase
    {
        public IList<RadGradientStop> GradientStops { get; } = new List<RadGradientStop>();
    }
}
