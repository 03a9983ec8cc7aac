/*
 * Contract for stored preferences: feature flags with getters and setters, a per-site power-button
 * option and favorites list keyed by site guid, image-key removal, and the setup-wizard flag that
 * SetupWizard reads and toggles.
 */
namespace Veldafen.Helpers
{
    public interface IAppSettings
    {
        bool IsCloudAccessEnabled();
        void SetCloudAccessIsEnabled(bool isEnabled);
        bool IsFavoritesEnabled();
        void SetFavoritesEnabled(bool isEnabled);
        bool IsNewDashboardEnabled();
        void SetNewDashboardEnabled(bool isEnabled);
        bool IsMvpReleased();
        string GetPowerButtonOption(string guid);
        void SetPowerButtonOption(string guid, string option);
        void RemovePowerButtonOption(string guid);
        void RemoveImage(string imageSettingsKey);
        string GetFavoritesList(string guid);
        void SetFavoritesList(string guid, string favoritesList); 
        void ActivateSetUpWizard();
        bool IsSetUpWizardActivated();
        void DeactivateSetUpWizard();
    }
}
