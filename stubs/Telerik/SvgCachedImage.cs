// Stand-in for FFImageLoading.Svg.Forms: SvgCachedImage (keeps its Source text, draws nothing).
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : View
    {
        // e.g. "resource://SymeVex.Assets.selverenLogo_white.svg"
        public string Source { get; set; }
    }
}
