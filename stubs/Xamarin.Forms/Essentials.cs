// Stand-in for Xamarin.Essentials: MainThread, Connectivity, SecureStorage (in memory).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Keeps stored values in a locked in-memory dictionary, not the platform's secure store.
    /// </summary>
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => StandInPlatform.RunOnUiThread(action);
    }

    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => StandInPlatform.Online ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public static class SecureStorage
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            lock (gate) return Task.FromResult(values.TryGetValue(key, out var v) ? v : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (gate)
            {
                // Null removes the key; Essentials throws ArgumentNullException.
                if (value == null) values.Remove(key);
                else values[key] = value;
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (gate) return values.Remove(key);
        }
    }
}
