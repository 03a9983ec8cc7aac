// Stand-in for Prism's navigation and dialog parameters: an ordered list of key/value pairs with
// typed reads, also filled from a URI segment's query string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Prism.Navigation
{
    /// <summary>
    /// Prism's INavigationParameters also declares Keys, GetValues&lt;T&gt; and
    /// TryGetValue&lt;T&gt;. Neither this interface nor ParametersBase provides them.
    /// </summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }

        object this[string key] { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        public NavigationParameters()
        {
        }

        /// <summary>Reads "a=1&amp;b=2" (a leading '?' is allowed).</summary>
        public NavigationParameters(string query) : base(query)
        {
        }
    }

    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        protected ParametersBase()
        {
        }

        protected ParametersBase(string query)
        {
            foreach (string pair in (query ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=', 2);
                Add(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : null);
            }
        }

        public int Count => _entries.Count;

        /// <summary>The first value under the key, or null.</summary>
        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            return _entries.Any(e => e.Key == key);
        }

        /// <summary>The first value under the key converted to T (strings from a query are parsed); default when absent.</summary>
        public T GetValue<T>(string key)
        {
            foreach (KeyValuePair<string, object> entry in _entries)
            {
                if (entry.Key == key)
                {
                    return Convert<T>(entry.Value);
                }
            }

            return default;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        static T Convert<T>(object value)
        {
            if (value is T typed)
            {
                return typed;
            }

            if (value == null)
            {
                return default;
            }

            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
            {
                return (T)Enum.Parse(target, value.ToString());
            }

            return (T)System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
