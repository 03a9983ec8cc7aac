/*
 * Declares a synchronous save of a site's favorite theme list, keyed by site GUID.
 */
using System.Collections.Generic;

using Veldafen.Models;

namespace Veldafen.Site.Favorites.FavoritesSettingsSaver
{
    public interface IFavoritesSettingsSaver
    {
        void Execute(string siteGuid, List<VeldafenTheme> favoriteThemesList);
    }
}
