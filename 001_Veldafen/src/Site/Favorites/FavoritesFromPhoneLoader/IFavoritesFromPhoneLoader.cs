/*
 * Loads the favorite themes stored on the phone for a site GUID, and reads the favorites toggle
 * setting.
 */
using System.Collections.Generic;

using Veldafen.Models;

namespace Veldafen.Site.Favorites.FavoritesFromPhoneLoader
{
    public interface IFavoritesFromPhoneLoader
    {
        List<VeldafenTheme> Execute(string currentSiteGuid);

        bool GetFavoritesToggleStatusValueFromSettings();
    }
}
