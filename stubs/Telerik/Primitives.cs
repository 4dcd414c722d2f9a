// Stand-in for Telerik UI for Xamarin: Primitives (RadExpander, ExpanderHeader, RadBorder, RadCheckBox).
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum ExpanderHeaderLocation { Top, Bottom }
    public enum ExpandCollapseIndicatorLocation { Start, End }

    [ContentProperty(nameof(Content))]
    public class RadExpander : View
    {
        public static readonly BindableProperty IsExpandedProperty = Prop.Of<RadExpander, bool>(nameof(IsExpanded));
        public static readonly BindableProperty HeaderTextProperty = Prop.Of<RadExpander, string>(nameof(HeaderText));
        public static readonly BindableProperty HeaderProperty = Prop.Part<RadExpander, ExpanderHeader>(nameof(Header));
        public static readonly BindableProperty ContentProperty = Prop.Part<RadExpander, View>(nameof(Content));

        // Raises PropertyChanged("IsExpanded") when the value changes.
        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public ExpanderHeaderLocation HeaderLocation { get; set; }

        public ExpanderHeader Header
        {
            get => (ExpanderHeader)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        // What a tap on the header does.
        public void Toggle()
        {
            IsExpanded = !IsExpanded;
        }

        public override IEnumerable<Element> LogicalChildren
        {
            get
            {
                var children = new List<Element>();
                if (Header != null) children.Add(Header);
                if (Content != null) children.Add(Content);
                return children;
            }
        }
    }

    [ContentProperty(nameof(Content))]
    public class ExpanderHeader : View
    {
        public static readonly BindableProperty ContentProperty = Prop.Part<ExpanderHeader, View>(nameof(Content));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public string IndicatorFontFamily { get; set; }
        public string IndicatorText { get; set; }
        public double IndicatorFontSize { get; set; }
        public Color IndicatorColor { get; set; }
        public Color BorderColor { get; set; }
        public Thickness IndicatorMargin { get; set; }
        public bool IsInNativeLayout { get; set; }
        public ExpandCollapseIndicatorLocation IndicatorLocation { get; set; }

        public override IEnumerable<Element> LogicalChildren
        {
            get { return Content != null ? new Element[] { Content } : new Element[0]; }
        }
    }

    [ContentProperty(nameof(Content))]
    public class RadBorder : View
    {
        public static readonly BindableProperty ContentProperty = Prop.Part<RadBorder, View>(nameof(Content));
        public static readonly BindableProperty BorderThicknessProperty = Prop.Of<RadBorder, Thickness>(nameof(BorderThickness));
        public static readonly BindableProperty CornerRadiusProperty = Prop.Of<RadBorder, Thickness>(nameof(CornerRadius));
        public static readonly BindableProperty BorderColorProperty = Prop.Of<RadBorder, Color>(nameof(BorderColor));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public override IEnumerable<Element> LogicalChildren
        {
            get { return Content != null ? new Element[] { Content } : new Element[0]; }
        }
    }

    public class RadCheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = Prop.Of<RadCheckBox, bool?>(nameof(IsChecked), false, BindingMode.TwoWay);
        public static readonly BindableProperty CheckedColorProperty = Prop.Of<RadCheckBox, Color>(nameof(CheckedColor));
        public static readonly BindableProperty IndeterminateColorProperty = Prop.Of<RadCheckBox, Color>(nameof(IndeterminateColor));

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Color CheckedColor
        {
            get => (Color)GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }

        public Color IndeterminateColor
        {
            get => (Color)GetValue(IndeterminateColorProperty);
            set => SetValue(IndeterminateColorProperty, value);
        }
    }
}
