// Stand-in for Telerik UI for Xamarin: Common (RadGradientStop) and Common.Data (sort descriptors).
using Xamarin.Forms;

namespace Telerik.XamarinForms.Common
{
    public class RadGradientStop : Element
    {
        public double Offset { get; set; }
        public Color Color { get; set; }
    }
}

namespace Telerik.XamarinForms.Common.Data
{
    public enum SortOrder { Ascending, Descending }

    public abstract class SortDescriptorBase : BindableObject
    {
        public SortOrder SortOrder { get; set; }
    }

    public class PropertySortDescriptor : SortDescriptorBase
    {
        public string PropertyName { get; set; }
    }
}
