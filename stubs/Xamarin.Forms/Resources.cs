// Stand-in for Xamarin.Forms: ResourceDictionary, Style, Setter, DataTemplate, OnPlatform and the XAML attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var v)) return v;
                throw new KeyNotFoundException("The resource '" + key + "' is not present in the dictionary.");
            }
            set => items[key] = value;
        }

        public ICollection<string> Keys => items.Keys;
        public ICollection<object> Values => items.Values;
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(string key, object value)
        {
            if (items.ContainsKey(key)) throw new ArgumentException("A resource with the key '" + key + "' is already present in the ResourceDictionary.");
            items.Add(key, value);
        }

        // Implicit style: stored under the full name of its target type.
        public void Add(Style style) => items[style.TargetType.FullName] = style;

        public bool ContainsKey(string key)
        {
            if (items.ContainsKey(key)) return true;
            foreach (var m in MergedDictionaries) if (m.ContainsKey(key)) return true;
            return false;
        }

        public bool TryGetValue(string key, out object value)
        {
            if (key != null && items.TryGetValue(key, out value)) return true;
            foreach (var m in MergedDictionaries) if (m.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public bool Remove(string key) => items.Remove(key);
        public void Clear() => items.Clear();
        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)items).Contains(item);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)items).CopyTo(array, arrayIndex);
        public bool Remove(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)items).Remove(item);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Style BasedOn { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public string Class { get; set; }

        internal IEnumerable<Setter> AllSetters()
        {
            if (BasedOn != null)
                foreach (var s in BasedOn.AllSetters()) yield return s;
            foreach (var s in Setters) yield return s;
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }
    }

    public class DataTemplate
    {
        readonly Func<object> loadTemplate;

        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate; }
        public DataTemplate(Type type) { this.loadTemplate = () => Activator.CreateInstance(type); }

        // Set by the XAML loader when the template body is built from markup.
        public Func<object> LoadTemplate { get; set; }

        public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();

        public void SetValue(BindableProperty property, object value) => Values[property] = value;

        public object CreateContent()
        {
            var f = LoadTemplate ?? loadTemplate;
            var content = f?.Invoke();
            if (content is BindableObject b)
                foreach (var kv in Values) b.SetValue(kv.Key, kv.Value);
            return content;
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T>
    {
        public IList<On> Platforms { get; } = new List<On>();
        public T Default { get; set; }

        // Attribute forms (<OnPlatform iOS="13" Android="13"/>).
        public T iOS { get => Get("iOS"); set => Set("iOS", value); }
        public T Android { get => Get("Android"); set => Set("Android", value); }
        public T UWP { get => Get("UWP"); set => Set("UWP", value); }

        T Get(string platform)
        {
            foreach (var on in Platforms)
                if (on.Platform != null && on.Platform.Contains(platform)) return (T)TypeConversion.ConvertTo(on.Value, typeof(T), null);
            return Default;
        }

        void Set(string platform, T value) => Platforms.Add(new On { Platform = new List<string> { platform }, Value = value });

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            if (onPlatform == null) return default(T);
            var platform = Device.RuntimePlatform;
            foreach (var on in onPlatform.Platforms)
                if (on.Platform != null && on.Platform.Contains(platform))
                    return (T)TypeConversion.ConvertTo(on.Value, typeof(T), null);
            return onPlatform.Default;
        }
    }

    [ContentProperty(nameof(Value))]
    public class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }
}

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    [Flags]
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }
}
