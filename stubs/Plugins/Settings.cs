// Stand-in for Plugin.Settings: the app's key-value settings, kept as JSON files in the phone's
// data folder (one file per settings file name) so they survive a restart of the app.
using System;
using System.Collections.Concurrent;
using Plugin.Settings.Abstractions;
using Stubs;

namespace Plugin.Settings.Abstractions
{
    /// <summary>The settings store, as the app uses it.</summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);

        bool GetValueOrDefault(string key, bool defaultValue);

        int GetValueOrDefault(string key, int defaultValue);

        bool AddOrUpdateValue(string key, string value);

        bool AddOrUpdateValue(string key, bool value);

        bool AddOrUpdateValue(string key, int value);

        bool Contains(string key);

        void Remove(string key);
    }
}

namespace Plugin.Settings
{
    /// <summary>Gives the phone's settings store.</summary>
    public static class CrossSettings
    {
        private static readonly Lazy<ISettings> Implementation = new Lazy<ISettings>(() => new SettingsImplementation());

        public static ISettings Current => Implementation.Value;
    }

    /// <summary>
    /// Settings in PhoneHost.DataDirectory: the default file is settings.json, a named file is
    /// "&lt;fileName&gt;.json".
    /// </summary>
    public class SettingsImplementation : ISettings
    {
        private const string DefaultFileName = "settings.json";

        private readonly ConcurrentDictionary<string, JsonStore> _stores = new ConcurrentDictionary<string, JsonStore>();

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            return GetValue(key, defaultValue, fileName);
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            return GetValue(key, defaultValue, null);
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            return GetValue(key, defaultValue, null);
        }

        /// <summary>A null value removes the key, as the plugin does.</summary>
        public bool AddOrUpdateValue(string key, string value)
        {
            if (value == null)
            {
                Remove(key);
                return true;
            }

            Store(null).Set(key, value);
            return true;
        }

        public bool AddOrUpdateValue(string key, bool value)
        {
            Store(null).Set(key, value);
            return true;
        }

        public bool AddOrUpdateValue(string key, int value)
        {
            Store(null).Set(key, value);
            return true;
        }

        public bool Contains(string key)
        {
            return Store(null).Contains(key);
        }

        public void Remove(string key)
        {
            Store(null).Remove(key);
        }

        private T GetValue<T>(string key, T defaultValue, string fileName)
        {
            return Store(fileName).TryGet(key, out T value) ? value : defaultValue;
        }

        private JsonStore Store(string fileName)
        {
            var file = fileName == null ? DefaultFileName : fileName + ".json";
            return _stores.GetOrAdd(file, name => new JsonStore(name));
        }
    }
}
