// Stand-in helper for the phone's key-value storage (shared by the Plugin.Settings and
// Xamarin.Essentials SecureStorage stand-ins): one JSON object in a file in the phone's data folder.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    /// <summary>
    /// A JSON object kept in PhoneHost.DataDirectory/fileName. It is read on first use (and again
    /// when the data folder changes) and written on each change.
    /// </summary>
    internal sealed class JsonStore
    {
        private readonly string _fileName;
        private readonly object _gate = new object();
        private string _loadedPath;
        private JObject _values;

        public JsonStore(string fileName)
        {
            _fileName = fileName;
        }

        public bool TryGet<T>(string key, out T value)
        {
            lock (_gate)
            {
                var token = Values()[key];
                if (token == null || token.Type == JTokenType.Null)
                {
                    value = default;
                    return false;
                }

                value = token.ToObject<T>();
                return true;
            }
        }

        public bool Contains(string key)
        {
            lock (_gate)
            {
                return Values().ContainsKey(key);
            }
        }

        public void Set(string key, object value)
        {
            lock (_gate)
            {
                Values()[key] = JToken.FromObject(value);
                Save();
            }
        }

        public bool Remove(string key)
        {
            lock (_gate)
            {
                var removed = Values().Remove(key);
                if (removed)
                {
                    Save();
                }

                return removed;
            }
        }

        public void Clear()
        {
            lock (_gate)
            {
                Values().RemoveAll();
                Save();
            }
        }

        private JObject Values()
        {
            var path = Path.Combine(PhoneHost.DataDirectory, _fileName);
            if (_values == null || path != _loadedPath)
            {
                _values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                _loadedPath = path;
            }

            return _values;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_loadedPath));
            var temporaryPath = _loadedPath + ".tmp";
            File.WriteAllText(temporaryPath, _values.ToString(Formatting.Indented));
            File.Move(temporaryPath, _loadedPath, true);
        }
    }
}
