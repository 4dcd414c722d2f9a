// Stand-in for Xamarin.Forms: Binding, RelativeBindingSource, value converters and the binding engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// Has no Mode, FallbackValue, TargetNullValue or ElementName, unlike Xamarin.Forms' Binding;
    /// whether a value is written back depends only on the target property's DefaultBindingMode
    /// (see WriteBack).
    /// </summary>
    public sealed class Binding
    {
        public Binding() { }

        /// <summary>
        /// A null path is accepted and binds to the source itself, whereas Xamarin.Forms'
        /// constructor throws ArgumentNullException for it.
        /// </summary>
        public Binding(string path, IValueConverter converter = null, object converterParameter = null, string stringFormat = null,
            object source = null)
        {
            Path = path;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
        public object Source { get; set; }
    }

    /// <summary>
    /// Only FindAncestorBindingContext exists; Xamarin.Forms also has Self, FindAncestor and
    /// TemplatedParent.
    /// </summary>
    public enum RelativeBindingSourceMode { FindAncestorBindingContext }

    public sealed class RelativeBindingSource
    {
        /// <summary>
        /// The mode argument is dropped and there is no AncestorLevel, so ResolveSource always
        /// takes the nearest match, as Xamarin.Forms does only with AncestorLevel 1.
        /// </summary>
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType) { AncestorType = ancestorType; }

        public Type AncestorType { get; }
    }

    // One Binding applied to one target property.
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly PathWatcher watcher;
        bool applying;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            Binding = binding;
            watcher = new PathWatcher(this, binding);
        }

        public Binding Binding { get; }

        public bool UsesRelativeSource => Binding.Source is RelativeBindingSource;

        public void Apply()
        {
            if (applying) return;
            applying = true;
            try
            {
                watcher.Evaluate();
                if (!Compute(out object value)) value = property.DefaultValue;
                target.SetValueCore(property, value, false, false);
            }
            finally { applying = false; }
        }

        bool Compute(out object value)
        {
            var b = Binding;
            value = null;
            if (!watcher.Resolved) return false;
            value = watcher.Value;
            if (b.Converter != null)
            {
                try { value = b.Converter.Convert(value, property.ReturnType, b.ConverterParameter, CultureInfo.CurrentCulture); }
                catch (Exception ex) { System.Diagnostics.Debug.WriteLine("Binding converter failed: " + ex.Message); return false; }
            }
            if (b.StringFormat != null && value != null)
                value = string.Format(CultureInfo.CurrentCulture, b.StringFormat, value);
            return true;
        }

        // Target changed (not by this binding): push the value to the source for TwoWay.
        public void WriteBack(object value)
        {
            if (applying || property.DefaultBindingMode != BindingMode.TwoWay) return;
            applying = true;
            try
            {
                var b = Binding;
                if (b.Converter != null)
                    value = b.Converter.ConvertBack(value, watcher.LeafType ?? typeof(object), b.ConverterParameter, CultureInfo.CurrentCulture);
                watcher.SetLeaf(value);
            }
            finally { applying = false; }
        }

        public void Detach() => watcher.Unsubscribe();

        internal object ResolveSource(Binding b)
        {
            var src = b.Source;
            if (src == null)
                return property == BindableObject.BindingContextProperty ? target.InheritedBindingContext : target.BindingContext;
            if (src is RelativeBindingSource rel)
            {
                // FindAncestorBindingContext: the nearest binding context (from here up) of the ancestor type.
                for (BindableObject e = target; e != null; e = (e as Element)?.Parent)
                {
                    var ctx = e.BindingContext;
                    if (ctx != null && rel.AncestorType.IsInstanceOfType(ctx)) return ctx;
                }
                return null;
            }
            return src;
        }

        internal void SourceChanged()
        {
            if (applying) return;
            Apply();
        }
    }

    // Walks a path such as "Vessels[0].Site.SiteName" and listens to every object along it.
    sealed class PathWatcher
    {
        readonly BindingExpression owner;
        readonly List<string> parts = new List<string>();
        readonly List<Action> unsubscribers = new List<Action>();
        object leafOwner;
        string leafPart;

        public PathWatcher(BindingExpression owner, Binding binding)
        {
            this.owner = owner;
            Binding = binding;
            var path = (binding.Path ?? "").Trim();
            foreach (var raw in path.Split('.'))
            {
                var p = raw.Trim();
                if (p.Length == 0) continue;
                while (p.Length > 0)
                {
                    int open = p.IndexOf('[');
                    if (open < 0) { parts.Add(p); break; }
                    if (open > 0) parts.Add(p.Substring(0, open));
                    int close = p.IndexOf(']', open);
                    if (close < 0) close = p.Length;
                    parts.Add(p.Substring(open, Math.Min(close + 1, p.Length) - open));
                    p = close + 1 < p.Length ? p.Substring(close + 1) : "";
                }
            }
        }

        public Binding Binding { get; }
        public bool Resolved { get; private set; }
        public object Value { get; private set; }
        public Type LeafType { get; private set; }

        public void Evaluate()
        {
            Unsubscribe();
            Resolved = false;
            Value = null;
            leafOwner = null;
            leafPart = null;
            object current = owner.ResolveSource(Binding);
            if (parts.Count == 0)
            {
                Resolved = true;
                Value = current;
                return;
            }
            for (int i = 0; i < parts.Count; i++)
            {
                if (current == null) return;
                Listen(current, parts[i]);
                if (i == parts.Count - 1) { leafOwner = current; leafPart = parts[i]; }
                if (!TryGet(current, parts[i], out var next, out var type)) return;
                if (i == parts.Count - 1) LeafType = type;
                current = next;
            }
            Resolved = true;
            Value = current;
        }

        // Re-evaluates when a property along the path changes ("" means all of them).
        void Listen(object obj, string part)
        {
            if (!(obj is INotifyPropertyChanged npc) || part.StartsWith("[")) return;
            PropertyChangedEventHandler h = (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part) owner.SourceChanged();
            };
            npc.PropertyChanged += h;
            unsubscribers.Add(() => npc.PropertyChanged -= h);
        }

        public void Unsubscribe()
        {
            foreach (var u in unsubscribers) u();
            unsubscribers.Clear();
        }

        static bool TryGet(object obj, string part, out object value, out Type type)
        {
            value = null;
            type = null;
            if (part.StartsWith("["))
            {
                // Only integer positions into an IList resolve; Xamarin.Forms also resolves keys
                // such as [name] through a type's indexer, which give no value here.
                if (!(obj is IList list) || !int.TryParse(part.Trim('[', ']').Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)
                    || n < 0 || n >= list.Count) return false;
                value = list[n];
                type = value?.GetType() ?? typeof(object);
                return true;
            }
            var prop = FindProperty(obj.GetType(), part);
            if (prop == null || !prop.CanRead || prop.GetIndexParameters().Length != 0) return false;
            value = prop.GetValue(obj);
            type = prop.PropertyType;
            return true;
        }

        static PropertyInfo FindProperty(Type t, string name)
        {
            for (var cur = t; cur != null; cur = cur.BaseType)
            {
                var p = cur.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        public void SetLeaf(object value)
        {
            if (leafOwner == null || leafPart.StartsWith("[")) return;
            var prop = FindProperty(leafOwner.GetType(), leafPart);
            if (prop != null && prop.CanWrite && prop.GetSetMethod() != null)
                prop.SetValue(leafOwner, TypeConversion.ConvertTo(value, prop.PropertyType, null));
        }
    }

    // Converts a value to a property's type the way the binding engine needs (numbers, strings, image sources).
    static class TypeConversion
    {
        public static object ConvertTo(object value, Type type, object fallback)
        {
            if (type == null || type == typeof(object)) return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
                return type.IsValueType && underlying == null ? (fallback ?? Activator.CreateInstance(type)) : null;
            var target = underlying ?? type;
            if (target.IsInstanceOfType(value)) return value;
            var implicitOp = FindImplicit(target, value.GetType());
            if (implicitOp != null) return implicitOp.Invoke(null, new[] { value });
            try
            {
                if (target == typeof(string))
                    return value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
                if (value is IConvertible && target.IsPrimitive)
                    return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
            return type.IsValueType && underlying == null ? (fallback ?? Activator.CreateInstance(type)) : (underlying != null ? null : fallback);
        }

        // op_Implicit declared on the target type (string → ImageSource).
        static MethodInfo FindImplicit(Type to, Type from)
        {
            foreach (var m in to.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name != "op_Implicit" || m.ReturnType != to) continue;
                var ps = m.GetParameters();
                if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(from)) return m;
            }
            return null;
        }
    }
}
