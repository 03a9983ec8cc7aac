/*
 * Writes a site's name and guid into the settings store under the same two keys that
 * CurrentSiteLoader reads and CurrentSiteDeleter removes. The name is written before the guid.
 */
using Veldafen.Site.CurrentSite.Interfaces;
using Plugin.Settings.Abstractions;

namespace Veldafen.Site.CurrentSite
{
    public class CurrentSiteSettingSaver : ICurrentSiteSettingSaver
    {
        private readonly ISettings _settingsService;

        public CurrentSiteSettingSaver(ISettings settingsService)
        {
            _settingsService = settingsService;
        }

        public void Execute(Models.Sites.Site site)
        {
            _settingsService.AddOrUpdateValue("AwsCurrentSiteName", site.Name);
            _settingsService.AddOrUpdateValue("AwsCurrentSiteGuid", site.Guid);
        }
    }
}
