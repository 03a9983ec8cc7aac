/*
 * Reports cloud or Wi-Fi mode from a single app setting. Wi-Fi mode is the negation of cloud mode,
 * so exactly one of the two is true at any time.
 */
using Veldafen.Helpers;

namespace Veldafen.Services.Data.AuthenticationData
{
    public class AuthenticationData : IAuthenticationData
    {
        private readonly IAppSettings _appSettings;

        public AuthenticationData(IAppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public bool IsVeldafenAppInCloudMode()
        {
            return _appSettings.IsCloudAccessEnabled();
        }

        public bool IsVeldafenAppInWifiMode()
        {
            return !IsVeldafenAppInCloudMode();
        }
    }
}
