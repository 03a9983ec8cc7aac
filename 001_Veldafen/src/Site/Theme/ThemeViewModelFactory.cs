/*
 * Builds ThemeViewModels from themes, handing each one the same injected error handler, settings,
 * current-site repository and app settings. Because each view model creates its own ImageDataRepo,
 * every call yields a view model with a separate image cache.
 */
using System.Collections.ObjectModel;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services.Errors;
using Veldafen.Site.CurrentSite.Interfaces;
using Plugin.Settings.Abstractions;
using Xamarin.Forms.Internals;

namespace Veldafen.Site.Theme
{
    public class ThemeViewModelFactory : IThemeViewModelFactory
    {
        private readonly IErrorHandler _errorHandler;
        private readonly ISettings _settingsService;
        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly IAppSettings _appSettings;

        public ThemeViewModelFactory(
            IErrorHandler errorHandler,
            ISettings settingsService,
            ICurrentSiteRepo currentSiteRepo,
            IAppSettings appSettings)
        {
            _errorHandler = errorHandler;
            _settingsService = settingsService;
            _currentSiteRepo = currentSiteRepo;
            _appSettings = appSettings;
        }

        public ThemeViewModel GetThemeViewModel(VeldafenTheme theme) => new ThemeViewModel(theme, _errorHandler, _settingsService, _currentSiteRepo, _appSettings);

        /// <summary>
        /// Returns a new collection in the source's order, filled once, so later additions or
        /// removals in themeCollection do not appear in it. ForEach here is the
        /// Xamarin.Forms.Internals extension.
        /// </summary>
        public ObservableCollection<ThemeViewModel> GetThemeVmCollection(ObservableCollection<VeldafenTheme> themeCollection)
        {
            var themeViewModelCollection = new ObservableCollection<ThemeViewModel>();
            themeCollection.ForEach(theme =>
            {
                themeViewModelCollection.Add(GetThemeViewModel(theme));
            });
            return themeViewModelCollection;
        }
    }
}
