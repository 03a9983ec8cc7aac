/*
 * Keeps the selected site in memory in front of the settings store. The first GetCurrentSite reads
 * through the loader, and later calls reuse that object until ClearCurrentSite marks it stale.
 * SetCurrentSiteTo writes the site to settings, then awaits the cloud saver with the site's guid,
 * and only afterwards replaces the cached copy. Clearing deletes the stored entries and forces the
 * next read back through the loader, which then yields the placeholder site.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Models.Sites;
using Veldafen.Site.CurrentSite.Interfaces;

namespace Veldafen.Site.CurrentSite
{
    public class CurrentSiteRepo : ICurrentSiteRepo
    {
        private readonly ICurrentSiteSettingSaver _currentSiteSettingSaver;
        private readonly ICurrentSiteLoader _currentSiteLoader;
        private readonly ICurrentSiteDeleter _currentSiteDeleter;
        private readonly ICurrentSiteCloudSaver _currentSiteCloudSaver;
        private Models.Sites.Site _currentSite;
        /// <summary>
        /// True once _currentSite reflects storage. While false, _currentSite is an empty Site that
        /// GetCurrentSite replaces instead of returning.
        /// </summary>
        private bool _latestCurrentSiteIsInAppMemory;

        public CurrentSiteRepo(ICurrentSiteSettingSaver currentSiteSettingSaver,
                               ICurrentSiteLoader currentSiteLoader,
                               ICurrentSiteDeleter currentSiteDeleter, ICurrentSiteCloudSaver currentSiteCloudSaver)
        {
            _currentSite = new Models.Sites.Site();
            _currentSiteSettingSaver = currentSiteSettingSaver;
            _currentSiteCloudSaver = currentSiteCloudSaver;
            _currentSiteLoader = currentSiteLoader;
            _currentSiteDeleter = currentSiteDeleter;
            _latestCurrentSiteIsInAppMemory = false;
        }

        public Models.Sites.Site GetCurrentSite()
        {
            if (_latestCurrentSiteIsInAppMemory)
            {
                return _currentSite;
            }

            _currentSite = _currentSiteLoader.Execute();
            _latestCurrentSiteIsInAppMemory = true;
            return _currentSite;
        }

        /// <summary>
        /// GetCurrentSite is called only for its side effect of filling _currentSite before its
        /// Guid is read.
        /// </summary>
        public bool CurrentSiteIsSelected()
        {
            GetCurrentSite();
            return !_currentSiteLoader.MatchesPlaceholderGuid(_currentSite.Guid);
        }

        /// <summary>
        /// The settings write happens first. If the cloud call throws, the new site is already in
        /// settings while the in-memory copy and the flag are left as they were.
        /// </summary>
        public async Task SetCurrentSiteTo(Models.Sites.Site site)
        {
            _currentSiteSettingSaver.Execute(site);
            await _currentSiteCloudSaver.Execute(site.Guid);
            _currentSite = site;
            _latestCurrentSiteIsInAppMemory = true;
        }

        /// <summary>
        /// The flag is reset to false rather than left true. This makes the next GetCurrentSite
        /// reload from settings, where the entries are now gone, so it returns the placeholder
        /// values.
        /// </summary>
        public void ClearCurrentSite()
        {
            _currentSiteDeleter.Execute();
            _currentSite = new Models.Sites.Site();
            _latestCurrentSiteIsInAppMemory = false;
        }
    }
}
