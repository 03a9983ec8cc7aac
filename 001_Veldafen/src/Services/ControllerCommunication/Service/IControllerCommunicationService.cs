/*
 * Declares the operations the app runs against a single lighting controller, each taking that
 * controller as its first argument. ControllerCommunicationService implements them by sending JSON
 * commands through a retrying base class, and hands theme and firmware members to helper objects.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Newtonsoft.Json.Linq;

namespace Veldafen.Services.ControllerCommunication.Service
{
    public interface IControllerCommunicationService
    {
        Task TurnOffAllLights(VeldafenController controller);
        Task IlluminateAllLights(VeldafenController controller);
        /// <summary>
        /// Only these three members let the caller set the retry count passed to the base loop; the
        /// default is five.
        /// </summary>
        Task<VeldafenController> GetConnectionInfoAsync(VeldafenController controller, int attempts = 5);
        /// <summary>
        /// The implementation returns null for an invalid controller, and an object with an
        /// "exception" property when the call fails.
        /// </summary>
        Task<JObject> GetTimeDate(VeldafenController controller, int attempts = 5);
        /// <summary>
        /// Besides returning the name, the implementation updates the controller's ConnectionType
        /// and Rssi when the reply carries both.
        /// </summary>
        Task<string> GetName(VeldafenController controller, int attempts = 5);

        /// <summary>
        /// In the implementation, the schedule members throw on an invalid controller, while many
        /// command members below return without sending.
        /// </summary>
        Task<ObservableCollection<VeldafenSchedule>> GetScheduleListAsync(VeldafenController controller);
        Task<VeldafenSchedule> GetScheduleAsync(VeldafenController controller, int scheduleIndex);
        Task ClearScheduleAsync(VeldafenController controller, int scheduleIndex);
        Task AddOrEditSchedule(VeldafenController controller, VeldafenSchedule schedule);

        Task<ObservableCollection<VeldafenGroup>> GetGroups(VeldafenController controller);
        Task IlluminateGroup(VeldafenController controller, string groupNumber, int intensity);
        Task AddOrEditColor(VeldafenController controller, VeldafenColor veldafenColor);
        Task AddGroup(VeldafenController controller, VeldafenGroup veldafenGroup);
        Task RenameGroup(VeldafenController controller, GroupEditEventArgs groupEditEventArgs);
        Task RenameTheme(VeldafenController controller, ThemeEditEventArgs themeEditEventArgs);
        /// <summary>
        /// The implementation returns an empty string whether it sends or not; a failed edit is
        /// reported by an exception.
        /// </summary>
        Task<string> EditGroup(VeldafenController controller, VeldafenGroup veldafenGroup);
        Task ClearThemesAsync(VeldafenController controller);
        Task ClearAThemeAsync(VeldafenController controller, int themeIndex);
        /// <summary>
        /// A successful delete also publishes GroupDeletedEvent with the group's name.
        /// </summary>
        Task DeleteGroup(VeldafenController controller, VeldafenGroup veldafenGroup);
        Task DeleteThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme);
        Task DeleteColor(VeldafenController controller, VeldafenColor veldafenColor);
        Task<GetColorsResultBase> GetColors(VeldafenController controller);
        /// <summary>
        /// Sends TestGroupSet with both ids; ClearTestGroupWithColor sends TestGroupClear.
        /// </summary>
        Task TestGroupWithColor(VeldafenController controller, string groupId, string colorId);
        Task ClearTestGroupWithColor(VeldafenController controller);
        Task<ObservableCollection<VeldafenTheme>> GetThemesListAsync(VeldafenController controller);
        Task<VeldafenFirmware> GetFirmwareVersionsAsync(VeldafenController controller);
        Task<VeldafenChassisStatus> GetChassisAsync(VeldafenController controller);
        Task<bool> StartFirmwareUpdateAsync(VeldafenController controller, UpdateFirmwareBase updatedFirmware);
        Task<string> AddThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme);
        Task ReorderThemesListAsync(VeldafenController controller, ObservableCollection<VeldafenTheme> veldafenThemeList);
        /// <summary>
        /// An empty list is ignored; otherwise the group numbers are sent in list order.
        /// </summary>
        Task ReorderGroupsList(VeldafenController controller, ObservableCollection<VeldafenGroup> orderedGroups);
        Task FlashLightsForAssignment(VeldafenController controller, bool shouldTurnLightsOn);
        Task AssignLightToGroup(VeldafenController controller, VeldafenGroup group, string serialNumber);
        Task SetThemeGroups(VeldafenController controller, VeldafenTheme theme);
        Task<ObservableCollection<VeldafenGroup>> GetThemeGroups(VeldafenController controller, int themeIndex);
        Task TurnThemeOnOrOff(VeldafenController controller, int themeIndex, bool turnThemeOn);
        Task EditThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme);
    }
}
