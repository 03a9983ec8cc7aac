/*
 * Clears the saved current-site selection by removing both its name and guid entries from the
 * settings store. After this, CurrentSiteLoader falls back to its placeholder values.
 */
using Veldafen.Site.CurrentSite.Interfaces;
using Plugin.Settings.Abstractions;

namespace Veldafen.Site.CurrentSite
{
    public class CurrentSiteDeleter : ICurrentSiteDeleter
    {
        private readonly ISettings _settingsService;

        public CurrentSiteDeleter(ISettings settingsService)
        {
            _settingsService = settingsService;
        }

        public void Execute()
        {
            _settingsService.Remove("AwsCurrentSiteGuid");
            _settingsService.Remove("AwsCurrentSiteName");
        }
    }
}
