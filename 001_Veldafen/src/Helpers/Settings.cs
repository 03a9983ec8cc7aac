using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Veldafen.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// These keys name the stored entries on the device, so renaming one leaves earlier saved
        /// values unreadable and reads fall back to the defaults.
        /// </summary>
        private const string SETTINGS_KEY = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        private const string LAST_SEEN_WHATS_NEW_KEY = "last_seen_whats_new_key";
        /// <summary>
        /// This is returned until a version is saved, so a fresh install reads 0.
        /// </summary>
        private static readonly int LastSeenWhatsNewDefault = 0;

        /// <summary>
        /// This is resolved on every access rather than cached.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        #region Setting Properties
        public static string GeneralSettings
        {
            get => AppSettings.GetValueOrDefault(SETTINGS_KEY, SettingsDefault);
            set => AppSettings.AddOrUpdateValue(SETTINGS_KEY, value);
        }

        public static int LastSeenWhatsNewVersion
        {
            get => AppSettings.GetValueOrDefault(LAST_SEEN_WHATS_NEW_KEY, LastSeenWhatsNewDefault);
            set => AppSettings.AddOrUpdateValue(LAST_SEEN_WHATS_NEW_KEY, value);
        }
        #endregion

    }
}
