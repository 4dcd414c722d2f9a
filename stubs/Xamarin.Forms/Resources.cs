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

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public object this[string key]
        {
            get
            {
                // Only this dictionary's own entries are searched; Xamarin.Forms'
                // ResourceDictionary also looks through its MergedDictionaries, which this stub
                // does not have.
                if (TryGetValue(key, out var v)) return v;
                throw new KeyNotFoundException("The resource '" + key + "' is not present in the dictionary.");
            }
            set => items[key] = value;
        }

        public void Add(string key, object value)
        {
            if (items.ContainsKey(key)) throw new ArgumentException("A resource with the key '" + key + "' is already present in the ResourceDictionary.");
            items.Add(key, value);
        }

        public bool TryGetValue(string key, out object value)
        {
            if (key != null && items.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public class DataTemplate
    {
        readonly Func<object> loadTemplate;

        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate; }

        public object CreateContent() => loadTemplate();
    }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T>
    {
        public IList<On> Platforms { get; } = new List<On>();

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            var platform = Device.RuntimePlatform;
            foreach (var on in onPlatform.Platforms)
                if (on.Platform.Contains(platform))
                    return (T)TypeConversion.ConvertTo(on.Value, typeof(T), null);
            // When no platform matches, this stub gives default(T); Xamarin.Forms' OnPlatform<T>
            // has a Default property and returns that instead.
            return default(T);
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

    [Flags]
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }
}
