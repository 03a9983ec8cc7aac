/*
 * Checks a runtime permission and requests it when needed, offering to open app settings whenever
 * the outcome is not Granted. On iOS a Denied status is never re-requested: the user only sees the
 * settings prompt, and Denied is returned. On other platforms, and for any non-Granted status, the
 * plugin's request result becomes the returned status. For example, on Android a Denied status
 * leads to a request; if the user refuses again, the settings dialog appears and the result is
 * returned.
 */
using System.Threading.Tasks;
using Veldafen.Services.Constants;
using Veldafen.Views.Resources.Languages;
using Plugin.Permissions.Abstractions;
using Prism.AppModel;
using Prism.Services;
using Xamarin.Forms;

namespace Veldafen.Services
{
    public class PermissionUtils : IPermissionUtils
    {
        private IPermissions _permisssionsPlugin;
        private IDeviceService _deviceService;
        private IPageDialogService _pageDialogService;

        public PermissionUtils(IPermissions permissionsPlugin, IDeviceService deviceService, IPageDialogService pageDialogService)
        {
            _permisssionsPlugin = permissionsPlugin;
            _deviceService = deviceService;
            _pageDialogService = pageDialogService;
        }

        public async Task<PermissionStatus> CheckAndRequestPermissions(Permission permission, string prompt)
        {
            var permissionStatus = await _permisssionsPlugin.CheckPermissionStatusAsync(permission);

            var shouldRequestPermission = false;
            var positive = AppStrings.OPEN_SETTINGS_BUTTON_TEXT;
            var negative = AppStrings.MAYBE_LATER_BUTTON_TEXT;

            // On iOS a Denied status skips the request entirely and only offers Settings, while on
            // other platforms Denied falls through to a fresh request.
            if (permissionStatus == PermissionStatus.Denied)
            {
                if (_deviceService.RuntimePlatform == RuntimePlatform.iOS)
                {
                    await OfferToOpenSettingsForUser(permission, prompt, positive, negative);
                    return permissionStatus;
                }
                else
                {
                    shouldRequestPermission = true;
                }
            }

            // Any status other than Granted reaches a request, for example Unknown on either
            // platform or Denied on Android.
            if (shouldRequestPermission || permissionStatus != PermissionStatus.Granted)
            {
                var results = await _permisssionsPlugin.RequestPermissionsAsync(permission);
                // If the plugin returns no entry for this permission, the status from the first
                // check is returned unchanged and no settings prompt appears.
                if (!results.ContainsKey(permission))
                {
                    return permissionStatus;
                }

                permissionStatus = results[permission];

                // A non-granted answer, such as the user tapping deny, leads to the settings
                // offer, and the returned status is still the request's result.
                if (results[permission] != PermissionStatus.Granted)
                {
                    permissionStatus = results[permission];
                    await OfferToOpenSettingsForUser(permission, prompt, positive, negative);
                }
            }

            return permissionStatus;
        }

        private async Task OfferToOpenSettingsForUser(Permission permission, string prompt, string positive, string negative)
        {
            // The permission enum value is formatted into the localized title template.
            var title = string.Format(AppResources.Permission_Title_Text, permission);

            // Settings open only if the user picks the positive button, and the choice is not
            // reported back to CheckAndRequestPermissions.
            if (await ShouldOpenSettings(prompt, positive, negative, title))
            {
                _permisssionsPlugin.OpenAppSettings();
            }
        }

        private async Task<bool> ShouldOpenSettings(string prompt, string positive, string negative, string title)
        {
         return await _pageDialogService.DisplayAlertAsync(title, prompt, positive, negative);
        }
    }
}
