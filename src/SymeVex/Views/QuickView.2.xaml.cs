using SymeVex.Models;
using SymeVex.Models.Comparer;
using SymeVex.Services.Shared;
using SymeVex.Sqlite;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;

namespace SymeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickView : ContentPage
    {
    }
}
