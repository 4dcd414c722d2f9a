// Stand-in for Telerik UI for Xamarin: DataControls (SpinnerItemView, only styled by the app).
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    public class SpinnerItemView : View
    {
        // The app's style sets it through a Setter (which needs the BindableProperty); nothing reads it.
        public static readonly BindableProperty TextColorProperty = Prop.Of<SpinnerItemView, Color>("TextColor");
    }
}
