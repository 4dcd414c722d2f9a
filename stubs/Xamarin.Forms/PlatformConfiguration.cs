// Stand-in for Xamarin.Forms.PlatformConfiguration: AndroidSpecific.TabbedPage attached properties and an AppleSpecific placeholder.
using Xamarin.Forms;

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum ToolbarPlacement { Default, Top, Bottom }

    public static class TabbedPage
    {
        public static readonly BindableProperty IsSwipePagingEnabledProperty = BindableProperty.CreateAttached("IsSwipePagingEnabled", typeof(bool), typeof(TabbedPage), true);
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.CreateAttached("ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AppleSpecific
{
    // Placeholder: the app only imports this namespace.
    public static class AppleSpecificPlaceholder { }
}
