/*
 * Declares the operations the app sends to a single controller: groups, colors, test lighting,
 * themes, lights, schedules, firmware, name and connection info. Each method takes the target
 * VeldafenController first. Most return a bare Task, which can report failure only by faulting, so
 * callers must await them and handle exceptions. Groups are passed as VeldafenGroup objects or
 * string numbers, while themes and schedules are often addressed by an int index.
 */
using Veldafen.Models;
using Veldafen.Models.Controller;

namespace Veldafen.Services.ControllerCommunication;

using System.Collections.ObjectModel;
using System.Threading.Tasks;

public interface IControllerCommunicationService
{
    Task                                     AddGroup(VeldafenController controller, VeldafenGroup veldafenGroup);
    /// <summary>
    /// Unlike AddGroup and DeleteGroup, EditGroup returns a string.
    /// </summary>
    Task<string>                             EditGroup(VeldafenController controller, VeldafenGroup veldafenGroup);
    Task                                     DeleteGroup(VeldafenController controller, VeldafenGroup veldafenGroup);
    Task                                     RenameGroup(VeldafenController veldafenController, GroupEditEventArgs groupEditEventArgs);
    /// <summary>
    /// Group and color are passed here as string ids, not objects. ClearTestGroupWithColor below
    /// takes only the controller, with no group or color.
    /// </summary>
    Task                                     TestGroupWithColor(VeldafenController controller, string groupId, string colorId);
    /// <summary>
    /// Returns GetColorsResultBase rather than a collection, unlike GetGroups and
    /// GetThemesListAsync.
    /// </summary>
    Task<GetColorsResultBase>                GetColors(VeldafenController      controller);
    Task                                     AddOrEditColor(VeldafenController controller, VeldafenColor veldafenColor);
    Task                                     DeleteColor(VeldafenController    controller, VeldafenColor veldafenColor);
    Task                                     ClearTestGroupWithColor(VeldafenController controller);
    Task<ObservableCollection<VeldafenGroup>>   GetGroups(VeldafenController controller);
    Task<ObservableCollection<VeldafenTheme>>   GetThemesListAsync(VeldafenController controller);
    /// <summary>
    /// Returns a string, while the other theme writes return a bare Task.
    /// </summary>
    Task<string>                             AddThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme);
    Task                                     RenameTheme(VeldafenController controller, ThemeEditEventArgs themeEditEventArgs);
    Task                                     DeleteThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme);
    Task                                     EditThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme);
    Task                                     ClearThemesAsync(VeldafenController controller);
    /// <summary>
    /// The theme is chosen by int index, and the bool picks on or off; GetThemeGroups and
    /// ClearAThemeAsync use the same index form.
    /// </summary>
    Task                                     TurnThemeOnOrOff(VeldafenController controller, int themeIndex, bool turnThemeOn);
    Task<ObservableCollection<VeldafenGroup>>   GetThemeGroups(VeldafenController controller, int themeIndex);
    /// <summary>
    /// Returns a raw Newtonsoft JObject, so callers read fields by string key. The attempts
    /// parameter defaults to 5, as it does in GetName and GetConnectionInfoAsync.
    /// </summary>
    Task<Newtonsoft.Json.Linq.JObject>       GetTimeDate(VeldafenController controller, int attempts = 5);
    Task                                     SetThemeGroups(VeldafenController controller, VeldafenTheme theme);
    /// <summary>
    /// The group number is a string and the intensity is an int; this signature sets no range for
    /// intensity.
    /// </summary>
    Task                                     IlluminateGroup(VeldafenController controller, string groupNumber, int intensity);
    Task                                     ReorderGroupsList(VeldafenController controller, ObservableCollection<VeldafenGroup> orderedGroups);
    Task                                     ReorderThemesListAsync(VeldafenController controller, ObservableCollection<VeldafenTheme> veldafenThemeList);
    Task                                     ClearAThemeAsync(VeldafenController controller, int themeIndex);
    Task                                     FlashLightsForAssignment(VeldafenController controller, bool shouldTurnLightsOn);
    Task                                     TurnOffAllLights(VeldafenController controller);
    Task                                     IlluminateAllLights(VeldafenController controller);
    Task                                     AssignLightToGroup(VeldafenController controller, VeldafenGroup group, string serialNumber);
    Task<ObservableCollection<VeldafenSchedule>> GetScheduleListAsync(VeldafenController controller);
    Task<VeldafenSchedule>                          GetScheduleAsync(VeldafenController controller, int scheduleIndex);
    Task                                         AddOrEditSchedule(VeldafenController controller, VeldafenSchedule schedule);
    Task                                         ClearScheduleAsync(VeldafenController controller, int scheduleIndex);
    Task<VeldafenFirmware>                             GetFirmwareVersionsAsync(VeldafenController controller);
    /// <summary>
    /// Returns a bool, unlike the other write methods here.
    /// </summary>
    Task<bool>                                   StartFirmwareUpdateAsync(VeldafenController controller, UpdateFirmwareBase updatedFirmware);
    Task<string>                                 GetName(VeldafenController controller, int attempts = 5);
    Task<VeldafenController>                        GetConnectionInfoAsync(VeldafenController controller, int attempts = 5);
}
