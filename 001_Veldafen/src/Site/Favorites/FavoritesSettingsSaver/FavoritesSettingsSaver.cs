/*
 * Serializes a site's favorite theme list to JSON and stores it in app settings keyed by site
 * guid, the reverse of FavoritesFromPhoneLoader. A null list is ignored, so existing favorites
 * survive it.
 */
using System.Collections.Generic;
using Veldafen.Helpers;
using Veldafen.Models;
using Newtonsoft.Json;

namespace Veldafen.Site.Favorites.FavoritesSettingsSaver
{
    public class FavoritesSettingsSaver : IFavoritesSettingsSaver
    {
        private readonly IAppSettings _appSettings;

        public FavoritesSettingsSaver(IAppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public void Execute(string siteGuid, List<VeldafenTheme> favoriteThemesList)
        {
            if (favoriteThemesList == null)
            {
                return;
            }

            _appSettings.SetFavoritesList(
                siteGuid, JsonConvert.SerializeObject(favoriteThemesList));
        }
    }
}
