using SymeVex.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SymeVex.Views
{
    public partial class QuickView : ContentPage
    {
        public QuickView()
        {
            InitializeComponent();
        }
    }
}
