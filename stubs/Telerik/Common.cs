// Stand-in for Telerik UI for Xamarin: Common (RadGradientStop) and Common.Data (sort descriptors).
using Xamarin.Forms;

namespace Telerik.XamarinForms.Common
{
    public class RadGradientStop
    {
        public double Offset { get; set; }
        public Color Color { get; set; }
    }
}

namespace Telerik.XamarinForms.Common.Data
{
    public enum SortOrder { Descending }

    public class PropertySortDescriptor
    {
        public string PropertyName { get; set; }
        public SortOrder SortOrder { get; set; }
    }
}
