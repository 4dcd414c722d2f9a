using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickView : ContentPage
    {
        public QuickView()
        {
            InitializeComponent();
        }
    }
}
