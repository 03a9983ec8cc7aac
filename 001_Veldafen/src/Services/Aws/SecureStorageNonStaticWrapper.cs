/*
 * Exposes the static Xamarin.Essentials SecureStorage calls through the ISecureStorage instance
 * interface, forwarding each call unchanged so that storage can be injected as a dependency.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace Veldafen.Services.Aws
{
    public class SecureStorageNonStaticWrapper : ISecureStorage
    {
        public Task<string> GetAsync( string key ) => SecureStorage.GetAsync( key );

        public bool Remove( string key ) => SecureStorage.Remove( key );

        public void RemoveAll() => SecureStorage.RemoveAll();

        public Task SetAsync( string key, string value ) => SecureStorage.SetAsync( key, value );
    }
}
