/*
 * Manages the current site's favorites: a plain theme list goes in and comes back out as
 * observable favorite tiles, and a check reports whether the feature is on. Favorites can be
 * synced with theme view models, saved from either view models or tiles, and view models can be
 * converted back into themes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Veldafen.Models;
using Veldafen.Site.Favorites.Tile;
using Veldafen.Site.Theme;

namespace Veldafen.Site.Favorites
{
    public interface IFavoritesRepo
    {
        void SetFavoritesListForCurrentSite(List<VeldafenTheme> favoritesList);

        ObservableCollection<IFavoriteTile> GetFavoritesListForCurrentSite();

        bool IsFavoritesFeatureEnabled();

        void SyncFavoritesThemesWith(ObservableCollection<ThemeViewModel> themeViewModels);

        /// <summary>
        /// The flag tells the save whether the page is still loading its themes.
        /// </summary>
        void SaveFavoritesIn(ObservableCollection<ThemeViewModel> themeViewModels, bool isThemesLoadInProgressOnPage);

        void SaveFavoritesIn(ObservableCollection<IFavoriteTile> favoriteTiles);

        ObservableCollection<VeldafenTheme> ConvertToThemeCollection(ObservableCollection<ThemeViewModel> themeVmCollection);
    }
}
