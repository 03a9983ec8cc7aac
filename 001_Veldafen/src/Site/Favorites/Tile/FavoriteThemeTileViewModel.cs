/*
 * Presents one stored favorite theme as a tile, deriving its letter, name and labels from the
 * theme and its index. The tile's picture lives in a private ImageDataRepo keyed by that letter
 * under the current site. Setting Image stores the picture and raises a change notification so
 * bindings refresh.
 */
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Errors;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Site.Images;
using Veldafen.Views.Resources.Languages;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Veldafen.Site.Favorites.Tile
{
    public class FavoriteThemeTileViewModel : BindableBase, IFavoriteTile, IHaveAnImage
    {
        private readonly IImageDataRepo _imageDataRepo;

        public FavoriteThemeTileViewModel(VeldafenTheme veldafenTheme,
                                          IErrorHandler errorHandler,
                                          ISettings settingsService,
                                          ICurrentSiteRepo currentSiteRepo,
                                          IAppSettings appSettings)
        {
            Theme = veldafenTheme;
            // Each tile owns a separate repository, so each keeps its own one-entry image cache.
            _imageDataRepo = new ImageDataRepo(errorHandler, settingsService, currentSiteRepo, appSettings);
        }

        public string SpinnerText =>
           AppResources.Generic_TurningThemeOn_Text + Name;

        /// <summary>
        /// Only Letter guards against a null Theme. Name, ParentheticalLetter and ThemeIndex read
        /// Theme directly and throw if it is null.
        /// </summary>
        public string Letter =>
            Theme == null
                ? string.Empty
                : Utilities.ConvertIndexToLetter(Theme.ThemeIndex);

        public string Name => Theme.Name;

        public string ParentheticalLetter => "(" + AppResources.Generic_Theme_Text +
                                             " " + Utilities.ConvertIndexToLetter(Theme.ThemeIndex) + ")";

        /// <summary>
        /// Excluded from JSON so that serializing a tile does not read the image through the
        /// repository.
        /// </summary>
        [JsonIgnore]
        public ImageSource Image
        {
            get => _imageDataRepo.GetImage(Letter);
            set
            {
                _imageDataRepo.SetImage(value, Letter);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Reading Image may go to settings and deserialize stored bytes when nothing is cached
        /// yet.
        /// </summary>
        public bool HasImage => Image != null;

        public int ThemeIndex => Theme.ThemeIndex;

        public VeldafenTheme Theme { get; }

        public string IconName => "Veldafen.Views.Resources.svg_favorites_dashboard@1.5x.svg";
    }
}
