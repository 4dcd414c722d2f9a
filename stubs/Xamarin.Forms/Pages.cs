// Stand-in for Xamarin.Forms: Page, ContentPage, TabbedPage, NavigationPage and INavigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Pages, tabs and navigation kept as plain lists with no rendering or animation: pushes and
    /// pops edit a NavigationPage stack or the application's modal list and then call
    /// Application.Current.UpdateShownPages, as does changing a tab's CurrentPage; navigation tasks
    /// come back already complete.
    /// </summary>
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);

        readonly ElementCollection<ToolbarItem> toolbarItems;
        readonly PageNavigation navigation;

        public Page()
        {
            navigation = new PageNavigation(this);
            toolbarItems = new ElementCollection<ToolbarItem>(this);
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }

        public IList<ToolbarItem> ToolbarItems => toolbarItems;
        public INavigation Navigation => navigation;

        // True while the page is part of what the screen shows.
        bool IsShown { get; set; }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        internal void SendAppearing()
        {
            if (IsShown) return;
            IsShown = true;
            OnAppearing();
        }

        internal void SendDisappearing()
        {
            if (!IsShown) return;
            IsShown = false;
            OnDisappearing();
        }

        public Task DisplayAlert(string title, string message, string cancel)
            => Alert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => Alert(title, message, accept, cancel);

        Task<bool> Alert(string title, string message, string accept, string cancel)
        {
            var hook = StandInPlatform.Alert;
            // With no hook set, every alert completes at once with false instead of waiting for a
            // choice.
            return hook == null ? Task.FromResult(false) : hook(this, title, message, accept, cancel);
        }

        protected override IEnumerable<BindableObject> ExtraBindingChildren()
        {
            foreach (var t in toolbarItems) yield return t;
            if (NavigationPage.GetTitleView(this) is View titleView) yield return titleView;
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ((Element)b).SwapChild((Element)o, (Element)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        public override IEnumerable<Element> LogicalChildren
        {
            get { var c = Content; return c == null ? new Element[0] : new Element[] { c }; }
        }
    }

    [ContentProperty(nameof(Children))]
    public class TabbedPage : Page
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarBackgroundProperty = BindableProperty.Create(nameof(BarBackground), typeof(Brush), typeof(TabbedPage), null);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);

        readonly ElementCollection<Page> children;
        Page currentPage;

        public TabbedPage()
        {
            children = new ElementCollection<Page>(this);
            children.CollectionChanged += (s, e) =>
            {
                if (currentPage == null || !children.Contains(currentPage))
                    CurrentPage = children.Count > 0 ? children[0] : null;
            };
        }

        public IList<Page> Children => children;

        public Page CurrentPage
        {
            get => currentPage;
            set
            {
                if (ReferenceEquals(currentPage, value)) return;
                currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));
                Application.Current?.UpdateShownPages();
            }
        }

        public override IEnumerable<Element> LogicalChildren => children;

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Brush BarBackground { get => (Brush)GetValue(BarBackgroundProperty); set => SetValue(BarBackgroundProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
            propertyChanged: (b, o, n) =>
            {
                if (b is Element owner) owner.SwapChild((Element)o, (Element)n);
            });
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);

        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root) { PushPage(root); }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }

        public Page CurrentPage => stack.Count > 0 ? stack[stack.Count - 1] : null;
        public Page RootPage => stack.Count > 0 ? stack[0] : null;
        public int StackDepth => stack.Count;

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);

        public override IEnumerable<Element> LogicalChildren => stack.ToArray();

        void PushPage(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            // Only a page already in this stack is refused; Xamarin.Forms refuses any page that
            // already has a parent.
            if (stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            stack.Add(page);
            page.Parent = this;
            OnPropertyChanged(nameof(CurrentPage));
        }

        public Task PushAsync(Page page)
        {
            PushPage(page);
            Application.Current?.UpdateShownPages();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            OnPropertyChanged(nameof(CurrentPage));
            Application.Current?.UpdateShownPages();
            page.SendDisappearing();
            return Task.FromResult(page);
        }
    }

    // Page.Navigation: the nearest NavigationPage for the push stack, the application's single modal stack.
    sealed class PageNavigation : INavigation
    {
        static readonly List<Page> orphanModalStack = new List<Page>();
        readonly Page owner;

        public PageNavigation(Page owner) { this.owner = owner; }

        static List<Page> Modals => Application.Current?.ModalPages ?? orphanModalStack;

        NavigationPage FindNavigationPage()
        {
            for (Element e = owner; e != null; e = e.Parent)
                if (e is NavigationPage np) return np;
            // A container page (tabs) pushes on the navigation page of its current child, as on Android.
            for (Page p = owner; p != null;)
            {
                if (p is NavigationPage np) return np;
                if (p is TabbedPage tp) p = tp.CurrentPage;
                else break;
            }
            return null;
        }

        public IReadOnlyList<Page> ModalStack => Modals.ToList().AsReadOnly();

        public Task PushAsync(Page page)
        {
            var np = FindNavigationPage();
            if (np == null) throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            return np.PushAsync(page);
        }

        public Task<Page> PopAsync()
        {
            var np = FindNavigationPage();
            if (np == null) throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
            return np.PopAsync();
        }

        public Task PushModalAsync(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            Modals.Add(page);
            if (Application.Current != null) page.Parent = Application.Current;
            Application.Current?.UpdateShownPages();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            var modals = Modals;
            if (modals.Count == 0) return Task.FromResult<Page>(null);
            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            Application.Current?.UpdateShownPages();
            return Task.FromResult(page);
        }
    }
}
