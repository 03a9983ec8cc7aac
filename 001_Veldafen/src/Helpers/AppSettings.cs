/*
 * Persists feature flags and per-site values through the Plugin.Settings ISettings store, reading
 * each value with a default for when its key is absent. The boolean flags default to false, so
 * cloud access, favorites and the new dashboard report off until a setter writes them. The
 * setup-wizard flag differs: it lives only in a field of this instance, is never written to the
 * store, and starts false for every new AppSettings. Per-site values are keyed by site guid,
 * either through the key helper in Services.Constants.Settings or through the local SITE_ prefix.
 */
using Veldafen.Services.Constants;
using Veldafen.Views.Resources.Languages;
using Plugin.Settings.Abstractions;

namespace Veldafen.Helpers
{
    public class AppSettings : IAppSettings
    {
        /// <summary>
        /// Prefix for favorites-list keys: a guid of "abc" gives the key "SITE_abc".
        /// </summary>
        const string SITE_KEY_PREFIX = "SITE_";
        const string AWS_IS_ENABLED_KEY = "AwsIsEnabled";
        const string IS_FAVORITES_ENABLED_KEY = "IsFavoritesEnabled";
        const string IS_NEW_DASHBOARD_ENABLED_KEY = "NewDashboard";

        readonly ISettings _settingsService;
        bool IsSetupWizardActivated;

        public AppSettings(ISettings settingsService)
        {
            _settingsService = settingsService;
        }

        public bool IsCloudAccessEnabled()
        {
            return _settingsService.GetValueOrDefault(AWS_IS_ENABLED_KEY, false);
        }

        public void SetCloudAccessIsEnabled(bool isEnabled)
        {
            _settingsService.AddOrUpdateValue(AWS_IS_ENABLED_KEY, isEnabled);
        }

        public bool IsFavoritesEnabled()
        {
            return _settingsService.GetValueOrDefault(IS_FAVORITES_ENABLED_KEY, false);
        }

        public bool IsNewDashboardEnabled()
        {
            return _settingsService.GetValueOrDefault(IS_NEW_DASHBOARD_ENABLED_KEY, false);
        }

        public void SetNewDashboardEnabled(bool isEnabled)
        {
            _settingsService.AddOrUpdateValue(IS_NEW_DASHBOARD_ENABLED_KEY, isEnabled);
        }

        public void SetFavoritesEnabled(bool isEnabled)
        {
            _settingsService.AddOrUpdateValue(IS_FAVORITES_ENABLED_KEY, isEnabled);
        }

        public bool IsMvpReleased()
        {
            return false;
        }

        public void ActivateSetUpWizard()
        {
            IsSetupWizardActivated = true;
        }

        public void DeactivateSetUpWizard()
        {
            IsSetupWizardActivated = false;
        }

        public bool IsSetUpWizardActivated()
        {
            return IsSetupWizardActivated;
        }

        public string GetPowerButtonOption(string guid)
        {
            // With no saved option for this guid, the localized no-option-selected resource text
            // is returned rather than null.
            return _settingsService.GetValueOrDefault(Services.Constants.Settings.GetPowerButtonOptionKeyWith(guid), AppResources.SettingsPage_NoPowerButtonOptionSelected_text);
        }

        public void SetPowerButtonOption(string guid, string option)
        {
            _settingsService.AddOrUpdateValue(Services.Constants.Settings.GetPowerButtonOptionKeyWith(guid), option);
        }

        public void RemovePowerButtonOption(string guid)
        {
            // After removal, the next GetPowerButtonOption call for this guid falls back to that
            // localized default text.
            _settingsService.Remove(Services.Constants.Settings.GetPowerButtonOptionKeyWith(guid));
        }

        public void RemoveImage(string imageSettingsKey)
        {
            // The key is used exactly as given; unlike the per-site methods, no prefix or helper
            // is applied.
            _settingsService.Remove(imageSettingsKey);
        }

        public string GetFavoritesList(string guid)
        {
            // A missing list comes back as the sentinel "NO_FAVORITES_LIST", not as null or an
            // empty string.
            return _settingsService.GetValueOrDefault(GetFavoritesListKeyWith(guid), "NO_FAVORITES_LIST");
        }

        public void SetFavoritesList(string guid, string favoritesList)
        {
            _settingsService.AddOrUpdateValue(GetFavoritesListKeyWith(guid), favoritesList);
        }

        string GetFavoritesListKeyWith(string siteGuid)
        {
            return SITE_KEY_PREFIX + siteGuid;
        }
    }
}
