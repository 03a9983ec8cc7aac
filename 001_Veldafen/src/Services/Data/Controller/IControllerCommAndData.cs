/*
 * Declares the controller service. It holds a shared bag of found controllers that discovery fills
 * and that can be cleared or added to. It offers async queries across all controllers for groups,
 * themes, illuminated state and names, pings controllers that are not responding, and alerts the
 * user about unreachable ones. Group and theme queries return dictionaries keyed by controller, so
 * each controller's results stay separate.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Veldafen.Models;
using Veldafen.Models.Controller;

namespace Veldafen.Services.Data.Controller
{
    public interface IControllerCommAndData
    {
        /// <summary>
        /// ConcurrentBag is unordered and allows duplicates, so callers must not rely on the order
        /// or uniqueness of found controllers.
        /// </summary>
        ConcurrentBag<VeldafenController> ControllersFound { get; set; }

        Task DiscoverAndPopulateControllersFoundAsync();

        Task OnDiscoveryStoppedAsync();

        Task<bool> ControllersHaveIlluminatedThemesOrGroupsAsync();

        void SetMasterPowerSwitchState(bool isAtLeastOneLightOn);

        Task<bool> ControllersHaveAtLeastOneIlluminatedThemeAsync();

        Task<Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>>> GetGroupsFromAllControllersAsync();
        void AlertUserOfPossibleCommunicationErrors(List<VeldafenController> unreachableControllers);

        /// <summary>
        /// Returns an Action built from the title, message and button text instead of showing the
        /// alert at once, so the caller decides when it runs.
        /// </summary>
        System.Action AlertActionBuilder(string title, string errorMessage, string buttonText);

        Task<Dictionary<VeldafenController, ObservableCollection<VeldafenTheme>>> GetThemeListFromAllControllersAsync();

        /// <summary>
        /// Callers may omit the last argument; it then defaults to this method's own qualified
        /// name.
        /// </summary>
        void AddLocalControllersToInMemoryControllerList(IEnumerable<VeldafenController> controllersToAdd, string originatingMethod = "ControllerCommAndData.AddLocalControllersToInMemoryControllerList");

        void ClearControllersFound();

        Task<IList<VeldafenController>> GetRespondingControllersFromDatabase();

        Task<string> GetNameForController(VeldafenController controller, bool shouldShowErrorAlert, int attempts);

        Task PingNonRespondingControllersAsync();

        Task CheckForControllersAsync();
        Task<IEnumerable<VeldafenController>> LoadControllersFromCloudDb();
    }
}
