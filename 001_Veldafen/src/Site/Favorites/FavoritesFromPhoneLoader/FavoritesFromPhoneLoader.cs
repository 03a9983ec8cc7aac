/*
 * Reads a site's favorite themes back from app settings, where they are kept per site guid as a
 * JSON string, and turns that string into a list of VeldafenTheme. A sentinel string yields an
 * empty list, and any other text is handed to Json.NET. A parse failure is rethrown with the
 * offending JSON in the message. The favorites toggle flag is also exposed, read from the same app
 * settings.
 */
using System;
using System.Collections.Generic;
using Veldafen.Helpers;
using Veldafen.Models;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Veldafen.Site.Favorites.FavoritesFromPhoneLoader
{
    public class FavoritesFromPhoneLoader : IFavoritesFromPhoneLoader
    {
        private readonly ISettings _settingsService;
        private readonly IAppSettings _appSettings;

        public FavoritesFromPhoneLoader(ISettings settings, IAppSettings appSettings)
        {
            _settingsService = settings;
            _appSettings = appSettings;
        }

        /// <summary>
        /// The JSON is expected to come from FavoritesSettingsSaver, a serialized
        /// List&lt;VeldafenTheme&gt;.
        /// </summary>
        public List<VeldafenTheme> Execute(string currentSiteGuid)
        {
            var favoritesListAsJsonString = _appSettings.GetFavoritesList(currentSiteGuid);
            return ConvertFavoritesJsonStringToList(favoritesListAsJsonString);
        }

        public bool GetFavoritesToggleStatusValueFromSettings()
        {
            return _appSettings.IsFavoritesEnabled();
        }

        private static List<VeldafenTheme> ConvertFavoritesJsonStringToList(string favoritesListAsJsonString)
        {
            // This is the sentinel for "no stored list". A fresh empty list is returned rather
            // than null, so callers can iterate it directly.
            if (favoritesListAsJsonString == "NO_FAVORITES_LIST")
            {
                return new List<VeldafenTheme>();
            }

            return TryToDeserialize(favoritesListAsJsonString);
        }

        private static List<VeldafenTheme> TryToDeserialize(string favoritesListAsJsonString)
        {
            try
            {
                // Json.NET returns null for the literal JSON null, so this path can still produce
                // a null list.
                return JsonConvert.DeserializeObject<List<VeldafenTheme>>(favoritesListAsJsonString);
            }
            catch (Exception)
            {
                // The message carries the full JSON text, so the failing stored value is visible
                // in the error.
                throw new Exception("Unable to parse the following json while retrieving favorites list: " +
                                    favoritesListAsJsonString);
            }
        }
    }
}
