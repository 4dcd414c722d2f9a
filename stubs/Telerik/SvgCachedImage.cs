// Stand-in for FFImageLoading.Svg.Forms: SvgCachedImage (keeps its Source text, draws nothing).
using Telerik.XamarinForms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : View
    {
        public static readonly BindableProperty SourceProperty = Prop.Of<SvgCachedImage, string>(nameof(Source));

        // e.g. "resource://SymeVex.Assets.selverenLogo_white.svg"
        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
