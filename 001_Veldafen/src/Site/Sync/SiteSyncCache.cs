/*
 * Serializable record of a site's overall checksums, theme checksums, theme list and per-theme
 * responses.
 */
using System;
using Veldafen.Site.Sync.Checksums;
using Veldafen.Site.Sync.Theme;

namespace Veldafen.Site.Sync
{
    [Serializable]
    public class SiteSyncCache
    {
        public GetAllChecksums GetAllChecksums;

        public GetThemeChecksums GetThemeChecksums;

        public ThemeListGetResponse ThemeListGet;

        public ThemeGetResponse[] ThemeGetArray;
    }
}
