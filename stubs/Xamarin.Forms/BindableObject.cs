// Stand-in for Xamarin.Forms: BindableProperty, BindableObject (value store, bindings, BindingContext).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Has no OneWayToSource or OneTime members, which Xamarin.Forms' BindingMode has, so neither
    /// mode can be expressed here.
    /// </summary>
    public enum BindingMode { Default, TwoWay, OneWay }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public sealed class BindableProperty
    {
        BindableProperty(string propertyName, Type returnType, object defaultValue,
            BindingMode defaultBindingMode, BindingPropertyChangedDelegate propertyChanged)
        {
            PropertyName = propertyName;
            ReturnType = returnType;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            PropertyChanged = propertyChanged;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }

        /// <summary>
        /// declaringType is ignored, and there are no validateValue, propertyChanging, coerceValue
        /// or defaultValueCreator parameters, which Xamarin.Forms' Create accepts; a default value
        /// of the wrong type is not rejected here.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => new BindableProperty(propertyName, returnType, defaultValue, defaultBindingMode, propertyChanged);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => new BindableProperty(propertyName, returnType, defaultValue, defaultBindingMode, propertyChanged);
    }

    /// <summary>
    /// Lacks ClearValue, IsSet and the PropertyChanging and BindingContextChanged events that
    /// Xamarin.Forms' BindableObject offers; a property goes back to its default only through
    /// ClearStyleValue, and only for a value a style set.
    /// </summary>
    public class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null);

        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly HashSet<BindableProperty> styleValues = new HashSet<BindableProperty>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        internal INameScope nameScope;
        object inheritedContext;
        bool contextIsExplicit;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        internal object InheritedBindingContext => inheritedContext;

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            return values.TryGetValue(property, out var v) ? v : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (property == BindingContextProperty) contextIsExplicit = true;
            SetValueCore(property, value, false, true);
        }

        // Used by bindings (no write-back) and styles (fromStyle).
        internal void SetValueCore(BindableProperty property, object value, bool fromStyle, bool writeBack)
        {
            value = TypeConversion.ConvertTo(value, property.ReturnType, property.DefaultValue);
            if (fromStyle) styleValues.Add(property); else styleValues.Remove(property);
            var old = GetValue(property);
            bool had = values.ContainsKey(property);
            values[property] = value;
            if (had && Equals(old, value)) return;
            if (!had && Equals(old, value) && property != BindingContextProperty) return;
            Changed(property, old, value, writeBack);
        }

        internal bool IsLocallySet(BindableProperty property)
            => (values.ContainsKey(property) && !styleValues.Contains(property)) || bindings.ContainsKey(property);

        internal void SetStyleValue(BindableProperty property, object value)
        {
            if (IsLocallySet(property)) return;
            SetValueCore(property, value, true, false);
        }

        internal void ClearStyleValue(BindableProperty property)
        {
            if (!styleValues.Contains(property)) return;
            var old = GetValue(property);
            values.Remove(property);
            styleValues.Remove(property);
            Changed(property, old, property.DefaultValue, true);
        }

        void Changed(BindableProperty property, object old, object value, bool writeBack)
        {
            if (writeBack && bindings.TryGetValue(property, out var expr)) expr.WriteBack(value);
            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, old, value);
            if (property == BindingContextProperty) OnBindingContextChanged();
        }

        /// <summary>
        /// Takes only Binding, where Xamarin.Forms accepts any BindingBase.
        /// </summary>
        public void SetBinding(BindableProperty targetProperty, Binding binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var expr = new BindingExpression(this, targetProperty, binding);
            bindings[targetProperty] = expr;
            expr.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (bindings.TryGetValue(property, out var expr))
            {
                expr.Detach();
                bindings.Remove(property);
            }
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null) return;
            bindable.inheritedContext = value;
            if (bindable.bindings.TryGetValue(BindingContextProperty, out var ctxBinding))
            {
                ctxBinding.Apply();
                bindable.ApplyRelativeBindings();
                return;
            }
            if (bindable.contextIsExplicit)
            {
                bindable.ApplyRelativeBindings();
                return;
            }
            var old = bindable.GetValue(BindingContextProperty);
            if (ReferenceEquals(old, value) && bindable.values.ContainsKey(BindingContextProperty))
            {
                bindable.ApplyRelativeBindings();
                return;
            }
            bindable.SetValueCore(BindingContextProperty, value, false, false);
        }

        protected virtual void OnBindingContextChanged()
        {
            foreach (var kv in new List<KeyValuePair<BindableProperty, BindingExpression>>(bindings))
                if (kv.Key != BindingContextProperty) kv.Value.Apply();
        }

        // Re-applies bindings whose source depends on the ancestors (RelativeSource), here and below.
        internal virtual void ApplyRelativeBindings() => ApplyOwnRelativeBindings();

        internal void ApplyOwnRelativeBindings()
        {
            foreach (var e in new List<BindingExpression>(bindings.Values))
                if (e.UsesRelativeSource) e.Apply();
        }

        // Stops listening to sources (an element dropped by BindableLayout).
        internal virtual void DetachBindings()
        {
            foreach (var e in bindings.Values) e.Detach();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path)
            => self.SetBinding(targetProperty, new Binding(path));
    }
}
