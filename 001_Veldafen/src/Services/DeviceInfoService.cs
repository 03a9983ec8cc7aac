/*
 * Wraps Xamarin.Essentials DeviceInfo for the version string and an iOS check, and keeps one
 * in-memory flag that starts false.
 */
using Xamarin.Essentials;

namespace Veldafen.Services
{
    public class DeviceInfoService : IDeviceInfoService
    {
        public string GetVersionString()
        {
            return DeviceInfo.VersionString;
        }

        public bool IsIos()
        {
            return DeviceInfo.Platform == DevicePlatform.iOS;
        }

		public bool HasWorkaroundPageBeenShown { get; set; } = false;
    }
}
