using SymeVex.Util;
using SymeVex.ViewModels;
using To = SymeVex.Models.API.Response.SelveRen.QuickView;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using SymeVex.Models.API.Response.SelveRen.QuickView;
using SymeVex.Converters.QuickView;
using SymeVex.Converters.Shared;

namespace SymeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickViewCardDetails : ContentPage
    {
        public QuickViewCardDetails()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "PercentToOffsetY", new PercentToOffsetY() },
                { "SetDisplayValue", new SetDisplayValue() },
                { "GetNodeTemperatures", new GetNodeTemperatures() },
                { "GetOffSetXForTempCable", new GetOffSetXForTempCable() },
                { "InvertBool", new InvertBool() },
                { "EllipsisName", new EllipsisName() }
            };

            NavigationPage.SetHasNavigationBar(this, true);
            BackgroundColor = (Color)Application.Current.Resources["AppBackGroundColor"];

            var closeBtn = new Button
            {
                Text = "Go Back",
                TextColor = Color.White,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent
            };
            closeBtn.Clicked += CloseBtn_Click;
            NavigationPage.SetTitleView(this, closeBtn);

            var rootLayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };

            myStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            AbsoluteLayout.SetLayoutBounds(myStackLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(myStackLayout, AbsoluteLayoutFlags.All);

            var scrollView = new ScrollView();

            var vesselsLayout = new StackLayout();
            vesselsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Vessels");
            vesselsLayout.Orientation = StackOrientation.Vertical;

            var templateLoader = new VesselTemplateLoader { root = this };
            var vesselTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[]
            {
                vesselTemplate,
                vesselsLayout,
                scrollView,
                myStackLayout,
                rootLayout,
                this
            };
            BindableLayout.SetItemTemplate(vesselsLayout, vesselTemplate);

            scrollView.Content = vesselsLayout;
            myStackLayout.Children.Add(scrollView);
            rootLayout.Children.Add(myStackLayout);
            Content = rootLayout;
        }

        private void CloseBtn_Click(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private sealed partial class VesselTemplateLoader
        {
            internal object[] parentValues;
            internal QuickViewCardDetails root;
        }
    }
}
