using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    [DesignTimeVisible(false)]
    public partial class QuickView : ContentPage
    {
    }
}
