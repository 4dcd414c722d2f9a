// Stand-in for Xamarin.Forms: Application (Current, MainPage, Resources, modal stack, lifecycle, shown pages).
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates the Xamarin.Forms application object for the test host; UpdateShownPages compares
    /// the ShownChain before and after a change and sends disappearing (innermost page first) and
    /// then appearing.
    /// </summary>
    public class Application : Element
    {
        static Application current;
        Page mainPage;
        ResourceDictionary resources;
        List<Page> shown = new List<Page>();

        public Application()
        {
            current = this;
        }

        public static Application Current
        {
            get => current;
            set => current = value;
        }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (ReferenceEquals(mainPage, value)) return;
                mainPage = value;
                // The previous MainPage keeps its Parent in this stub, whereas Xamarin.Forms sets
                // the old page's Parent to null when it is replaced.
                value.Parent = this;
                OnPropertyChanged(nameof(MainPage));
                UpdateShownPages();
            }
        }

        public ResourceDictionary Resources
        {
            get => resources ?? (resources = new ResourceDictionary());
            set
            {
                resources = value;
                OnPropertyChanged(nameof(Resources));
            }
        }

        internal List<Page> ModalPages { get; } = new List<Page>();

        public override IEnumerable<Element> LogicalChildren
            => mainPage == null ? new Element[0] : new Element[] { mainPage };

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        internal void SendStart() => OnStart();
        internal void SendSleep() => OnSleep();
        internal void SendResume() => OnResume();

        // The chain of pages the screen shows: top modal (else MainPage), then current tab / top of navigation stack.
        internal static List<Page> ShownChain(Application app)
        {
            var chain = new List<Page>();
            if (app == null) return chain;
            Page page = app.ModalPages.Count > 0 ? app.ModalPages[app.ModalPages.Count - 1] : app.mainPage;
            while (page != null && !chain.Contains(page))
            {
                chain.Add(page);
                if (page is NavigationPage np) page = np.CurrentPage;
                else if (page is TabbedPage tp) page = tp.CurrentPage;
                else page = null;
            }
            return chain;
        }

        // Sends OnDisappearing to pages no longer shown and OnAppearing to newly shown ones.
        internal void UpdateShownPages()
        {
            if (!ReferenceEquals(current, this)) return;
            var now = ShownChain(this);
            var before = shown;
            shown = now;
            for (int i = before.Count - 1; i >= 0; i--)
                if (!now.Contains(before[i])) before[i].SendDisappearing();
            foreach (var p in now)
                if (!before.Contains(p) && shown.Contains(p)) p.SendAppearing();
        }
    }
}
