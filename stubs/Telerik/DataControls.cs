// Stand-in for Telerik UI for Xamarin: DataControls (SpinnerItemView, only styled by the app).
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    public class SpinnerItemView : View
    {
        public static readonly BindableProperty TextColorProperty = Prop.Of<SpinnerItemView, Color>(nameof(TextColor));

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
    }
}
