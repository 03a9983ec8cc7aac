/*
 * Implements the app's controller operations: power for all lights and single groups, connection
 * and clock queries, schedules, groups, colors, test lighting, flashing and light assignment. Each
 * one builds a JSON body and sends it through the base class's retry loop. Theme and firmware
 * operations go unchanged to Themes and Firmware helpers, which the constructor creates with the
 * same HTTP helper and event aggregator. Query methods parse JsonReturned, store the parsed value
 * in ReturnedVeldafenData and cast it back out, publishing any exception to analytics before
 * rethrowing it. Input checks differ by method: ValidateController throws, while most commands
 * just return without sending.
 */
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Constants;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.State.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Veldafen.Services.ControllerCommunication.Service
{
    public class ControllerCommunicationService : ControllerCommunicationBase, IControllerCommunicationService
    {
        private readonly IWiFiConnectionStateService _wifiConnectionStateService;
        private readonly IFirmware _firmware;
        private readonly IThemes _themes;

        /// <summary>
        /// Creates its own Firmware and Themes helpers, so they share this service's HTTP helper
        /// and event aggregator. authenticationData is passed on only to Firmware.
        /// </summary>
        public ControllerCommunicationService(IVeldafenHttpUtilities veldafenHttpClient, IEventAggregator eventAggregator,
            IAuthenticationData authenticationData, IWiFiConnectionStateService wifiConnectionStateService) 
            :base(veldafenHttpClient, eventAggregator)
        {
            _wifiConnectionStateService = wifiConnectionStateService;
            _firmware = new Firmware(veldafenHttpClient, eventAggregator, authenticationData);
            _themes = new Themes(veldafenHttpClient, eventAggregator);
        }

        /// <summary>
        /// An invalid controller makes this a silent no-op. A command that is sent and still fails
        /// after all retries throws through ThrowIfUnsuccessfulApiCall.
        /// </summary>
        public async Task TurnOffAllLights(VeldafenController controller)
        {
            if (Utilities.ContainsNullValues(controller) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller?.IpAddress, controller?.Port))
            {
                return;
            }

            const string json = "";
            var results = await PostCommandToControllerAsync(controller, "ExtinguishAll", json);
            ThrowIfUnsuccessfulApiCall(nameof(TurnOffAllLights), results);
        }

        /// <summary>
        /// Same flow as TurnOffAllLights, including the silent return on an invalid controller, but
        /// with the IlluminateAll command.
        /// </summary>
        public async Task IlluminateAllLights(VeldafenController controller)
        {
            if (Utilities.ContainsNullValues(controller) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller?.IpAddress, controller?.Port))
            {
                return;
            }

            string json = "";
            var results = await PostCommandToControllerAsync(controller, "IlluminateAll", json);
            ThrowIfUnsuccessfulApiCall(nameof(IlluminateAllLights), results);
        }

        /// <summary>
        /// Only Lxtwo controllers are queried. Any other type gets Rssi -1 and an empty
        /// ConnectionType without a network call.
        /// </summary>
        public async Task<VeldafenController> GetConnectionInfoAsync(VeldafenController controller, int attempts = 5)
        {
            if (controller.VeldafenControllerType != ControllerType.Lxtwo)
            {
                controller.Rssi = -1;
                controller.ConnectionType = string.Empty;
                return controller;
            }

            // The ControllerName reply carries the connection details, read below from its
            // ConnType and RSSI fields.
            var veldafenResults = await PostCommandToControllerAsync(controller, "ControllerName", string.Empty, attempts);

            if (veldafenResults.CallWasSuccessful)
            {
                JToken veldafenResult;
                try
                {
                    veldafenResult = JObject.Parse(veldafenResults.JsonReturned);
                    controller.ConnectionType = (string)veldafenResult.SelectToken("ConnType");
                    // A missing RSSI token makes the int cast throw, which lands in the catch.
                    // ConnectionType may already have been set from this reply by then, and only
                    // Rssi falls back to -1.
                    controller.Rssi = (int)veldafenResult.SelectToken("RSSI");
                }
                catch (Exception)
                {
                    controller.Rssi = -1;
                }
            }
            else
            {
                // On a failed call, ConnectionType keeps whatever value the controller already
                // held.
                controller.Rssi = -1;
            }

            return controller;
        }

        /// <summary>
        /// Returns null for a missing controller, IpAddress or Port. A failed call yields an object
        /// whose single "exception" property holds JsonReturned, which the base loop may have
        /// cleared or replaced with exception text.
        /// </summary>
        public async Task<JObject> GetTimeDate(VeldafenController controller, int attempts = 5)
        {
            if (Utilities.ContainsNullValues(controller,controller?.IpAddress, controller?.Port))
            {
                return null;
            }
            const string cmd = "GetTimeDate";
            const string json = "";

            JObject timeDateJson = new JObject();
            try
            {
                VeldafenJsonResultBase veldafenResults = await PostCommandToControllerAsync(controller, cmd, json, attempts);
                if (veldafenResults.CallWasSuccessful)
                {
                    // A reply that is not a JSON object makes Parse throw; that exception is
                    // published and rethrown to the caller.
                    timeDateJson = JObject.Parse(veldafenResults.JsonReturned);
                }
                else
                {
                    timeDateJson = new JObject { { "exception", veldafenResults.JsonReturned ?? string.Empty } };
                }
            }
            catch (Exception exception)
            {
                Utilities.PublishExceptionToAnalytics(exception, null);
                throw;
            }

            return timeDateJson;
        }

        /// <summary>
        /// Returns the Controller field of the ControllerName reply and, as a side effect,
        /// refreshes the controller's connection details.
        /// </summary>
        public async Task<string> GetName(VeldafenController controller, int attempts = 5)
        {
            if (Utilities.ContainsNullValues(controller, controller.IpAddress, controller.Port))
            {
                return null;
            }

            VeldafenJsonResultBase veldafenResults;
            try
            {
                veldafenResults = await PostCommandToControllerAsync(controller, "ControllerName", string.Empty, attempts);

                if (veldafenResults.CallWasSuccessful)
                {
                    JToken controllerNameJson = JObject.Parse(veldafenResults.JsonReturned);

                    veldafenResults.ReturnedVeldafenData = (string) controllerNameJson.SelectToken("Controller");

                    JToken connectionType = controllerNameJson.SelectToken("ConnType");
                    JToken rssi = controllerNameJson.SelectToken("RSSI");

                    // Details are copied only when both tokens are present. A reply lacking either
                    // leaves ConnectionType and Rssi unchanged, and the Wi-Fi state service is not
                    // notified.
                    if (connectionType != null && rssi != null)
                    {
                        controller.ConnectionType = (string)connectionType;
                        controller.Rssi = (int)rssi;
                        _wifiConnectionStateService.UpdateControllersWithLowWiFi(controller);
                    }
                }
            }
            catch (Exception exception)
            {
                Utilities.PublishExceptionToAnalytics(exception, null);
                throw;
            }

            // A failed call does not set ReturnedVeldafenData here, so the result is whatever the
            // result object already holds; the as cast turns anything that is not a string into
            // null.
            return veldafenResults.ReturnedVeldafenData as string;
        }

        /// <summary>
        /// Forwards unchanged to the base retry loop but widens access to internal, so other types
        /// in the assembly can send raw commands. Calls made inside this class bind to this
        /// wrapper.
        /// </summary>
        internal async Task<VeldafenJsonResultBase> PostCommandToControllerAsync(VeldafenController controller, string apiCommand,
            string content, int attempts = 5)
        {
            return await base.PostCommandToControllerAsync(controller, apiCommand, content, attempts);
        }

        /// <summary>
        /// Theme operations from here on are handed to the Themes helper unchanged; it does any
        /// validation and JSON building.
        /// </summary>
        public async Task SetThemeGroups(VeldafenController controller, VeldafenTheme theme)
        {
            await _themes.SetThemeGroupsAsync(controller, theme);
        }

        public async Task<ObservableCollection<VeldafenGroup>> GetThemeGroups(VeldafenController controller, int themeIndex)
        {
            return await _themes.GetThemeGroupsAsync(controller, themeIndex);
        }

        #region Schedules

        /// <summary>
        /// An invalid controller throws, but a null schedule returns silently. The post's result is
        /// not inspected, so the base's analytics event is the only record of the outcome.
        /// </summary>
        public async Task AddOrEditSchedule(VeldafenController controller, VeldafenSchedule schedule)
        {
            ValidateController(controller);
            if (schedule == null) return;

            string serializedSchedule = VeldafenSchedule.ToJson(schedule);

            await PostCommandToControllerAsync(controller, "SetSchedule", serializedSchedule);
        }

        public async Task<ObservableCollection<VeldafenSchedule>> GetScheduleListAsync(VeldafenController controller)
        {
            ValidateController(controller);

            VeldafenJsonResultBase result;
            try
            {
                result = await PostCommandToControllerAsync(controller, "GetScheduleList", String.Empty);
                if (result.CallWasSuccessful)
                {
                    // Only the schedule list is kept from the deserialized wrapper. A failed call
                    // leaves ReturnedVeldafenData untouched, and the as cast below decides what is
                    // returned.
                    result.ReturnedVeldafenData =
                        JsonConvert.DeserializeObject<GetSchedulesResultBase>(result.JsonReturned).ScheduleList;
                }
            }
            catch (Exception exception)
            {
                Utilities.PublishExceptionToAnalytics(exception, null);
                throw;
            }

            return result.ReturnedVeldafenData as ObservableCollection<VeldafenSchedule>;
        }

        public async Task<VeldafenSchedule> GetScheduleAsync(VeldafenController controller, int scheduleIndex)
        {
            ValidateController(controller);

            // The index is the only parameter, e.g. index 3 gives {"Program":3}.
            var json = "{\"Program\":" + $"{scheduleIndex}" + "}";

            VeldafenJsonResultBase veldafenResults;
            try
            {
                veldafenResults = await PostCommandToControllerAsync(controller, "GetSchedule", json);

                if (veldafenResults.CallWasSuccessful)
                {
                    veldafenResults.ReturnedVeldafenData =
                        JsonConvert.DeserializeObject<VeldafenSchedule>(veldafenResults.JsonReturned);
                }
            }
            catch (Exception exception)
            {
                Utilities.PublishExceptionToAnalytics(exception, null);
                throw;
            }

            return veldafenResults.ReturnedVeldafenData as VeldafenSchedule;
        }

        /// <summary>
        /// Sends the same {"Program":n} body as GetScheduleAsync. The call's success is not
        /// inspected; only an exception thrown by the post is published and rethrown.
        /// </summary>
        public async Task ClearScheduleAsync(VeldafenController controller, int scheduleIndex)
        {
            ValidateController(controller);

            var json = "{\"Program\":" + $"{scheduleIndex}" + "}";

            try
            {
                await PostCommandToControllerAsync(controller, "ClearSchedule", json);
            }
            catch (Exception exception)
            {
                Utilities.PublishExceptionToAnalytics(exception, null);
                throw;
            }
        }

        #endregion Schedules

        #region Groups

        public async Task<ObservableCollection<VeldafenGroup>> GetGroups(VeldafenController controller)
        {
            ValidateController(controller);

            VeldafenJsonResultBase getGroupsResult;
            try
            {
                getGroupsResult =
                    await PostCommandToControllerAsync(controller, "GroupListGet", "");

                // The wrapper is stored in ReturnedVeldafenData and unwrapped to its GroupList
                // after the try block, so only the post and the deserialization are covered by the
                // analytics catch.
                getGroupsResult.ReturnedVeldafenData =
                    JsonConvert.DeserializeObject<GetGroupsResultBase>(getGroupsResult.JsonReturned);
            }
            catch (Exception exception)
            {
                Utilities.PublishExceptionToAnalytics(exception, null);
                throw;
            }

            var result = (GetGroupsResultBase)getGroupsResult.ReturnedVeldafenData;
            var groups = result.GroupList;

            return groups;
        }

        /// <summary>
        /// A null controller or a blank IpAddress, Port or groupNumber returns without sending.
        /// groupNumber is spliced in unquoted, so it must already be a JSON number, e.g. "2" and
        /// intensity 50 give {"GroupNumber":2,"Intensity":50}.
        /// </summary>
        public async Task IlluminateGroup(VeldafenController controller, string groupNumber, int intensity)
        {
            var veldafenResults = new VeldafenJsonResultBase { Controller = controller };
            if (controller == null || Utilities.ContainsNullOrWhiteSpaceStrings(controller?.IpAddress, controller?.Port,
                groupNumber))
            {
                veldafenResults.FriendlyErrorMessages.Add(AppStrings.UNKNOWN_ERROR_MESSAGE);
                return;
            }

            var json = "{\"GroupNumber\":" + groupNumber + ",\"Intensity\":" +
                       $"{intensity}" + "}";
            await PostCommandToControllerAsync(controller, "IlluminateGroup", json);
        }

        public async Task TurnThemeOnOrOff(VeldafenController controller, int themeIndex, bool turnThemeOn)
        {
            await _themes.TurnThemeOnOrOffAsync(controller, themeIndex, turnThemeOn);
        }

        public async Task AddOrEditColor(VeldafenController controller, VeldafenColor veldafenColor)
        {
            var veldafenResults = new VeldafenJsonResultBase { Controller = controller };
            if (Utilities.ContainsNullValues(veldafenColor, controller) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
            {
                veldafenResults.FriendlyErrorMessages.Add(AppStrings.UNKNOWN_ERROR_MESSAGE);
                return;
            }

            // ColorId goes in unquoted alongside the integer hue and saturation, e.g. ColorId "4",
            // hue 120 and saturation 80 give {"C":4,"Hue":120,"Sat":80}. A failed post is not
            // turned into an exception here.
            var json = "{\"C\":" + veldafenColor.ColorId
                           + ",\"Hue\":" + veldafenColor.HueInt.ToString()
                           + ",\"Sat\":" + veldafenColor.SaturationInt.ToString() + "}";
            await PostCommandToControllerAsync(controller, "ColorListSet", json);
        }

        public async Task AddGroup(VeldafenController controller, VeldafenGroup veldafenGroup)
        {
            var veldafenResults = new VeldafenJsonResultBase { Controller = controller };
            if (Utilities.ContainsNullValues(veldafenGroup, controller) ||
            Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
            {
                veldafenResults.FriendlyErrorMessages.Add(AppStrings.UNKNOWN_ERROR_MESSAGE);
                return;
            }

            // JsonConvert.ToString quotes and escapes the name, while GroupNumber stays unquoted.
            // Color is added only for color groups, e.g.
            // {"Name":"Porch","GroupNumber":3,"Color":5}.
            var json = "{\"Name\":" + JsonConvert.ToString(veldafenGroup.Name) + ",\"GroupNumber\":" + veldafenGroup.GroupNumber;
            if (veldafenGroup.IsColorGroup) json += ",\"Color\":" + veldafenGroup.ColorId;
            json += "}";
            await PostCommandToControllerAsync(controller, "GroupListAdd", json);
        }

        /// <summary>
        /// Returns silently when the args, the controller or the edited group is null, or when the
        /// original name is blank. The new name is not checked for blankness.
        /// </summary>
        public async Task RenameGroup(VeldafenController controller, GroupEditEventArgs groupEditEventArgs)
        {
            if (Utilities.ContainsNullValues(groupEditEventArgs, controller) ||
                Utilities.ContainsNullValues(groupEditEventArgs.EditedGroup) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port,
                    groupEditEventArgs.OriginalGroupName))
            {
                return;
            }

            // Both names are JSON-escaped, e.g. {"OldName":"Porch","NewName":"Deck"}. A failed
            // rename throws.
            var json = "{\"OldName\":" + JsonConvert.ToString(groupEditEventArgs.OriginalGroupName) +
                       ",\"NewName\":" + JsonConvert.ToString(groupEditEventArgs.EditedGroup.Name) + "}";

            var results = await PostCommandToControllerAsync(controller, "GroupListRename", json);
            ThrowIfUnsuccessfulApiCall(nameof(RenameGroup), results);
        }

        public async Task RenameTheme(VeldafenController controller, ThemeEditEventArgs themeEditEventArgs)
        {
            await _themes.RenameThemeAsync(controller, themeEditEventArgs);
        }

        /// <summary>
        /// Sends the same body AddGroup builds, under GroupListEdit. It returns an empty string
        /// both on invalid input and after success; only a failed post throws.
        /// </summary>
        public async Task<string> EditGroup(VeldafenController controller, VeldafenGroup veldafenGroup)
        {
            if (Utilities.ContainsNullValues(veldafenGroup, controller) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
            {
                return string.Empty;
            }

            var json = "{\"Name\":" + JsonConvert.ToString(veldafenGroup.Name) + ",\"GroupNumber\":" + veldafenGroup.GroupNumber;
            if (veldafenGroup.IsColorGroup) json += ",\"Color\":" + veldafenGroup.ColorId;
            json += "}";

            var results = await PostCommandToControllerAsync(controller, "GroupListEdit", json);
            ThrowIfUnsuccessfulApiCall(nameof(EditGroup), results);
            return string.Empty;
        }

        public async Task EditThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme)
        {
            await _themes.EditThemeAsync(controller, veldafenTheme);
        }

        public async Task ClearThemesAsync(VeldafenController controller)
        {
            await _themes.ClearThemesAsync(controller);
        }

        public async Task ClearAThemeAsync(VeldafenController controller, int themeIndex)
        {
            await _themes.ClearAThemeAsync(controller, themeIndex);
        }

        public async Task DeleteGroup(VeldafenController controller, VeldafenGroup veldafenGroup)
        {
            if (Utilities.ContainsNullValues(veldafenGroup, controller) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
            {
                return;
            }

            // The group is identified by name alone, e.g. {"Name":"Porch"}.
            var json = "{\"Name\":" + JsonConvert.ToString(veldafenGroup.Name) + "}";
            var results = await PostCommandToControllerAsync(controller, "GroupListDelete", json);
            ThrowIfUnsuccessfulApiCall(nameof(DeleteGroup), results);

            // Published only after a successful delete, because ThrowIfUnsuccessfulApiCall throws
            // first on failure. Subscribers receive just the name.
            EventAggregator.GetEvent<GroupDeletedEvent>().Publish(veldafenGroup.Name);
        }

        public async Task DeleteThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme)
        {
            await _themes.DeleteThemeAsync(controller, veldafenTheme);
        }

        public async Task DeleteColor(VeldafenController controller, VeldafenColor veldafenColor)
        {
            // ColorId is checked for blankness because it is spliced unquoted into {"C":id}.
            if (Utilities.ContainsNullValues(controller, veldafenColor) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port, veldafenColor.ColorId))
            {
                return;
            }

            var json = "{\"C\":" + veldafenColor.ColorId + "}";
            await PostCommandToControllerAsync(controller, "ColorListDelete", json);
        }

        /// <summary>
        /// Same flow as GetScheduleListAsync, but the whole GetColorsResultBase is returned rather
        /// than a single list.
        /// </summary>
        public async Task<GetColorsResultBase> GetColors(VeldafenController controller)
        {
            ValidateController(controller);

            VeldafenJsonResultBase result;
            try
            {
                result = await PostCommandToControllerAsync(controller, "ColorListGet", "");

                if (result.CallWasSuccessful)
                {
                    result.ReturnedVeldafenData =
                        JsonConvert.DeserializeObject<GetColorsResultBase>(result.JsonReturned);
                }
            }
            catch (Exception exception)
            {
                Utilities.PublishExceptionToAnalytics(exception, null);
                throw;
            }

            return result.ReturnedVeldafenData as GetColorsResultBase;
        }

        /// <summary>
        /// Only null is rejected here, not blank strings. Both ids go in unquoted, e.g. group "2"
        /// and color "7" give {"GroupNumber":2,"ColorNumber":7}; ClearTestGroupWithColor sends
        /// TestGroupClear with an empty body.
        /// </summary>
        public async Task TestGroupWithColor(VeldafenController controller, string groupId, string colorId)
        {
            if (Utilities.ContainsNullValues(controller, groupId, colorId))
            {
                return;
            }

            var json = "{\"GroupNumber\":" + groupId + ",\"ColorNumber\":" + colorId + "}";
            var results = await PostCommandToControllerAsync(controller, "TestGroupSet", json);
            ThrowIfUnsuccessfulApiCall(nameof(TestGroupWithColor), results);
        }

        public async Task ClearTestGroupWithColor(VeldafenController controller)
        {
            if (Utilities.ContainsNullValues(controller))
            {
                return;
            }

            var results = await PostCommandToControllerAsync(controller, "TestGroupClear", "");
            ThrowIfUnsuccessfulApiCall(nameof(ClearTestGroupWithColor), results);
        }

        public async Task<ObservableCollection<VeldafenTheme>> GetThemesListAsync(VeldafenController controller)
        {
            return await _themes.GetThemesListAsync(controller);
        }

        #endregion Groups

        /// <summary>
        /// Firmware queries and updates go to the Firmware helper, which also holds the
        /// authentication data.
        /// </summary>
        public async Task<VeldafenFirmware> GetFirmwareVersionsAsync(VeldafenController controller)
        {
            return await _firmware.GetVersionsAsync(controller);
        }

        public async Task<VeldafenChassisStatus> GetChassisAsync(VeldafenController controller)
        {
            return await _firmware.GetChassisStatusAsync(controller);
        }

        public async Task<bool> StartFirmwareUpdateAsync(VeldafenController controller, UpdateFirmwareBase updatedFirmware)
        {
            return await _firmware.StartUpdateAsync(controller, updatedFirmware);
        }

        public async Task<string> AddThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme)
        {
            return await _themes.AddThemeAsync(controller, veldafenTheme);
        }

        public async Task ReorderThemesListAsync(VeldafenController controller, ObservableCollection<VeldafenTheme> veldafenThemeList)
        {
            await _themes.ReorderThemesListAsync(controller, veldafenThemeList);
        }

        /// <summary>
        /// An empty list returns early, which also stops the trailing-comma removal below from
        /// deleting the opening bracket.
        /// </summary>
        public async Task ReorderGroupsList(VeldafenController controller, ObservableCollection<VeldafenGroup> orderedGroups)
        {
            if (Utilities.ContainsNullValues(controller, orderedGroups) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port)
                || orderedGroups.Count <= 0)
            {
                return;
            }

            var stringBuilder = new StringBuilder("{\"GroupNumbers\":[");
            // Each number gets a trailing comma, so groups 3, 1 and 2 build [3,1,2, before the
            // last comma is cut, giving {"GroupNumbers":[3,1,2]}.
            foreach (var group in orderedGroups)
            {
                stringBuilder.Append(group.GroupNumber + ",");
            }
            stringBuilder.Remove(stringBuilder.Length - 1, 1); //remove last comma to avoid error
            stringBuilder.Append("]}");

            var json = stringBuilder.ToString();
            var results =
                await PostCommandToControllerAsync(controller, "GroupListReorder", json);
            ThrowIfUnsuccessfulApiCall(nameof(ReorderGroupsList), results);
        }

        public async Task FlashLightsForAssignment(VeldafenController controller, bool shouldTurnLightsOn)
        {
            if (Utilities.ContainsNullValues(controller) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port))
            {
                return;
            }

            // The flag is sent as 1 or 0, e.g. true gives {"OnOff":1}.
            var onOff = shouldTurnLightsOn ? "1" : "0";
            var json = "{\"OnOff\":" + onOff + "}";
            var results = await PostCommandToControllerAsync(controller, "FlashLights", json);
            ThrowIfUnsuccessfulApiCall(nameof(FlashLightsForAssignment), results);
        }

        /// <summary>
        /// GroupNumber and serialNumber must be non-blank and are both inserted unquoted, e.g.
        /// serial 1234 and group 2 give {"SerialNumber":1234,"GroupNumber":2}.
        /// </summary>
        public async Task AssignLightToGroup(VeldafenController controller, VeldafenGroup group, string serialNumber)
        {
            if (Utilities.ContainsNullValues(controller, group) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(controller.IpAddress, controller.Port, group.GroupNumber,
                    serialNumber))
            {
                return;
            }
            var json = "{\"SerialNumber\":" + serialNumber + ",\"GroupNumber\":" + group.GroupNumber + "}";

            var results = await PostCommandToControllerAsync(controller, "AssignLight", json);
            ThrowIfUnsuccessfulApiCall(nameof(AssignLightToGroup), results);
        }
    }
}
