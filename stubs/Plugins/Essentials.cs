// Stand-in for Xamarin.Essentials.Interfaces (IBrowser, ISecureStorage) and their platform
// implementations: the browser hands the URL to the phone; secure storage is a JSON file in the
// phone's data folder (Xamarin.Essentials' own SecureStorage throws on net10.0).
using System;
using System.Threading.Tasks;
using Stubs;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Interfaces
{
    /// <summary>Opens web pages.</summary>
    public interface IBrowser
    {
        Task OpenAsync(Uri uri);

        Task OpenAsync(Uri uri, BrowserLaunchMode launchMode);
    }

    /// <summary>Key-value storage for secrets.</summary>
    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);

        Task SetAsync(string key, string value);

        bool Remove(string key);

        void RemoveAll();
    }
}

namespace Xamarin.Essentials.Implementation
{
    /// <summary>Hands each URL to the phone as "browser: &lt;url&gt;".</summary>
    public class BrowserImplementation : IBrowser
    {
        public Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        public Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            PhoneHost.Show("browser: " + uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }

    /// <summary>Secure storage in PhoneHost.DataDirectory/securestorage.json.</summary>
    public class SecureStorageImplementation : ISecureStorage
    {
        private readonly JsonStore _store = new JsonStore("securestorage.json");

        /// <summary>The stored value, or null when the key is not there.</summary>
        public Task<string> GetAsync(string key)
        {
            return Task.FromResult(_store.TryGet(key, out string value) ? value : null);
        }

        public Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            _store.Set(key, value);
            return Task.CompletedTask;
        }

        public bool Remove(string key)
        {
            return _store.Remove(key);
        }

        public void RemoveAll()
        {
            _store.Clear();
        }
    }
}
