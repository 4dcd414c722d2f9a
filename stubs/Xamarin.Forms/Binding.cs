// Stand-in for Xamarin.Forms: Binding, MultiBinding, RelativeBindingSource, value converters and the binding engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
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

    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
        object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    [ContentProperty(nameof(Bindings))]
    public sealed class MultiBinding : BindingBase
    {
        public IList<BindingBase> Bindings { get; set; } = new List<BindingBase>();
        public IMultiValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    public enum RelativeBindingSourceMode { TemplatedParent, Self, FindAncestor, FindAncestorBindingContext }

    public sealed class RelativeBindingSource
    {
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null, int ancestorLevel = 1)
        {
            Mode = mode;
            AncestorType = ancestorType;
            AncestorLevel = ancestorLevel;
        }

        public RelativeBindingSourceMode Mode { get; }
        public Type AncestorType { get; }
        public int AncestorLevel { get; }

        public static RelativeBindingSource Self { get; } = new RelativeBindingSource(RelativeBindingSourceMode.Self);
        public static RelativeBindingSource TemplatedParent { get; } = new RelativeBindingSource(RelativeBindingSourceMode.TemplatedParent);
    }

    // One Binding or MultiBinding applied to one target property.
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly List<PathWatcher> watchers = new List<PathWatcher>();
        bool applying;

        public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
        {
            this.target = target;
            this.property = property;
            Binding = binding;
            if (binding is Binding b) watchers.Add(new PathWatcher(this, b));
            else if (binding is MultiBinding mb)
                foreach (var inner in mb.Bindings)
                    if (inner is Binding ib) watchers.Add(new PathWatcher(this, ib));
        }

        public BindingBase Binding { get; }
        public BindableObject Target => target;
        public BindableProperty Property => property;

        public BindingMode EffectiveMode
            => Binding.Mode == BindingMode.Default ? property.DefaultBindingMode : Binding.Mode;

        public bool UsesRelativeSource
        {
            get
            {
                foreach (var w in watchers) if (w.Binding.Source is RelativeBindingSource) return true;
                return false;
            }
        }

        public void Apply()
        {
            if (applying) return;
            applying = true;
            try
            {
                var mode = EffectiveMode;
                bool listen = mode != BindingMode.OneTime;
                foreach (var w in watchers) w.Evaluate(listen);
                if (mode == BindingMode.OneWayToSource)
                {
                    PushToSource(target.GetValue(property));
                    return;
                }
                object value;
                bool ok;
                if (Binding is MultiBinding mb) ok = ComputeMulti(mb, out value);
                else ok = ComputeSingle((Binding)Binding, watchers[0], out value);
                if (!ok) value = Binding.FallbackValue ?? property.DefaultValue;
                target.SetValueCore(property, value, false, false);
            }
            finally { applying = false; }
        }

        bool ComputeSingle(Binding b, PathWatcher w, out object value)
        {
            value = null;
            if (!w.Resolved) return false;
            value = w.Value;
            if (b.Converter != null)
            {
                try { value = b.Converter.Convert(value, property.ReturnType, b.ConverterParameter, CultureInfo.CurrentCulture); }
                catch (Exception ex) { System.Diagnostics.Debug.WriteLine("Binding converter failed: " + ex.Message); return false; }
            }
            if (value == null && b.TargetNullValue != null) value = b.TargetNullValue;
            if (b.StringFormat != null && value != null)
                value = string.Format(CultureInfo.CurrentCulture, b.StringFormat, value);
            return true;
        }

        bool ComputeMulti(MultiBinding mb, out object value)
        {
            var values = new object[watchers.Count];
            for (int i = 0; i < watchers.Count; i++)
            {
                if (!ComputeSingle(watchers[i].Binding, watchers[i], out values[i])) values[i] = null;
            }
            if (mb.Converter != null)
            {
                try { value = mb.Converter.Convert(values, property.ReturnType, mb.ConverterParameter, CultureInfo.CurrentCulture); }
                catch (Exception ex) { System.Diagnostics.Debug.WriteLine("MultiBinding converter failed: " + ex.Message); value = null; return false; }
                if (mb.StringFormat != null && value != null) value = string.Format(CultureInfo.CurrentCulture, mb.StringFormat, value);
                return true;
            }
            if (mb.StringFormat != null)
            {
                value = string.Format(CultureInfo.CurrentCulture, mb.StringFormat, values);
                return true;
            }
            value = values.Length > 0 ? values[0] : null;
            return true;
        }

        // Target changed (not by this binding): push the value to the source for TwoWay/OneWayToSource.
        public void WriteBack(object value)
        {
            if (applying) return;
            var mode = EffectiveMode;
            if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) return;
            applying = true;
            try { PushToSource(value); }
            finally { applying = false; }
        }

        void PushToSource(object value)
        {
            if (!(Binding is Binding b)) return;
            var w = watchers[0];
            if (b.Converter != null)
                value = b.Converter.ConvertBack(value, w.LeafType ?? typeof(object), b.ConverterParameter, CultureInfo.CurrentCulture);
            w.SetLeaf(value);
        }

        public void Detach()
        {
            foreach (var w in watchers) w.Unsubscribe();
        }

        internal object ResolveSource(Binding b)
        {
            var src = b.Source;
            if (src == null)
                return property == BindableObject.BindingContextProperty ? target.InheritedBindingContext : target.BindingContext;
            if (src is RelativeBindingSource rel)
            {
                switch (rel.Mode)
                {
                    case RelativeBindingSourceMode.Self:
                        return target;
                    case RelativeBindingSourceMode.FindAncestor:
                    {
                        int level = rel.AncestorLevel;
                        for (var e = (target as Element)?.Parent; e != null; e = e.Parent)
                            if (rel.AncestorType == null || rel.AncestorType.IsInstanceOfType(e))
                                if (--level <= 0) return e;
                        return null;
                    }
                    case RelativeBindingSourceMode.FindAncestorBindingContext:
                    {
                        int level = rel.AncestorLevel;
                        object last = null;
                        for (BindableObject e = target; e != null; e = (e as Element)?.Parent)
                        {
                            var ctx = e.BindingContext;
                            if (ctx != null && !ReferenceEquals(ctx, last) && (rel.AncestorType == null || rel.AncestorType.IsInstanceOfType(ctx)))
                            {
                                if (--level <= 0) return ctx;
                            }
                            last = ctx;
                        }
                        return null;
                    }
                    default:
                        return null;
                }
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

        public void Evaluate(bool listen)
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
                if (listen) Listen(current, parts[i]);
                if (i == parts.Count - 1) { leafOwner = current; leafPart = parts[i]; }
                if (!TryGet(current, parts[i], out var next, out var type)) return;
                if (i == parts.Count - 1) LeafType = type;
                current = next;
            }
            Resolved = true;
            Value = current;
        }

        void Listen(object obj, string part)
        {
            if (obj is INotifyPropertyChanged npc)
            {
                string name = part.StartsWith("[") ? "Item[]" : part;
                PropertyChangedEventHandler h = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || (part.StartsWith("[") && e.PropertyName.StartsWith("Item")))
                        owner.SourceChanged();
                };
                npc.PropertyChanged += h;
                unsubscribers.Add(() => npc.PropertyChanged -= h);
            }
            if (part.StartsWith("[") && obj is INotifyCollectionChanged ncc)
            {
                NotifyCollectionChangedEventHandler h = (s, e) => owner.SourceChanged();
                ncc.CollectionChanged += h;
                unsubscribers.Add(() => ncc.CollectionChanged -= h);
            }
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
                string index = part.Trim('[', ']').Trim();
                if (int.TryParse(index, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
                {
                    if (obj is IList list)
                    {
                        if (n < 0 || n >= list.Count) return false;
                        value = list[n];
                        type = value?.GetType() ?? typeof(object);
                        return true;
                    }
                    if (obj is string s)
                    {
                        if (n < 0 || n >= s.Length) return false;
                        value = s[n]; type = typeof(char); return true;
                    }
                }
                var indexer = FindIndexer(obj.GetType(), index, out var key);
                if (indexer == null) return false;
                try { value = indexer.GetValue(obj, new[] { key }); }
                catch { return false; }
                type = indexer.PropertyType;
                return true;
            }
            if (obj is BindableObject bo)
            {
                var bp = FindBindableProperty(obj.GetType(), part);
                if (bp != null && FindProperty(obj.GetType(), part) == null)
                {
                    value = bo.GetValue(bp); type = bp.ReturnType; return true;
                }
            }
            var prop = FindProperty(obj.GetType(), part);
            if (prop != null && prop.CanRead && prop.GetIndexParameters().Length == 0)
            {
                value = prop.GetValue(obj);
                type = prop.PropertyType;
                return true;
            }
            var field = obj.GetType().GetField(part, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                value = field.GetValue(obj);
                type = field.FieldType;
                return true;
            }
            return false;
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

        static PropertyInfo FindIndexer(Type t, string index, out object key)
        {
            key = null;
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var ps = p.GetIndexParameters();
                if (ps.Length != 1) continue;
                var pt = ps[0].ParameterType;
                if (pt == typeof(string)) { key = index; return p; }
                try { key = System.Convert.ChangeType(index, pt, CultureInfo.InvariantCulture); return p; }
                catch { }
            }
            return null;
        }

        static BindableProperty FindBindableProperty(Type t, string name)
        {
            var f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return f?.GetValue(null) as BindableProperty;
        }

        public void SetLeaf(object value)
        {
            if (parts.Count == 0 || leafOwner == null) return;
            var obj = leafOwner;
            var part = leafPart;
            if (part.StartsWith("["))
            {
                string index = part.Trim('[', ']').Trim();
                if (obj is IList list && int.TryParse(index, out int n) && n >= 0 && n < list.Count)
                {
                    list[n] = value;
                    return;
                }
                var indexer = FindIndexer(obj.GetType(), index, out var key);
                if (indexer != null && indexer.CanWrite)
                    indexer.SetValue(obj, TypeConversion.ConvertTo(value, indexer.PropertyType, null), new[] { key });
                return;
            }
            var prop = FindProperty(obj.GetType(), part);
            if (prop != null && prop.CanWrite && prop.GetSetMethod() != null)
            {
                prop.SetValue(obj, TypeConversion.ConvertTo(value, prop.PropertyType, null));
                return;
            }
            if (obj is BindableObject bo)
            {
                var bp = FindBindableProperty(obj.GetType(), part);
                if (bp != null) { bo.SetValue(bp, value); return; }
            }
            var field = obj.GetType().GetField(part, BindingFlags.Public | BindingFlags.Instance);
            if (field != null) field.SetValue(obj, TypeConversion.ConvertTo(value, field.FieldType, null));
        }
    }

    // Converts a value to a property's type the way the binding engine needs (numbers, strings, image sources, OnPlatform).
    static class TypeConversion
    {
        public static object ConvertTo(object value, Type type, object fallback)
        {
            if (type == null || type == typeof(object)) return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
                return type.IsValueType && underlying == null ? (fallback ?? Activator.CreateInstance(type)) : null;
            if (type.IsInstanceOfType(value)) return value;
            var target = underlying ?? type;
            if (target.IsInstanceOfType(value)) return value;
            var vt = value.GetType();
            var implicitOp = FindImplicit(vt, vt, target) ?? FindImplicit(target, vt, target);
            if (implicitOp != null) return ConvertTo(implicitOp.Invoke(null, new[] { value }), type, fallback);
            try
            {
                if (target == typeof(string))
                    return value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
                if (target == typeof(ImageSource) && value is string file)
                    return string.IsNullOrEmpty(file) ? null : ImageSource.FromFile(file);
                if (target == typeof(ImageSource) && value is Uri uri)
                    return ImageSource.FromUri(uri);
                if (target.IsEnum)
                {
                    if (value is string es) return Enum.Parse(target, es, true);
                    return Enum.ToObject(target, value);
                }
                if (target == typeof(Color) && value is string cs) return Color.Parse(cs);
                if (target == typeof(bool) && value is string bs) return bool.Parse(bs);
                if (value is string ns && target.IsPrimitive)
                    return System.Convert.ChangeType(ns, target, CultureInfo.InvariantCulture);
                if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal)))
                    return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
            return type.IsValueType && underlying == null ? (fallback ?? Activator.CreateInstance(type)) : (underlying != null ? null : fallback);
        }

        static MethodInfo FindImplicit(Type on, Type from, Type to)
        {
            foreach (var m in on.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name != "op_Implicit" || m.ReturnType != to) continue;
                var ps = m.GetParameters();
                if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(from)) return m;
            }
            return null;
        }
    }
}
