/*
 * Holds the session's in-memory controller state and spreads operations across every known
 * controller. ControllersFound is a ConcurrentBag, which is unordered and can hold the same
 * controller twice. The group, color, schedule and theme lists are ObservableCollections with
 * public setters. Most writes are named for all controllers, while the PreCache and Resave methods
 * load lists ahead of use and store them back to secure storage.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;

namespace Veldafen.Services.Data;

public interface ISessionData
{
	// Controllers in Memory
	ConcurrentBag<VeldafenController> ControllersFound { get; set; }
	/// <summary>
	/// Replacing a collection through its setter raises no CollectionChanged event on the old
	/// collection, so a binding would also need to watch the property itself.
	/// </summary>
	ObservableCollection<VeldafenGroup> ControllerGroups { get; set; }
	ObservableCollection<VeldafenColor> ControllerColors { get; set; }
	ObservableCollection<VeldafenSchedule> ControllerSchedules { get; set; }
	ObservableCollection<VeldafenTheme> ControllerThemes { get; set; }
	
	void ClearControllerCollections();
	// Controllers
	Task<int> GetNumberOfThemes();
	Task IlluminateGroupOnAllControllers(string groupNumber, int intensity);
	Task AddOrEditColorForAllControllers(VeldafenColor color);
	Task EditGroupOnAllControllers(VeldafenGroup editedGroup);
	Task EditOrRenameGroupOnAllControllers(GroupEditEventArgs groupEventArgs);
	Task IlluminateTestGroupWithColor(VeldafenColor testColor, VeldafenGroup testGroup);
	Task ClearTestGroupWithColorAsync(VeldafenGroup groupToClear);
	Task IlluminateThemeOnAllControllers(int themeIndex);
	Task<ObservableCollection<VeldafenGroup>> GetGroupsForThemeFromAllControllersAsync(int themeIndex);
	Task SetGroupsInTheme(VeldafenTheme theme);
	Task AddThemeAsync(VeldafenTheme theme);
	Task DeleteThemeFromAllControllers(VeldafenTheme themeToDelete);
	Task<ObservableCollection<VeldafenTheme>> GetThemesForUseInApp();
	Task<ObservableCollection<VeldafenColor>> GetColorsFromAllControllersAsync();
	Task<ObservableCollection<VeldafenGroup>> GetGroupsForUseInAppAsync();
	Task<VeldafenController> GetControllerRssiAndConnectionTypeAsync(VeldafenController controller, int attempts = 5);
	/// <summary>
	/// shouldShowErrorAlert defaults to true and attempts defaults to 5, matching the GetName
	/// default in the controller service.
	/// </summary>
	Task<string> GetNameForController(VeldafenController controller, bool shouldShowErrorAlert = true, int attempts = 5);
	Task ReorderThemesOnAllControllers(ObservableCollection<VeldafenTheme> orderedThemeList);
	Task ReorderGroupsOnAllControllers(ObservableCollection<VeldafenGroup> orderedGroupList);
	Task<ObservableCollection<string>> GetAvailableThemeLetters();
	Task<ObservableCollection<string>> GetUnusedGroupNumbersAsync();
	Task FlashLightsForAssignmentOnAllControllersAsync(bool shouldTurnLightsOn);
	Task AssignLightToGroupOnAllControllersAsync(VeldafenGroup group, string serialNumber);

	/// <summary>
	/// This is a synchronous check, unlike most members here.
	/// </summary>
	bool HasAtLeastOneResponsiveController();

	string GetControllerNameByIpAddress(string ipAddress);

	Task DeleteControllerAsync(VeldafenController controllerToDelete);
	Task DiscoverAndPopulateControllersFoundAsync();

	// Schedules
	Task<ObservableCollection<VeldafenSchedule>> GetScheduleListOrchestratorAsync();
	Task<VeldafenSchedule> GetScheduleFromAllControllersAsync(int programIndex);
	Task AddOrEditScheduleOnAllControllersAsync(VeldafenSchedule schedule);
	Task ClearScheduleOnAllControllers(VeldafenSchedule veldafenScheduleToClear);

	/// <summary>
	/// Takes the caller's list of unreachable controllers.
	/// </summary>
	Task AlertUserOfPossibleCommunicationErrorsAsync(List<VeldafenController> unreachableControllers);
	Task PingNonRespondingControllersAsync();
	Task CheckForControllersAsync();
	Task<ObservableCollection<VeldafenTheme>> GetSyncedThemeListFromControllersAsync();
	void AddLocalControllerToInMemoryControllerList(VeldafenController controllerToAdd);
	void ClearControllersFound();


	/// <summary>
	/// There are two overloads: one takes a group-list checksum string and the other takes none.
	/// </summary>
	Task PreCacheGroups(string groupListChecksum);
	Task PreCacheGroups();
	Task PreCacheSchedules();
	Task PreCacheColors();
	Task PreCacheThemes();
	Task PreCacheGroupsInTheme(int themeIndex);
	Task ResaveGroupsToSecureStorage();
	Task ResaveThemesToSecureStorage();
	Task UpdateGroupNameInRelatedThemes(VeldafenGroup groupToEdit);
}
