/*
 * Sends theme commands to a lighting controller, each as a named command with a hand-built JSON
 * body posted through the base class's PostCommandToControllerAsync. Write methods pass the result
 * to ThrowIfUnsuccessfulApiCall. The group and list reads deserialize JsonReturned only when
 * CallWasSuccessful is set, and they log exceptions before rethrowing them. Some methods begin
 * with ValidateController, while others return quietly when the controller is null or its IP
 * address or port is blank. Reading the theme list also records the controller's restriction flag
 * in a global dictionary keyed by IP address, and deleting a theme publishes its name through the
 * event aggregator.
 */
using Veldafen.Models;
using Veldafen.Models.Controller;
using Newtonsoft.Json;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;

namespace Veldafen.Services.ControllerCommunication.Service
{
    public class Themes : ControllerCommunicationBase, IThemes
    {
        public Themes(IVeldafenHttpUtilities veldafenHttpClient, IEventAggregator eventAggregator)
            : base(veldafenHttpClient, eventAggregator)
        {
        }

        public async Task SetThemeGroupsAsync(VeldafenController controller, VeldafenTheme theme)
        {
            ValidateController(controller);

            // Builds the Groups array by string concatenation; Color is added only for colour
            // controllers. For theme 3 with groups (1, 50, colour 2) and (4, 100, colour 7) on a
            // colour controller, the body becomes
            // {"ThemeIndex":3,"Groups":[{"GroupNumber":1,"Intensity":50,"Color":2},{"GroupNumber":4,"Intensity":100,"Color":7}]}.
            string jsonSettings = "[";
			foreach (var group in theme.GroupsInTheme)
			{
				jsonSettings = jsonSettings + "{\"GroupNumber\":" + group.GroupNumber + "," + $"\"Intensity\":{group.Intensity}";
				jsonSettings += controller.IsColorController ? ",\"Color\":" + group.ColorId + "}," : "},";
			}

			// With no groups the text is just "[" and nothing is trimmed, so an empty Groups array
			// is sent.
			if (jsonSettings.EndsWith(","))
				jsonSettings = jsonSettings.Remove(jsonSettings.Length - 1); // Remove last comma
			jsonSettings = "{\"ThemeIndex\":" + $"{theme.ThemeIndex}," + "\"Groups\":" + jsonSettings + "]}";

            var veldafenResults = await PostCommandToControllerAsync(controller, "ThemeSet", jsonSettings);
            ThrowIfUnsuccessfulApiCall("SetThemeGroupsAsync", veldafenResults);
        }
        
        public async Task<ObservableCollection<VeldafenGroup>> GetThemeGroupsAsync(VeldafenController controller, int themeIndex)
        {
            ValidateController(controller);

            VeldafenJsonResultBase veldafenResults;
            string jsonSettings = "{\"ThemeIndex\":" + $"{themeIndex}" + "}";
            // Exceptions are logged to analytics and then rethrown, so the caller still sees the
            // failure.
            try
            {
                veldafenResults = await PostCommandToControllerAsync(controller, "ThemeGet", jsonSettings);
                if (veldafenResults.CallWasSuccessful)
                {
                    var getGroupsResult = JsonConvert.DeserializeObject<GetGroupsResultBase>(veldafenResults.JsonReturned);
                    // A failed call leaves ReturnedVeldafenData unset, so an empty collection is
                    // returned instead of null.
                    veldafenResults.ReturnedVeldafenData = getGroupsResult.GroupList;
                }
            }
            catch (Exception e)
            {
                Utilities.PublishExceptionToAnalytics(e);
                throw;
            }

            return veldafenResults.ReturnedVeldafenData as ObservableCollection<VeldafenGroup> ?? new ObservableCollection<VeldafenGroup>();
        }

        public async Task TurnThemeOnOrOffAsync(VeldafenController controller, int themeIndex, bool turnThemeOn)
        {
            // Returns without sending anything, rather than throwing, when the controller or its
            // address or port is missing. Turning theme 2 on sends {"ThemeIndex":2,"OnOff":1}.
            if (controller == null || Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
                return;

            var onOff = turnThemeOn ? 1 : 0;
            string jsonSettings = "{\"ThemeIndex\":" + $"{themeIndex}," + "\"OnOff\":" + $"{onOff}" + "}";
            var veldafenResults = await PostCommandToControllerAsync(controller, "IlluminateTheme", jsonSettings);
            ThrowIfUnsuccessfulApiCall("TurnThemeOnOrOffAsync", veldafenResults);
        }

        public async Task RenameThemeAsync(VeldafenController controller, ThemeEditEventArgs themeEditEventArgs)
        {
            // The event args are null-checked first, so short-circuiting keeps EditedTheme and
            // OriginalThemeName from being read on null. Only the old name must be non-blank; a
            // null new name is sent as an empty string.
            if (Utilities.ContainsNullValues(themeEditEventArgs, controller) || Utilities.ContainsNullValues(themeEditEventArgs.EditedTheme) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port, themeEditEventArgs.OriginalThemeName))
                return;

            // JsonConvert.ToString quotes and escapes each name, so quotes or backslashes in a
            // theme name still yield valid JSON.
            string jsonSettings = "{\"OldName\":" + JsonConvert.ToString(themeEditEventArgs.OriginalThemeName ?? string.Empty) + ",\"NewName\":" + JsonConvert.ToString(themeEditEventArgs.EditedTheme.Name ?? string.Empty) + "}";
            var veldafenResults = await PostCommandToControllerAsync(controller, "ThemeListRename", jsonSettings);
            ThrowIfUnsuccessfulApiCall("RenameThemeAsync", veldafenResults);
        }

        public async Task EditThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme)
        {
            if (Utilities.ContainsNullValues(veldafenTheme, controller) || Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
                return;

            string jsonSettings = "{\"Name\":" + JsonConvert.ToString(veldafenTheme.Name ?? string.Empty) + ",\"ThemeIndex\":" + veldafenTheme.ThemeIndex.ToString() + "}";
            var veldafenResults = await PostCommandToControllerAsync(controller, "ThemeListEdit", jsonSettings);
            ThrowIfUnsuccessfulApiCall("EditThemeAsync", veldafenResults);
        }

        public async Task ClearThemesAsync(VeldafenController controller)
        {
            if (Utilities.ContainsNullValues(controller) || Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
                return;

            // ThemeListClear takes no arguments, so an empty body is posted.
            string jsonSettings = string.Empty;
            var veldafenResults = await PostCommandToControllerAsync(controller, "ThemeListClear", jsonSettings);
            ThrowIfUnsuccessfulApiCall("ClearThemesAsync", veldafenResults);
        }

        public async Task ClearAThemeAsync(VeldafenController controller, int themeIndex)
        {
            if (Utilities.ContainsNullValues(controller) || Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
                return;

            // The doubled braces are literal braces in the interpolated string, so theme 5 gives
            // {"ThemeIndex":5}.
            string jsonSettings = $"{{\"ThemeIndex\":{themeIndex}}}";
            var veldafenResults = await PostCommandToControllerAsync(controller, "ThemeClear", jsonSettings);
            ThrowIfUnsuccessfulApiCall("ClearAThemeAsync", veldafenResults);
        }

        public async Task DeleteThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme)
        {
            if (Utilities.ContainsNullValues(veldafenTheme, controller) || Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
                return;

            string jsonSettings = "{\"Name\":" + JsonConvert.ToString(veldafenTheme.Name ?? string.Empty) + "}";
            var veldafenResults = await PostCommandToControllerAsync(controller, "ThemeListDelete", jsonSettings);
            ThrowIfUnsuccessfulApiCall("DeleteThemeAsync", veldafenResults);

            // Reached only after the success check, so subscribers hear of the deletion by theme
            // name.
            EventAggregator.GetEvent<ThemeDeletedEvent>().Publish(veldafenTheme.Name);
        }
        
        public async Task<ObservableCollection<VeldafenTheme>> GetThemesListAsync(VeldafenController controller)
        {
            ValidateController(controller);

            VeldafenJsonResultBase veldafenResults;
            try
            {
                veldafenResults = await PostCommandToControllerAsync(controller, "ThemeListGet", "");
                if (veldafenResults.CallWasSuccessful)
                {
                    var resultBase = JsonConvert.DeserializeObject<GetThemeListResultBase>(veldafenResults.JsonReturned);
                    // The restriction flag is stored on every successful read, before the list is
                    // handed back.
                    UpdateThemeRestrictionDictionary(controller, resultBase);
                    veldafenResults.ReturnedVeldafenData = resultBase.ThemeList;
                }
            }
            catch (Exception e)
            {
                Utilities.PublishExceptionToAnalytics(e);
                throw;
            }
            // Unlike GetThemeGroupsAsync there is no empty fallback: an unsuccessful call leaves
            // ReturnedVeldafenData unset, so the as cast returns null.
            return veldafenResults.ReturnedVeldafenData as ObservableCollection<VeldafenTheme>;
        }

        public async Task<string> AddThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme)
        {
            if (Utilities.ContainsNullValues(veldafenTheme, controller) || Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
                return string.Empty;

            string jsonSettings = "{\"Name\":" + JsonConvert.ToString(veldafenTheme.Name ?? string.Empty) + ",\"ThemeIndex\":" + veldafenTheme.ThemeIndex.ToString() + "}";
            var veldafenResults = await PostCommandToControllerAsync(controller, "ThemeListAdd", jsonSettings);
            ThrowIfUnsuccessfulApiCall("AddThemeAsync", veldafenResults);

            // Both the guard path and the success path return an empty string, so a failure shows
            // only as an exception from the check.
            return string.Empty;
        }

        public async Task ReorderThemesListAsync(VeldafenController controller, ObservableCollection<VeldafenTheme> veldafenThemeList)
        {
            if (Utilities.ContainsNullValues(controller, veldafenThemeList) || Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port) || veldafenThemeList.Count <= 0)
                return;

            StringBuilder jsonSettings = new StringBuilder("{\"ThemeIndexes\":[");
            foreach (VeldafenTheme veldafenTheme in veldafenThemeList)
            {
                jsonSettings.Append(veldafenTheme.ThemeIndex.ToString() + ",");
            }
            // Strips the trailing comma. The Count guard above matters because with no themes this
            // would remove the opening bracket instead. Themes with indexes 2, 0 and 1 produce
            // {"ThemeIndexes":[2,0,1]}.
            jsonSettings.Remove(jsonSettings.Length - 1, 1);
            jsonSettings.Append("]}");

            var veldafenResults = await PostCommandToControllerAsync(controller, "ThemeListReorder", jsonSettings.ToString());
            ThrowIfUnsuccessfulApiCall("ReorderThemesListAsync", veldafenResults);
        }
        
        /// <summary>
        /// Keyed by IP address, so controllers reached at the same address share one entry. An
        /// existing entry is overwritten with the latest Restricted value; otherwise a new one is
        /// added.
        /// </summary>
        static void UpdateThemeRestrictionDictionary(VeldafenController controller, GetThemeListResultBase getThemesResultBase)
        {
            if (Globals.ControllerIpThemeRestrictionSettingDict.ContainsKey(controller.IpAddress))
            {
                Globals.ControllerIpThemeRestrictionSettingDict[controller.IpAddress] = getThemesResultBase.Restricted;
            }
            else
            {
                Globals.ControllerIpThemeRestrictionSettingDict.Add(controller.IpAddress, getThemesResultBase.Restricted);
            }
        }
    }
}
