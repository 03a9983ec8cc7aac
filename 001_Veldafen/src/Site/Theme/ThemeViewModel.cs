/*
 * Exposes a VeldafenTheme to bindings: name, index, letter, a favorite flag, last-turned-on state
 * and an image looked up by the theme's index letter. Change notifications are raised explicitly
 * where the model is written through or the image cache is cleared.
 */
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services.Errors;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Site.Images;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Veldafen.Site.Theme
{
    using Veldafen.Models;
    using Services.Errors;
    using Newtonsoft.Json;
    using Plugin.Settings.Abstractions;
    using Prism.Mvvm;
    using Xamarin.Forms;

    /// <summary>
    /// Bindable wrapper around a VeldafenTheme; it owns its own ImageDataRepo, so each instance keeps
    /// a separate image cache.
    /// </summary>
    public class ThemeViewModel : BindableBase, IHaveAnImage
    {
        private readonly IImageDataRepo _imageDataRepo;
        private bool _isFavorite;

        public ThemeViewModel(
            VeldafenTheme veldafenTheme, 
            IErrorHandler errorHandler,
            ISettings settingsService,
            ICurrentSiteRepo currentSiteRepo,
            IAppSettings appSettings)
        {
            Theme = veldafenTheme;
            _imageDataRepo = new ImageDataRepo(errorHandler, settingsService, currentSiteRepo, appSettings);
        }

        public VeldafenTheme Theme { get; }

        /// <summary>
        /// View-only flag kept here, not on the model; SetProperty raises a change only when the
        /// value differs.
        /// </summary>
        public bool IsFavorite { get => _isFavorite; set => SetProperty(ref _isFavorite, value); }

        public string Name => Theme?.Name;

        public int? ThemeIndex => Theme?.ThemeIndex;

        public string ThemeIndexLetter => Theme?.ThemeIndexLetter;

        public bool LastThemeTurnedOn
        {
            get => Theme != null && Theme.LastThemeTurnedOn;
            // Writes through to the theme model and raises the change even when the value is the
            // same; with no theme, the write is dropped.
            set
            {
                if (Theme == null) return;

                Theme.LastThemeTurnedOn = value;
                RaisePropertyChanged(nameof(LastThemeTurnedOn));
            }
        }

        [JsonIgnore]
        public ImageSource Image => _imageDataRepo.GetImage(Theme.ThemeIndexLetter);

        public bool HasImage => Image != null;

        internal void RefreshImage()
        {
            // The cache is cleared before notifying, so bindings that re-read Image after these
            // events do so against the emptied cache.
            _imageDataRepo.ClearCache();
            RaisePropertyChanged(nameof(HasImage));
            RaisePropertyChanged(nameof(Image));
        }

        public void RefreshName()
        {
            RaisePropertyChanged(nameof(Name));
        }

        public void RemoveImage()
        {
            // Raises no change notification itself.
            _imageDataRepo.RemoveImage(Theme.ThemeIndexLetter);
        }
    }
}
