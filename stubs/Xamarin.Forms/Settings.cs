// Stand-in for Plugin.Settings (Xam.Plugins.Settings): CrossSettings.Current keeps values in memory.
using System.Collections.Generic;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only string values here; the plugin's ISettings also has typed overloads and an optional
    /// fileName argument.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new InMemorySettings();

        sealed class InMemorySettings : ISettings
        {
            readonly object gate = new object();
            readonly Dictionary<string, string> values = new Dictionary<string, string>();

            public string GetValueOrDefault(string key, string defaultValue)
            {
                lock (gate) return values.TryGetValue(key, out var v) ? v : defaultValue;
            }

            public bool AddOrUpdateValue(string key, string value)
            {
                lock (gate) values[key] = value;
                return true;
            }
        }
    }
}
