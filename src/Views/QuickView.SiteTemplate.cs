/*
 * Builds in code the item template for a list of sites, where each item shows an icon and the bold
 * site name above a vertical stack of cards generated from that item's Groups. The site template
 * nests the group template, so each site reaches its card content through CreateGroupTemplate and
 * LoadGroupCard. Colour lookups go through GetStaticResource.
 */
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SymeVex.Views
{
    public partial class QuickView : ContentPage
    {
        private DataTemplate CreateSiteTemplate()
        {
            // The factory runs once for each generated item, so every site gets its own controls
            // and bindings.
            return new DataTemplate(() =>
            {
                var siteIcon = new FontImageSource
                {
                    FontFamily = "FASolid",
                    Color = (Color)GetStaticResource("MainColor"),
                    Size = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    Glyph = "\uF3C5"
                };

                var siteLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                siteLabel.SetBinding(Label.TextProperty, "SiteName");

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 0, 10),
                    Children = { new Image { Source = siteIcon }, siteLabel }
                };

                var cardLayout = new StackLayout
                {
                    StyleId = "cardLayout",
                    Orientation = StackOrientation.Vertical
                };
                // The children are regenerated from the bound Groups using the item template set
                // next.
                cardLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Groups");
                BindableLayout.SetItemTemplate(cardLayout, CreateGroupTemplate());

                return new StackLayout
                {
                    Children = { header, cardLayout }
                };
            });
        }

        private DataTemplate CreateGroupTemplate()
        {
            // LoadGroupCard is invoked whenever a group needs a view.
            return new DataTemplate(LoadGroupCard);
        }

        private object GetStaticResource(string key)
        {
            // Page-level resources take precedence, and application resources are the fallback.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
