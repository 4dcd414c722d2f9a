// Stand-in for Xamarin.Forms: Page, ContentPage, MultiPage, TabbedPage, NavigationPage and INavigation.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        void InsertPageBefore(Page page, Page before);
        void RemovePage(Page page);
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);

        readonly ObservableCollection<ToolbarItem> toolbarItems = new ObservableCollection<ToolbarItem>();
        readonly PageNavigation navigation;

        public Page()
        {
            navigation = new PageNavigation(this);
            toolbarItems.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (ToolbarItem t in e.OldItems) Release(t);
                if (e.NewItems != null) foreach (ToolbarItem t in e.NewItems) Adopt(t);
            };
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }

        public IList<ToolbarItem> ToolbarItems => toolbarItems;
        public INavigation Navigation => navigation;

        // True while the page is part of what the screen shows.
        public bool IsShown { get; private set; }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        public void SendAppearing()
        {
            if (IsShown) return;
            IsShown = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisappearing()
        {
            if (!IsShown) return;
            IsShown = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public Task DisplayAlert(string title, string message, string cancel)
            => Alert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => Alert(title, message, accept, cancel);

        Task<bool> Alert(string title, string message, string accept, string cancel)
        {
            var hook = StandInPlatform.Alert;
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
    public abstract class MultiPage<T> : Page where T : Page
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(MultiPage<T>), null, BindingMode.TwoWay);

        readonly ElementCollection<T> children;
        T currentPage;

        protected MultiPage()
        {
            children = new ElementCollection<T>(this);
            children.CollectionChanged += (s, e) =>
            {
                if (currentPage == null || !children.Contains(currentPage))
                    CurrentPage = children.Count > 0 ? children[0] : null;
            };
        }

        public IList<T> Children => children;
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public T CurrentPage
        {
            get => currentPage;
            set
            {
                if (ReferenceEquals(currentPage, value)) return;
                OnPropertyChanging(nameof(CurrentPage));
                currentPage = value;
                SelectedItem = value;
                OnPropertyChanged(nameof(CurrentPage));
                OnCurrentPageChanged();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
                Application.Current?.UpdateShownPages();
            }
        }

        public event EventHandler CurrentPageChanged;
        protected virtual void OnCurrentPageChanged() { }

        public override IEnumerable<Element> LogicalChildren => children;
    }

    public class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarBackgroundProperty = BindableProperty.Create(nameof(BarBackground), typeof(Brush), typeof(TabbedPage), null);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Brush BarBackground { get => (Brush)GetValue(BarBackgroundProperty); set => SetValue(BarBackgroundProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage), null);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
            propertyChanged: (b, o, n) =>
            {
                if (b is Element owner) owner.SwapChild((Element)o, (Element)n);
            });
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarBackgroundProperty = BindableProperty.Create(nameof(BarBackground), typeof(Brush), typeof(NavigationPage), null);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);

        readonly List<Page> stack = new List<Page>();

        public NavigationPage() { }

        public NavigationPage(Page root) { PushPage(root); }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Brush BarBackground { get => (Brush)GetValue(BarBackgroundProperty); set => SetValue(BarBackgroundProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }

        public Page CurrentPage => stack.Count > 0 ? stack[stack.Count - 1] : null;
        public Page RootPage => stack.Count > 0 ? stack[0] : null;
        public int StackDepth => stack.Count;
        internal IReadOnlyList<Page> Stack => stack.AsReadOnly();

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(BindableObject page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(BindableObject page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);

        public override IEnumerable<Element> LogicalChildren => stack.ToArray();

        void PushPage(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            stack.Add(page);
            page.Parent = this;
            OnPropertyChanged(nameof(CurrentPage));
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            PushPage(page);
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            Application.Current?.UpdateShownPages();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            OnPropertyChanged(nameof(CurrentPage));
            Application.Current?.UpdateShownPages();
            page.SendDisappearing();
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            var removed = new List<Page>();
            while (stack.Count > 1)
            {
                removed.Add(stack[stack.Count - 1]);
                stack.RemoveAt(stack.Count - 1);
            }
            OnPropertyChanged(nameof(CurrentPage));
            Application.Current?.UpdateShownPages();
            foreach (var p in removed) p.SendDisappearing();
            return Task.CompletedTask;
        }

        internal void InsertBefore(Page page, Page before)
        {
            int i = stack.IndexOf(before);
            if (i < 0) throw new ArgumentException("before must be in the navigation stack");
            stack.Insert(i, page);
            page.Parent = this;
        }

        internal void Remove(Page page)
        {
            if (ReferenceEquals(page, CurrentPage)) { PopAsync(); return; }
            stack.Remove(page);
        }
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) { Page = page; }
        public Page Page { get; }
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

        public IReadOnlyList<Page> NavigationStack
        {
            get
            {
                var np = FindNavigationPage();
                return np != null ? np.Stack : new List<Page> { owner }.AsReadOnly();
            }
        }

        public IReadOnlyList<Page> ModalStack => Modals.ToList().AsReadOnly();

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            var np = FindNavigationPage();
            if (np == null) throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
            return np.PushAsync(page, animated);
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            var np = FindNavigationPage();
            if (np == null) throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
            return np.PopAsync(animated);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            var np = FindNavigationPage();
            if (np == null) throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");
            return np.PopToRootAsync(animated);
        }

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            Modals.Add(page);
            if (Application.Current != null) page.Parent = Application.Current;
            Application.Current?.UpdateShownPages();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var modals = Modals;
            if (modals.Count == 0) return Task.FromResult<Page>(null);
            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            Application.Current?.UpdateShownPages();
            return Task.FromResult(page);
        }

        public void InsertPageBefore(Page page, Page before) => FindNavigationPage()?.InsertBefore(page, before);
        public void RemovePage(Page page) => FindNavigationPage()?.Remove(page);
    }
}
