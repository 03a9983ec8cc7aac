/*
 * Stores theme images in the settings store as Json.NET-serialized byte arrays, under a key built
 * from the current site's guid and the theme letter, and returns them as stream-backed ImageSource
 * objects. The get and set paths share a one-entry byte cache and a flag. Once bytes are cached,
 * reads return them without touching settings until ClearCache, RemoveImage or RemoveSiteImage
 * resets them. SaveImage and LoadImage take a caller-supplied key and bypass the cache. Non-null
 * images are cast to StreamImageSource and their stream is read synchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Veldafen.Helpers;
using Veldafen.Services.Errors;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Views.Resources.Languages;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace Veldafen.Site.Images
{
    public class ImageDataRepo : IImageDataRepo
    {
        /// <summary>
        /// Example key: with site guid "abc" and letter "B", GetImageSettingsKey produces
        /// "SITE_abc_THEME_LETTER_B".
        /// </summary>
        private const string THEME_LETTER_KEY_PREFIX = "_THEME_LETTER_";
        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly IErrorHandler _errorHandler;
        private readonly ISettings _settingsService;
        private IAppSettings _appSettings;
        /// <summary>
        /// Starts empty. It may hold null after a settings read that found no key.
        /// </summary>
        private byte[] _imageBytes = Array.Empty<byte>();

        public ImageDataRepo(IErrorHandler errorHandler,
                             ISettings settingsService,
                             ICurrentSiteRepo currentSiteRepo,
                             IAppSettings appSettings)
        {
            _errorHandler = errorHandler;
            _settingsService = settingsService;
            _currentSiteRepo = currentSiteRepo;
            _appSettings = appSettings;
        }

        /// <summary>
        /// While true, GetImageBytes returns _imageBytes for any letter without reading settings.
        /// </summary>
        private bool HasCachedImage { get; set; } = false;

        public ImageSource GetImage(string themeLetter)
        {
            // Missing or empty bytes give null, so callers detect "no image" by testing for null.
            var imageBytes = GetImageBytes(themeLetter);
            if (!IsImageBytesPopulated(imageBytes))
            {
                return null;
            }

            // Each time the source opens its stream, a new MemoryStream is built over the same
            // array, so the image can be read more than once.
            return ImageSource.FromStream(() => new MemoryStream(imageBytes));
        }

        public void SetImage(ImageSource image, string themeLetter)
        {
            // A null image becomes an empty array, which is still cached and written to settings.
            // A later GetImage on that tile then returns null.
            var imageAsBytes = GetImageData(image);
            SetImageBytes(imageAsBytes, themeLetter);
        }

        /// <summary>
        /// Only the in-memory copy is dropped; stored settings are not touched.
        /// </summary>
        public void ClearCache()
        {
            _imageBytes = Array.Empty<byte>();
            HasCachedImage = false;
        }

        /// <summary>
        /// The key is built the same way the setters build it. The cache is dropped afterwards so
        /// the next read goes back to settings.
        /// </summary>
        public void RemoveImage(string themeLetter)
        {
            var imageSettingsKey = GetImageSettingsKey(themeLetter);
            _appSettings.RemoveImage(imageSettingsKey);
            ClearCache();
        }

        /// <summary>
        /// Unlike RemoveImage, this takes a ready-made key instead of building one from the current
        /// site and a letter.
        /// </summary>
        public void RemoveSiteImage(string imageSettingsKey)
        {
            _appSettings.RemoveImage(imageSettingsKey);
            ClearCache();
        }

        /// <summary>
        /// A null or empty key makes this a no-op. A null image is stored as an empty byte array.
        /// </summary>
        public void SaveImage(string settingsKey, ImageSource image)
        {
            if (string.IsNullOrEmpty(settingsKey))
            {
                return;
            }

            var imageDataAsJsonString = JsonConvert.SerializeObject(ReadImageBytes(image));
            _settingsService.AddOrUpdateValue(settingsKey, imageDataAsJsonString);
        }

        /// <summary>
        /// A missing key, a missing value or an empty value gives null. Any failure while reading
        /// or deserializing is tracked, shown as a popup, and also turned into null.
        /// </summary>
        public ImageSource LoadImage(string settingsKey)
        {
            if (string.IsNullOrEmpty(settingsKey))
            {
                return null;
            }

            try
            {
                var json = _settingsService.GetValueOrDefault(settingsKey, null);
                if (string.IsNullOrEmpty(json))
                {
                    return null;
                }

                var imageData = JsonConvert.DeserializeObject<byte[]>(json);
                return ImageSource.FromStream(() => new MemoryStream(imageData));
            }
            catch (Exception x)
            {
                _errorHandler.TrackAndPublishToAnalytics(x);
                _errorHandler.ShowAlertPopup(AppResources.Generic_DialogBox_FatalExceptionTitle,
                                             AppResources.LoadImageErrorPopUp_Text);
                return null;
            }
        }

        private static byte[] ReadImageBytes(ImageSource imageSource)
        {
            if (imageSource is null)
            {
                return Array.Empty<byte>();
            }

            // This blocks on the stream task. Any non-null source must be a StreamImageSource for
            // the cast to succeed.
            var stream = ((StreamImageSource)imageSource).Stream(CancellationToken.None).Result;

            // The buffer is sized from stream.Length, so the stream must report its length.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }

        private static bool IsImageBytesPopulated(IReadOnlyCollection<byte> imageBytes)
        {
            if (imageBytes is null)
            {
                return false;
            }

            return imageBytes.Count > 0;
        }

        private byte[] GetImageBytes(string themeLetter)
        {
            // Once cached, the themeLetter argument is not consulted.
            return HasCachedImage ? _imageBytes : TryToGetImageBytesFromSettings(themeLetter);
        }

        private void SetImageBytes(byte[] value, string themeLetter)
        {
            // A null, empty or whitespace-only letter leaves both the cache and settings
            // unchanged.
            if (string.IsNullOrEmpty(themeLetter?.Trim()))
            {
                return;
            }

            _imageBytes = value;
            HasCachedImage = true;
            SetImageForCurrentSite(themeLetter, value);
        }

        /// <summary>
        /// A missing key gives null bytes, which leave HasCachedImage false, so every later read
        /// retries settings until an image is found. A failure shows a popup and leaves an empty
        /// array cached as bytes, but without setting the flag.
        /// </summary>
        private byte[] TryToGetImageBytesFromSettings(string themeLetter)
        {
            try
            {
                _imageBytes = GetImageBytesFromSettingsWith(themeLetter);

                if (IsImageBytesPopulated(_imageBytes))
                {
                    HasCachedImage = true;
                }
            }
            catch (Exception x)
            {
                _errorHandler.TrackAndShowPopUpFor(x);
                _imageBytes = Array.Empty<byte>();
            }

            return _imageBytes;
        }

        private byte[] GetImageBytesFromSettingsWith(string themeLetter)
        {
            var settingsKey = GetImageSettingsKey(themeLetter);
            var imageAsJsonString = _settingsService.GetValueOrDefault(settingsKey, null);
            // Only an absent value (null) counts as no image. Json.NET reads a byte array back
            // from the base64 string it wrote.
            return NoImageFound(imageAsJsonString) ? null : JsonConvert.DeserializeObject<byte[]>(imageAsJsonString);
        }

        private static bool NoImageFound(string imageAsJsonString)
        {
            return imageAsJsonString == null;
        }

        private void SetImageForCurrentSite(string themeLetter, IEnumerable imageData)
        {
            // Json.NET writes a byte array as a base64 JSON string, and that string is what gets
            // stored.
            var imageDataAsJsonString = JsonConvert.SerializeObject(imageData);
            var settingsKey = GetImageSettingsKey(themeLetter);
            _settingsService.AddOrUpdateValue(settingsKey, imageDataAsJsonString);
        }

        private static byte[] GetImageData(ImageSource imageSource)
        {
            if (imageSource is null)
            {
                return Array.Empty<byte>();
            }

            var imageSourceAsStreamImageSource = (StreamImageSource)imageSource;
            var cancellationToken = CancellationToken.None;
            return ReadStream(imageSourceAsStreamImageSource.Stream(cancellationToken).Result);
        }

        /// <summary>
        /// Copies the stream in 16 KB chunks until Read returns 0, then rewinds the source to
        /// position 0 so it can be read again. The rewind needs a seekable stream.
        /// </summary>
        private static byte[] ReadStream(Stream input)
        {
            var buffer = new byte[16 * 1024];
            using (var memoryStream = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, read);
                }

                ResetImageStreamReadBufferToBeginning(input);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// The key depends on the site selected at call time, so switching sites changes which
        /// stored images are read and written. The one-entry cache does not track the site.
        /// </summary>
        private string GetImageSettingsKey(string themeLetter)
        {
            var siteGuid = _currentSiteRepo.GetCurrentSite().Guid;
            return "SITE_" + siteGuid + THEME_LETTER_KEY_PREFIX + themeLetter;
        }

        private static void ResetImageStreamReadBufferToBeginning(Stream input)
        {
            input.Position = 0;
        }
    }
}
