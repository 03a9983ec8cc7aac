/*
 * Rebuilds the current site from the settings store. A fixed placeholder is used for the name or
 * guid when its entry is absent, and callers can check a guid against that placeholder to tell
 * whether any site is chosen.
 */
using Veldafen.Models.Sites;
using Veldafen.Site.CurrentSite.Interfaces;
using Plugin.Settings.Abstractions;

namespace Veldafen.Site.CurrentSite
{
    public class CurrentSiteLoader : ICurrentSiteLoader
    {
        private const string PLACEHOLDER_SITE_NAME = "*****No Site Selected*****";
        private const string PLACEHOLDER_SITE_GUID = "*****No Site Selected*****";
        private readonly ISettings _settingsService;

        public CurrentSiteLoader(ISettings settingsService)
        {
            _settingsService = settingsService;
        }

        public Models.Sites.Site Execute()
        {
            return new Models.Sites.Site
            {
                Name = _settingsService.GetValueOrDefault("AwsCurrentSiteName",
                                                          PLACEHOLDER_SITE_NAME),
                Guid = _settingsService.GetValueOrDefault("AwsCurrentSiteGuid",
                                                          PLACEHOLDER_SITE_GUID)
            };
        }

        /// <summary>
        /// This is an exact, case-sensitive string comparison. A null guid returns false, so a site
        /// whose Guid is null counts as selected.
        /// </summary>
        public bool MatchesPlaceholderGuid(string siteGuid)
        {
            return siteGuid == PLACEHOLDER_SITE_GUID;
        }
    }
}
