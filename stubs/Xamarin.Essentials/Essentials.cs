// Stand-in for the phone's platform build of Xamarin.Essentials (the served package holds only a
// reference assembly that throws on net10.0): the members the app and the plugin stand-ins reach.
// Secure storage is a file in the phone's data folder; the device is an Android phone.
using System.Threading.Tasks;
using Xamarin.Essentials.Implementation;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    public static class SecureStorage
    {
        private static readonly SecureStorageImplementation Store = new SecureStorageImplementation();

        public static Task<string> GetAsync(string key) => Store.GetAsync(key);

        public static Task SetAsync(string key, string value) => Store.SetAsync(key, value);

        public static bool Remove(string key) => Store.Remove(key);

        public static void RemoveAll() => Store.RemoveAll();
    }

    public readonly struct DevicePlatform
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left._name == right._name;

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => left._name != right._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && other == this;

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static string VersionString => "13";
    }
}
