/*
 * Bridges theme view models and the per-site favorites list kept in settings. Reads pass the
 * current site's guid to FavoritesFromPhoneLoader and wrap each stored theme in a
 * FavoriteThemeTileViewModel. Writes keep themes marked IsFavorite, unwrap them to VeldafenTheme
 * and pass them to FavoritesSettingsSaver under the same guid. Saving and syncing are skipped
 * unless the feature is enabled, which needs both cloud mode and the stored toggle. The tile-based
 * save copies the tiles, drops the add tile, rebuilds view models and reuses the view-model save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Veldafen.Helpers;
using Veldafen.Models.Sites;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Errors;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Site.Favorites.FavoritesFromPhoneLoader;
using Veldafen.Site.Favorites.FavoritesSettingsSaver;
using Veldafen.Site.Favorites.Tile;
using Veldafen.Site.Theme;
using Plugin.Settings.Abstractions;
using Xamarin.Forms.Internals;

namespace Veldafen.Site.Favorites
{
    public class FavoritesRepo : IFavoritesRepo
    {
        private readonly IAuthenticationData _authenticationData;
        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly IErrorHandler _errorHandler;
        private readonly IFavoritesFromPhoneLoader _favoritesFromPhoneLoader;
        private readonly IFavoritesSettingsSaver _favoritesSettingsSaver;
        private readonly ISettings _settingsService;
        private readonly IAppSettings _appSettings;

        public FavoritesRepo(ICurrentSiteRepo currentSiteRepo,
                             IFavoritesFromPhoneLoader favoritesFromPhoneLoader,
                             IFavoritesSettingsSaver favoritesSettingsSaver,
                             IAuthenticationData authenticationData,
                             IErrorHandler errorHandler,
                             ISettings settingsService,
                             IAppSettings appSettings)
        {
            _currentSiteRepo = currentSiteRepo;
            _favoritesFromPhoneLoader = favoritesFromPhoneLoader;
            _favoritesSettingsSaver = favoritesSettingsSaver;
            _authenticationData = authenticationData;
            _errorHandler = errorHandler;
            _settingsService = settingsService;
            _appSettings = appSettings;
        }

        /// <summary>
        /// Reads are not gated by IsFavoritesFeatureEnabled, so this returns whatever is stored for
        /// the current guid. With no site selected, that guid is the loader's placeholder.
        /// </summary>
        public ObservableCollection<IFavoriteTile> GetFavoritesListForCurrentSite()
        {
            var currentSiteGuid = _currentSiteRepo.GetCurrentSite().Guid;
            var favoriteThemes = _favoritesFromPhoneLoader.Execute(currentSiteGuid);
            return GetFavoriteTiles(favoriteThemes);
        }

        /// <summary>
        /// A null list reaches the saver, which ignores it and leaves the stored list untouched. An
        /// empty list replaces the stored one with an empty serialized list.
        /// </summary>
        public void SetFavoritesListForCurrentSite(List<Models.VeldafenTheme> favoritesList)
        {
            if (!IsFavoritesFeatureEnabled())
            {
                return;
            }

            var currentSiteGuid = _currentSiteRepo.GetCurrentSite().Guid;
            _favoritesSettingsSaver.Execute(currentSiteGuid, favoritesList);
        }

        /// <summary>
        /// An exception from either check is reported to analytics and treated as "disabled"
        /// instead of propagating to the caller.
        /// </summary>
        public bool IsFavoritesFeatureEnabled()
        {
            try
            {
                var cloudMode = _authenticationData.IsVeldafenAppInCloudMode();
                var toggleStatus = _favoritesFromPhoneLoader.GetFavoritesToggleStatusValueFromSettings();
                return cloudMode && toggleStatus;
            }
            catch (Exception x)
            {
                _errorHandler.TrackAndPublishToAnalytics(x);
                return false;
            }
        }

        public void SaveFavoritesIn(ObservableCollection<ThemeViewModel> themeViewModels,
                                    bool isThemesLoadInProgressOnPage)
        {
            // While a load is in progress this returns at once and the stored list stays as it
            // was.
            if (isThemesLoadInProgressOnPage)
            {
                return;
            }

            // Nulls are tolerated here. A null collection gives a null list, which the saver
            // ignores, and null entries fail the IsFavorite test. Input order is kept: for themes
            // A (favorite), B (not) and C (favorite), the saved list is [A, C].
            var favoriteThemeVMsEnumerable = themeViewModels?.Where(theme => theme?.IsFavorite ?? false).ToList();
            var favoriteThemes = favoriteThemeVMsEnumerable == null ? null : ConvertToThemeList(favoriteThemeVMsEnumerable);
            SetFavoritesListForCurrentSite(favoriteThemes);
        }

        public void SaveFavoritesIn(ObservableCollection<IFavoriteTile> favoriteTiles)
        {
            // Working on a copy leaves the caller's collection, including its add tile, unchanged.
            var favoriteTilesCopy = CreateDereferencedCopyOfFavoriteTiles(favoriteTiles);
            RemoveAddFavoriteTileFrom(favoriteTilesCopy);
            var themeVms = GetThemeVms(favoriteTilesCopy);
            // Passing false bypasses the load-in-progress guard, so this path always reaches the
            // feature check.
            SaveFavoritesIn(themeVms, false);
        }

        private static ObservableCollection<IFavoriteTile> CreateDereferencedCopyOfFavoriteTiles(
            ObservableCollection<IFavoriteTile> favoriteTiles)
        {
            return new ObservableCollection<IFavoriteTile>(favoriteTiles);
        }

        /// <summary>
        /// Only the first tile whose Letter equals the add-tile constant is removed. When there is
        /// none, Remove receives null and the collection is left as it is.
        /// </summary>
        private static void RemoveAddFavoriteTileFrom(ObservableCollection<IFavoriteTile> favoriteTilesCopy)
        {
            var addFavoriteTile =
                favoriteTilesCopy.FirstOrDefault(
                                                 tile => tile.Letter ==
                                                         AddFavoriteTileViewModel.ADD_FAVORITE_THEME_LETTER);
            favoriteTilesCopy.Remove(addFavoriteTile);
        }

        /// <summary>
        /// Keeps the view-model order. A null element would throw when its Theme is read, but
        /// SaveFavoritesIn filters nulls out before calling this.
        /// </summary>
        public ObservableCollection<Models.VeldafenTheme> ConvertToThemeCollection(
            ObservableCollection<ThemeViewModel> themeVmCollection)
        {
            var orderedThemeList = new ObservableCollection<Models.VeldafenTheme>();
            themeVmCollection.ForEach(themeVm => { orderedThemeList.Add(themeVm.Theme); });
            return orderedThemeList;
        }

        private List<Models.VeldafenTheme> ConvertToThemeList(List<ThemeViewModel> favoriteThemeVMsEnumerable)
        {
            // The list is wrapped only to reuse ConvertToThemeCollection, and the result is then
            // copied into a List.
            var favoriteThemeVms = new ObservableCollection<ThemeViewModel>(favoriteThemeVMsEnumerable);
            return new List<Models.VeldafenTheme>(ConvertToThemeCollection(favoriteThemeVms));
        }

        public void SyncFavoritesThemesWith(ObservableCollection<ThemeViewModel> themeViewModels)
        {
            if (!IsFavoritesFeatureEnabled())
            {
                return;
            }

            SyncFavorites(themeViewModels);
        }

        /// <summary>
        /// This only ever sets IsFavorite to true; themes absent from the stored list keep whatever
        /// flag they already had. Matching is by ThemeIndex, so stored indexes {2, 5} mark the view
        /// models with ThemeIndex 2 and 5. The cost grows as themes times favorites.
        /// </summary>
        private void SyncFavorites(ObservableCollection<ThemeViewModel> themeViewModels)
        {
            var favoriteThemeTiles = GetFavoritesListForCurrentSite();
            foreach (var themeVm in themeViewModels)
            {
                foreach (var favoriteVm in favoriteThemeTiles)
                {
                    if (AreThemesTheSame(themeVm, favoriteVm))
                    {
                        themeVm.IsFavorite = true;
                    }
                }
            }
        }

        private static bool AreThemesTheSame(ThemeViewModel themeVm, IFavoriteTile favoriteVm)
        {
            // A null tile yields a null int?, which never equals an int, so it matches nothing.
            return themeVm != null && themeVm.ThemeIndex == favoriteVm?.ThemeIndex;
        }

        /// <summary>
        /// A null list gives an empty collection. Each tile gets its own view model, and therefore
        /// its own image repository.
        /// </summary>
        private ObservableCollection<IFavoriteTile> GetFavoriteTiles(List<Models.VeldafenTheme> favoriteThemesList)
        {
            var favoriteViewModelList = new ObservableCollection<IFavoriteTile>();
            favoriteThemesList?.ForEach(theme => favoriteViewModelList.Add(new FavoriteThemeTileViewModel(theme,
                                                                               _errorHandler,
                                                                               _settingsService,
                                                                               _currentSiteRepo, _appSettings)));
            return favoriteViewModelList;
        }

        /// <summary>
        /// Every rebuilt view model is flagged as a favorite, so the IsFavorite filter in
        /// SaveFavoritesIn keeps all of them in tile order. A null input gives an empty collection.
        /// </summary>
        private ObservableCollection<ThemeViewModel> GetThemeVms(IEnumerable<IFavoriteTile> favoriteThemeTiles)
        {
            var themeVmList = new ObservableCollection<ThemeViewModel>();
            if (favoriteThemeTiles != null)
            {
                favoriteThemeTiles.ForEach(themeTile => themeVmList.Add(
                                               new ThemeViewModel(themeTile.Theme,
                                                                  _errorHandler,
                                                                  _settingsService,
                                                                  _currentSiteRepo, _appSettings)));
            }

            themeVmList.ForEach(themeVm => themeVm.IsFavorite = true);
            return themeVmList;
        }
    }
}
