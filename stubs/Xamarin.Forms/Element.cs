// Stand-in for Xamarin.Forms: Element, VisualElement, View, name scopes and child collections.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class Element : BindableObject
    {
        static readonly Element[] NoChildren = new Element[0];
        Element parent;

        public string StyleId { get; set; }

        public Element Parent
        {
            get => parent;
            set
            {
                if (ReferenceEquals(parent, value)) return;
                parent = value;
                SetInheritedBindingContext(this, value?.BindingContext);
                OnAttached();
                OnPropertyChanged(nameof(Parent));
            }
        }

        // Called on this element and its descendants when the ancestor chain changed.
        internal virtual void OnAttached()
        {
            ApplyOwnRelativeBindings();
            foreach (var extra in ExtraBindingChildren()) extra?.ApplyOwnRelativeBindings();
            foreach (var child in new List<Element>(LogicalChildren)) child?.OnAttached();
        }

        internal override void DetachBindings()
        {
            base.DetachBindings();
            foreach (var extra in ExtraBindingChildren()) extra?.DetachBindings();
            foreach (var child in new List<Element>(LogicalChildren)) child?.DetachBindings();
        }

        public virtual IEnumerable<Element> LogicalChildren => NoChildren;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var ctx = BindingContext;
            foreach (var child in new List<Element>(LogicalChildren))
                if (child != null) SetInheritedBindingContext(child, ctx);
            foreach (var extra in ExtraBindingChildren())
                if (extra != null) SetInheritedBindingContext(extra, ctx);
        }

        // Non-element bindables that share this element's BindingContext (gesture recognizers, gauge parts).
        protected virtual IEnumerable<BindableObject> ExtraBindingChildren() => new BindableObject[0];

        internal override void ApplyRelativeBindings()
        {
            base.ApplyRelativeBindings();
            foreach (var extra in ExtraBindingChildren()) extra?.ApplyRelativeBindings();
            foreach (var child in new List<Element>(LogicalChildren)) child?.ApplyRelativeBindings();
        }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.nameScope != null) return e.nameScope.FindByName(name);
            return null;
        }

        // Looks a key up in the Resources of this element and its ancestors, then the application's.
        internal bool TryFindResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                if (e is VisualElement ve && ve.HasResources && ve.Resources.TryGetValue(key, out value)) return true;
                if (e is Application app && app.Resources.TryGetValue(key, out value)) return true;
            }
            var current = Application.Current;
            if (current != null && current.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        // Replaces a single child (Content-style properties): releases the old one, adopts the new one.
        internal void SwapChild(Element oldChild, Element newChild)
        {
            if (oldChild != null && ReferenceEquals(oldChild.Parent, this)) oldChild.Parent = null;
            if (newChild != null) newChild.Parent = this;
        }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((VisualElement)b).UpdateStyle());
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);

        ResourceDictionary resources;
        Style appliedStyle;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }

        // No renderer measures anything: the size is the request, else a phone-sized screen.
        public double Width => WidthRequest >= 0 ? WidthRequest : 360;

        public ResourceDictionary Resources
        {
            get => resources ?? (resources = new ResourceDictionary());
            set
            {
                resources = value;
                OnPropertyChanged(nameof(Resources));
                ApplyImplicitStyles();
            }
        }

        internal bool HasResources => resources != null;

        public event EventHandler Unfocused;

        public bool Focus()
        {
            // In this stub, focusing always succeeds: IsFocused is set directly and true is
            // returned. Xamarin.Forms asks the platform, may return false, and raises a Focused
            // event that this stub does not have.
            SetValue(IsFocusedProperty, true);
            return true;
        }

        public void Unfocus()
        {
            SetValue(IsFocusedProperty, false);
            // In this stub, Unfocused is raised on every call, even when the element was not
            // focused. Xamarin.Forms raises it only when IsFocused actually changes from true to
            // false.
            Unfocused?.Invoke(this, EventArgs.Empty);
        }

        internal override void OnAttached()
        {
            UpdateStyle();
            base.OnAttached();
        }

        // Re-resolves the implicit styles of this element and its descendants.
        internal void ApplyImplicitStyles()
        {
            UpdateStyle();
            foreach (var child in new List<Element>(LogicalChildren))
                if (child is VisualElement ve) ve.ApplyImplicitStyles();
        }

        void UpdateStyle()
        {
            var style = Style ?? FindImplicitStyle();
            if (ReferenceEquals(style, appliedStyle)) return;
            var old = appliedStyle;
            appliedStyle = style;
            if (old != null)
                foreach (var s in old.Setters) ClearStyleValue(s.Property);
            if (style != null)
                foreach (var s in style.Setters) SetStyleValue(s.Property, s.Value);
        }

        Style FindImplicitStyle()
        {
            // In this stub, only a style keyed by the element's exact type name is found, so a
            // style for a base class such as View never applies to a Label. Xamarin.Forms also
            // checks base types, for styles that set ApplyToDerivedTypes.
            string key = GetType().FullName;
            return TryFindResource(key, out var v) ? v as Style : null;
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        readonly GestureCollection gestures;

        public View() { gestures = new GestureCollection(this); }

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }

        public IList<IGestureRecognizer> GestureRecognizers => gestures;

        protected override IEnumerable<BindableObject> ExtraBindingChildren()
        {
            foreach (var g in gestures) if (g is BindableObject b) yield return b;
        }

        sealed class GestureCollection : Collection<IGestureRecognizer>
        {
            readonly View owner;
            public GestureCollection(View owner) { this.owner = owner; }

            protected override void InsertItem(int index, IGestureRecognizer item)
            {
                base.InsertItem(index, item);
                if (item is Element e) e.Parent = owner;
            }

            protected override void RemoveItem(int index)
            {
                if (this[index] is Element e && ReferenceEquals(e.Parent, owner)) e.Parent = null;
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                foreach (var g in this) if (g is Element e && ReferenceEquals(e.Parent, owner)) e.Parent = null;
                base.ClearItems();
            }
        }
    }

    // A list of child elements that sets and clears their Parent.
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element owner;
        public ElementCollection(Element owner) { this.owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item != null) item.Parent = owner;
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            if (old != null && ReferenceEquals(old.Parent, owner)) old.Parent = null;
            if (item != null) item.Parent = owner;
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            if (old != null && ReferenceEquals(old.Parent, owner)) old.Parent = null;
        }

        protected override void ClearItems()
        {
            var old = new List<T>(this);
            base.ClearItems();
            foreach (var o in old) if (o != null && ReferenceEquals(o.Parent, owner)) o.Parent = null;
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object FindByName(string name) => name != null && names.TryGetValue(name, out var v) ? v : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name)) throw new ArgumentException("An element with the name \"" + name + "\" already exists in this NameScope");
            names[name] = scopedElement;
        }

        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.nameScope = value;
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (var item in enumeration) action(item);
        }
    }
}
