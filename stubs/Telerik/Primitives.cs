// Stand-in for Telerik UI for Xamarin: Primitives (RadExpander, ExpanderHeader, RadBorder, RadCheckBox).
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum ExpanderHeaderLocation { Top }
    public enum ExpandCollapseIndicatorLocation { Start }

    /// <summary>
    /// Nothing here shows or hides Content when IsExpanded changes, and the header has no tap
    /// handling of its own; Telerik's RadExpander collapses its content and toggles on a header
    /// tap.
    /// </summary>
    public class RadExpander : View
    {
        public static readonly BindableProperty IsExpandedProperty = Prop.Of<RadExpander, bool>(nameof(IsExpanded));
        public static readonly BindableProperty HeaderProperty = Prop.Part<RadExpander, ExpanderHeader>(nameof(Header));
        public static readonly BindableProperty ContentProperty = Prop.Part<RadExpander, View>(nameof(Content));

        // Raises PropertyChanged("IsExpanded") when the value changes.
        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public string HeaderText { get; set; }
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

        public override IEnumerable<Element> LogicalChildren => Prop.Children(Header, Content);
    }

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

        public override IEnumerable<Element> LogicalChildren => Prop.Children(Content);
    }

    [ContentProperty(nameof(Content))]
    public class RadBorder : View
    {
        public static readonly BindableProperty ContentProperty = Prop.Part<RadBorder, View>(nameof(Content));

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public Thickness BorderThickness { get; set; }
        public Thickness CornerRadius { get; set; }
        public Color BorderColor { get; set; }

        public override IEnumerable<Element> LogicalChildren => Prop.Children(Content);
    }

    public class RadCheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = Prop.Of<RadCheckBox, bool?>(nameof(IsChecked), false, BindingMode.TwoWay);

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Color CheckedColor { get; set; }
        public Color IndeterminateColor { get; set; }
    }
}
