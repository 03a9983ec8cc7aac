/*
 * Keeps an in-memory set of lighting controllers and asks those controllers whether any light is
 * on. In cloud mode the set is filled from the selected site's controller list. Otherwise it is
 * filled from controllers in the local database that still answer, followed by mDNS discovery.
 * After each discovery, OnDiscoveryStoppedAsync queries every responding controller for themes,
 * and for groups only if no theme is lit. It then sets Globals.AtLeastOneLightOn, publishes the
 * matching light event and publishes the controller list. A failed query marks that controller as
 * not responding, so later queries skip it, and one deduplicated alert is shown on the main
 * thread.
 */
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Models.EventData;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Database;
using Veldafen.Services.Discovery;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Site.SiteControllersLoader;
using Veldafen.Views.Resources.Languages;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static Veldafen.Services.Constants.VeldafenConstants;
using static Veldafen.Services.Constants.VeldafenCloudConstants;
using Veldafen.Services.Constants;
using Veldafen.Models.Sites;
using Veldafen.Models.Controller;

namespace Veldafen.Services.Data.Controller
{
    /// <summary>
    /// Deriving from BindableBase lets the ControllersFound setter raise a property-change
    /// notification when the whole collection is replaced.
    /// </summary>
    public class ControllerCommAndData : BindableBase, IControllerCommAndData
    {
        private readonly IAuthenticationData _authenticationData;
        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly ISiteControllersLoader _siteControllersLoader;
        private readonly IZeroConfService _zeroConfService;
        private readonly IVeldafenRepository _veldafenRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly IControllerCommunicationService _controllerCommunicationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// The bag is unordered and does not reject duplicates, so each method that adds to it
        /// first looks for an existing entry, or publishes a duplicate-check event.
        /// ClearControllersFound empties this same instance instead of replacing it.
        /// </summary>
        private ConcurrentBag<VeldafenController> _controllersFound = new ConcurrentBag<VeldafenController>();
     

        public ControllerCommAndData(IAuthenticationData authenticationData,
                                     ICurrentSiteRepo currentSiteRepo,
                                     ISiteControllersLoader siteControllersLoader,
                                     IZeroConfService zeroConfService,
                                     IVeldafenRepository veldafenRepository,
                                     IEventAggregator eventAggregator,
                                     IControllerCommunicationService controllerCommunicationService,
                                     IPageDialogService pageDialogService,
                                     IDeviceService deviceService)
        {
            _authenticationData = authenticationData;
            _currentSiteRepo = currentSiteRepo;
            _siteControllersLoader = siteControllersLoader;
            _zeroConfService = zeroConfService;
            _veldafenRepository = veldafenRepository;
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _deviceService = deviceService;
            _controllerCommunicationService = controllerCommunicationService;
        }

        /// <summary>
        /// Every injected field stays null with this constructor, so only members that use none of
        /// the dependencies can run on an instance built this way.
        /// </summary>
        public ControllerCommAndData()
        {

        }

        public ConcurrentBag<VeldafenController> ControllersFound
        {
            get => _controllersFound;
            set => SetProperty(ref _controllersFound, value);
        }

        /// <summary>
        /// The mode is read again on every call. Both branches finish through
        /// OnDiscoveryStoppedAsync, so each discovery ends with a fresh light state and a
        /// system-type event.
        /// </summary>
        public async Task DiscoverAndPopulateControllersFoundAsync()
        {
            if (_authenticationData.IsVeldafenAppInCloudMode())
            {
                await RepopulateControllersFromCloudDb();
            }
            else
            {
                await DiscoverAndPopulateControllersWithMdnsAndSqLite();
            }

            await OnDiscoveryStoppedAsync();
        }

        public async Task OnDiscoveryStoppedAsync()
        {
            // The light check runs first, so AtLeastOneLightOn and its event are set before
            // SetVeldafenSystemTypeEvent goes out with the current list.
            SetMasterPowerSwitchState(await ControllersHaveIlluminatedThemesOrGroupsAsync());
            _eventAggregator.GetEvent<SetVeldafenSystemTypeEvent>().Publish(ControllersFound);
        }

        /// <summary>
        /// In both branches the event is published before the global flag is assigned. A handler
        /// that runs during Publish and reads Globals.AtLeastOneLightOn still sees the previous
        /// value.
        /// </summary>
        public void SetMasterPowerSwitchState(bool isAtLeastOneLightOn)
        {
            if (isAtLeastOneLightOn)
            {
                _eventAggregator.GetEvent<AtLeastOneLightOnEvent>().Publish();
                Globals.AtLeastOneLightOn = true;
            }
            else
            {
                _eventAggregator.GetEvent<AllLightsAreOffEvent>().Publish();
                Globals.AtLeastOneLightOn = false;
            }

        }

        /// <summary>
        /// The group query runs only when no theme is lit, so one lit theme saves a second round of
        /// network calls. Per-controller failures are already handled inside the two helpers. An
        /// exception that reaches this catch is logged, and the method reports false.
        /// </summary>
        public async Task<bool> ControllersHaveIlluminatedThemesOrGroupsAsync()
        {
            var atLeastOneLightOn = false;

            try
            {
                atLeastOneLightOn = await ControllersHaveAtLeastOneIlluminatedThemeAsync();

                if (!atLeastOneLightOn)
                {
                    atLeastOneLightOn = await ControllersHaveAtLeastOneIlluminatedGroupAsync();
                }
            }
            catch (Exception ex)
            {
                Utilities.PublishExceptionToAnalytics(ex);
            }

            return atLeastOneLightOn;
        }

        /// <summary>
        /// A group counts as lit when its Intensity is above zero. For example, two controllers
        /// with group intensities [0, 0] and [0, 35] give true, and an empty dictionary gives
        /// false. The method is virtual, so a subclass can replace the query.
        /// </summary>
        public virtual async Task<bool> ControllersHaveAtLeastOneIlluminatedGroupAsync()
        {
            var controllerGroupsDict = await GetGroupsFromAllControllersAsync();

            if (controllerGroupsDict == null || controllerGroupsDict.Count == 0)
            {
                return false;
            }

            var groupList = controllerGroupsDict.SelectMany(kvp => kvp.Value);

            return groupList.Any(@group => @group.Intensity > 0);
        }

        /// <summary>
        /// All controllers in ControllersFound are queried at the same time. A controller already
        /// marked as not responding is skipped, gets no dictionary entry and appears in no alert.
        /// </summary>
        public async Task<Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>>> GetGroupsFromAllControllersAsync()
        {
            var controllerGroupsDict = new Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>>();
            var controllerGroupsConcurrentDict = new ConcurrentDictionary<VeldafenController, ObservableCollection<VeldafenGroup>>();
            var unreachableControllers = new List<VeldafenController>();

            await Task.WhenAll(ControllersFound.Select(async controller =>
            {
                try
                {
                    if (!controller.IsResponding)
                    {
                        return;
                    }

                    var controllerGroups = await _controllerCommunicationService.GetGroups(controller);
                    // The concurrent dictionary collects results from the parallel lambdas. It is
                    // copied into a plain Dictionary only after Task.WhenAll completes.
                    controllerGroupsConcurrentDict.TryAdd(controller, controllerGroups);
                }
                catch (Exception)
                {
                    unreachableControllers.Add(controller);
                    // Once this flag is false, later group and theme queries skip the controller.
                    // They pick it up again only after GetNameForController or
                    // PingNonRespondingControllersAsync sets the flag back to true.
                    controller.IsResponding = false;
                }
            }));

            try
            {
                // If the conversion throws, the empty dictionary created at the top is returned.
                // If only the alert throws, the filled dictionary is still returned.
                controllerGroupsDict = controllerGroupsConcurrentDict.ToDictionary(entry => entry.Key,
                                                                                   entry => entry.Value);

                AlertUserOfPossibleCommunicationErrors(unreachableControllers);
            }
            catch (Exception) { }

            return controllerGroupsDict;
        }

        public void AlertUserOfPossibleCommunicationErrors(List<VeldafenController> unreachableControllers)
        {
            if (unreachableControllers == null || unreachableControllers.Count <= 0)
            {
                return;
            }

            var distinctUnreachableControllers = FilterOutDuplicateControllers(unreachableControllers);

            var errorMessageBuilder = new StringBuilder($"{string.Format(AppResources.ErrorWithCommand_Text, distinctUnreachableControllers.Count)}\n");

            foreach (var controller in distinctUnreachableControllers)
            {
                errorMessageBuilder.AppendLine($"{controller.Name} ({controller.IpAddress})");
            }

            var action = AlertActionBuilder(AppResources.CommandFailed_Text, errorMessageBuilder.ToString(), AppStrings.OK_BUTTON_TEXT);

            // The alert is posted to the main thread, so this method can be called from the
            // background continuations of the parallel queries.
            _deviceService.BeginInvokeOnMainThread(action);
        }

        /// <summary>
        /// The returned Action wraps an async lambda. Invoking it starts the dialog and returns at
        /// once, and the caller does not await the dialog or see its exceptions.
        /// </summary>
        public Action AlertActionBuilder(string title, string errorMessage, string buttonText)
        {
            return async () => await _pageDialogService.DisplayAlertAsync(title, errorMessage, buttonText);
        }

        /// <summary>
        /// A theme counts as lit when IsThemeOn is true. As with groups, an empty or null
        /// dictionary gives false.
        /// </summary>
        public virtual async Task<bool> ControllersHaveAtLeastOneIlluminatedThemeAsync()
        {
            var controllerThemesDict = await GetThemeListFromAllControllersAsync();

            if (controllerThemesDict == null || controllerThemesDict.Count == 0)
            {
                return false;
            }

            var themeList = controllerThemesDict.SelectMany(kvp => kvp.Value);

            return themeList.Any(theme => theme.IsThemeOn);
        }

        public async Task<Dictionary<VeldafenController, ObservableCollection<VeldafenTheme>>> GetThemeListFromAllControllersAsync()
        {
            var controllerThemesConcurrentDict = new ConcurrentDictionary<VeldafenController, ObservableCollection<VeldafenTheme>>();
            var controllerThemesDict = new Dictionary<VeldafenController, ObservableCollection<VeldafenTheme>>();
            var unreachableControllers = new List<VeldafenController>();

            // The global restriction dictionary is cleared on every call, before any controller is
            // queried.
            Globals.ControllerIpThemeRestrictionSettingDict.Clear();

            await Task.WhenAll(ControllersFound.Select(async controller =>
            {
                try
                {
                    if (!controller.IsResponding)
                    {
                        return;
                    }

                    var themes = await _controllerCommunicationService.GetThemesListAsync(controller);
                    // A null theme list is replaced with an empty one, so a controller that
                    // answered still gets a dictionary entry and is not treated as unreachable.
                    themes = themes ?? new ObservableCollection<VeldafenTheme>();

                    // Systems other than VeldafenTwo only allow indexes below MaxNumberOfThemes. Any
                    // theme at or above that index is deleted on the controller and left out of
                    // the returned list.
                    if (Globals.VeldafenSystemType != VeldafenSystemType.VeldafenTwo)
                    {
                        // The loop below runs over a cloned subset, so removing items from themes
                        // does not change the collection being enumerated. A theme whose index
                        // equals MaxNumberOfThemes is deleted, and one at MaxNumberOfThemes minus
                        // one is kept.
                        var themesAboveMaxThemeNumber = VeldafenTheme.CloneThemeCollection(new ObservableCollection<VeldafenTheme>(themes.Where(t => (t.ThemeIndex >= VeldafenConstants.MaxNumberOfThemes))));

                        if (themesAboveMaxThemeNumber != null)
                        {
                            foreach (VeldafenTheme theme in themesAboveMaxThemeNumber)
                            {
                                // Deletes are awaited one at a time. If one throws, the catch
                                // below marks the controller as not responding, and no themes are
                                // stored for it at all.
                                await _controllerCommunicationService.DeleteThemeAsync(controller, theme);

                                // The lookup matches on ThemeIndex because the clone holds
                                // different objects from those in themes.
                                var themeToRemove = themes.FirstOrDefault(t => (t.ThemeIndex == theme.ThemeIndex));

                                if (themeToRemove != null)
                                {
                                    themes.Remove(themeToRemove);
                                }
                            }
                        }
                    }

                    controllerThemesConcurrentDict.TryAdd(controller, themes);
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            try
            {
                controllerThemesDict = controllerThemesConcurrentDict.ToDictionary(entry => entry.Key, entry => entry.Value);

                AlertUserOfPossibleCommunicationErrors(unreachableControllers);
            }
            catch (Exception) { }

            return controllerThemesDict;
        }

        /// <summary>
        /// Controllers are matched by an ordinal comparison of IP address. An input that repeats an
        /// IP adds only its first entry, because the second one finds the first already in the bag.
        /// The duplicate-check event receives a snapshot taken before the controller is added.
        /// </summary>
        public void AddLocalControllersToInMemoryControllerList(IEnumerable<VeldafenController> controllersToAdd, string originatingMethod = "ControllerCommAndData.AddLocalControllersToInMemoryControllerList")
        {
            foreach (var controller in controllersToAdd)
            {
                var controllerInMemoryDb = ControllersFound.FirstOrDefault(c => (string.Equals(c.IpAddress, controller.IpAddress)));
                if (controllerInMemoryDb != null)
                {
                    continue;
                }

                var eventData = new CheckForDuplicateControllerData()
                {
                    OriginatingMethod = originatingMethod,
                    ControllerList = new ConcurrentBag<VeldafenController>(ControllersFound),
                    ControllerBeingAdded = controller
                };
                _eventAggregator.GetEvent<CheckForDuplicateControllerEvent>().Publish(eventData);

                ControllersFound.Add(controller);
            }
        }

        /// <summary>
        /// The bag is emptied in place rather than replaced. Holders of the same instance see it
        /// empty, and no property-change notification is raised.
        /// </summary>
        public void ClearControllersFound()
        {
            while (!ControllersFound.IsEmpty)
            {
                VeldafenController controller;
                ControllersFound.TryTake(out controller);
            }
        }

        /// <summary>
        /// Each stored controller is asked for its name in parallel, with two attempts and no
        /// alert. A controller that answers gets its name refreshed and is returned. One that does
        /// not answer is deleted from the database unless it was added manually. A manually added
        /// controller that does not answer stays stored but is left out of the result. The order of
        /// the result is arbitrary.
        /// </summary>
        public async Task<IList<VeldafenController>> GetRespondingControllersFromDatabase()
        {
            var controllerList = await _veldafenRepository.GetAllControllersFromDatabase();
            var respondingControllerList = new ConcurrentBag<VeldafenController>();

            await Task.WhenAll(controllerList.Select(async (controller) =>
            {
                var controllerName = await GetNameForController(controller, false, 2);

                if (!string.IsNullOrWhiteSpace(controllerName))
                {
                    controller.Name = controllerName;
                    respondingControllerList.Add(controller);
                }
                else if (!controller.IsManuallyAdded)
                {
                    await _veldafenRepository.DeleteControllerFromDatabaseAsync(controller);
                }
            }));

            return respondingControllerList.ToList();
        }

        /// <summary>
        /// IsResponding is set to true only when a non-empty name comes back. An empty name without
        /// an exception leaves the flag unchanged. The unreachable list is filled only in the
        /// catch, so only exceptions can lead to an alert.
        /// </summary>
        public async Task<string> GetNameForController(VeldafenController controller, bool shouldShowErrorAlert = true, int attempts = 5)
        {
            var unreachableControllers = new List<VeldafenController>();
            var controllerName = default(string);

            try
            {
                controllerName = await _controllerCommunicationService.GetName(controller, attempts);

                if (!string.IsNullOrWhiteSpace(controllerName))
                {
                    controller.IsResponding = true;
                }
            }
            catch (Exception)
            {
                unreachableControllers.Add(controller);
                // On failure, every in-memory controller with the same IP is marked as not
                // responding. The passed instance itself changes only if it is one of those
                // entries.
                foreach (VeldafenController c in ControllersFound)
                {
                    if (string.Equals(c.IpAddress, controller.IpAddress))
                    {
                        c.IsResponding = false;
                    }
                }
            }

            // A null name is returned as an empty string, so callers can rely on
            // string.IsNullOrWhiteSpace to detect a failure.
            if (!shouldShowErrorAlert)
                return controllerName ?? string.Empty;

            try
            {
                AlertUserOfPossibleCommunicationErrors(unreachableControllers);
            }
            catch (Exception) { }

            return controllerName ?? string.Empty;
        }

        /// <summary>
        /// Only entries whose IsResponding is exactly false are retried, and the null-conditional
        /// access skips null entries. Unlike GetNameForController, this method catches no
        /// exception, so a throwing GetName faults the returned task.
        /// </summary>
        public async Task PingNonRespondingControllersAsync()
        {
            if (ControllersFound == null)
            {
                return;
            }

            await Task.WhenAll(ControllersFound.Where(c => c?.IsResponding == false).Select(async controller =>
            {
                var controllerName = await _controllerCommunicationService.GetName(controller, 5);
                controller.IsResponding = !string.IsNullOrWhiteSpace(controllerName);
            }));
        }

        /// <summary>
        /// Discovery runs only when the bag is empty. A set that is partly filled or stale is left
        /// as it is.
        /// </summary>
        public async Task CheckForControllersAsync()
        {
            if (!ControllersFound.Any())
            {
                await DiscoverAndPopulateControllersFoundAsync();
            }
        }

        /// <summary>
        /// Without a selected site, an empty list is returned and the loader is never called.
        /// </summary>
        public async Task<IEnumerable<VeldafenController>> LoadControllersFromCloudDb()
        {
            if (!_currentSiteRepo.CurrentSiteIsSelected())
            {
                return new List<VeldafenController>();
            }

            var currentSite = _currentSiteRepo.GetCurrentSite();
            var controllerInfoList = await _siteControllersLoader.Execute(currentSite.Guid);

            // Select is deferred. VeldafenCloudController.Create runs only when the result is
            // enumerated, and each enumeration builds new controller objects.
            return controllerInfoList.Select(controllerData => VeldafenCloudController.Create(controllerData.SerialNumber,
                                                                                           controllerData.CustomName));
        }

        /// <summary>
        /// The bag is cleared first, so it holds only the current site's controllers. Cloud
        /// controllers are added without any IP or serial check; only the duplicate-check event is
        /// published.
        /// </summary>
        private async Task RepopulateControllersFromCloudDb()
        {
            ClearControllersFound();

            try
            {
                var controllerList = await LoadControllersFromCloudDb();
                foreach (var controller in controllerList)
                {
                    var eventData = new CheckForDuplicateControllerData()
                    {
                        OriginatingMethod = "ControllerCommAndData.RepopulateControllersFromCloudDb",
                        ControllerList = new ConcurrentBag<VeldafenController>(ControllersFound),
                        ControllerBeingAdded = controller
                    };
                    _eventAggregator.GetEvent<CheckForDuplicateControllerEvent>().Publish(eventData);

                    ControllersFound.Add(controller);
                }
            }
            catch (Exception ex)
            {
                // Controllers added before the failure stay in the bag. The user sees the
                // exception message, and the exception is also sent to analytics.
                var action = AlertActionBuilder(AppResources.Generic_GetControllerFailureDialogBox_Text,
                                                ex.Message,
                                                AppStrings.OK_BUTTON_TEXT);

                _deviceService.BeginInvokeOnMainThread(action);
                Utilities.PublishExceptionToAnalytics(ex);
            }
        }


        /// <summary>
        /// Database controllers are added first, so the mDNS loop below can recognise them by IP
        /// and update them instead of adding them again.
        /// </summary>
        private async Task DiscoverAndPopulateControllersWithMdnsAndSqLite()
        {
            var dbControllerList = await GetRespondingControllersFromDatabase();
            AddLocalControllersToInMemoryControllerList(dbControllerList, "ControllerCommAndData.PopulateControllersWithSqLite");

            var mdnsControllerList = await _zeroConfService.DiscoverControllersAsync();
            foreach (var controller in mdnsControllerList)
            {
                // Unlike the database pass, this call uses the default five attempts and shows an
                // alert when the request throws.
                var name = await GetNameForController(controller, true);

                controller.Name = name;
                if (string.IsNullOrWhiteSpace(name))
                {
                    controller.IsResponding = false;
                }

                // A newly seen IP is saved to the database and added even when it returned no
                // name, in which case it is added as not responding.
                var controllerInMemoryDb = ControllersFound.FirstOrDefault(c => (c.IpAddress == controller.IpAddress));
                if (controllerInMemoryDb == null)
                {
                    await _veldafenRepository.SaveVeldafenControllerToDatabase(controller);

                    var eventData = new CheckForDuplicateControllerData()
                    {
                        OriginatingMethod = "ControllerCommAndData.DiscoverControllersWithMdns",
                        ControllerList = new ConcurrentBag<VeldafenController>(ControllersFound),
                        ControllerBeingAdded = controller
                    };
                    _eventAggregator.GetEvent<CheckForDuplicateControllerEvent>().Publish(eventData);

                    ControllersFound.Add(controller);
                }
                else if (!string.IsNullOrWhiteSpace(controller.Name))
                {
                    // For an IP already in the bag, the name and mDNS name are updated only when a
                    // name was returned. An empty result never overwrites a known name.
                    controllerInMemoryDb.Name = controller.Name;
                    controllerInMemoryDb.MdnsName = controller.MdnsName;
                }
            }
        }

        /// <summary>
        /// The first occurrence of each controller is kept. The key is the serial number in cloud
        /// mode and the IP address otherwise. Each later occurrence is dropped and reported as an
        /// analytics event.
        /// </summary>
        private List<VeldafenController> FilterOutDuplicateControllers(IEnumerable<VeldafenController> controllerList)
        {
            var nonDuplicateControllerList = new List<VeldafenController>();

            foreach (var controller in controllerList)
            {
                var isDuplicate = _authenticationData.IsVeldafenAppInCloudMode() ?
                                  CheckForDuplicateCloudController(nonDuplicateControllerList, controller) :
                                  CheckForDuplicateWiFiController(nonDuplicateControllerList, controller);

                if (!isDuplicate)
                {
                    nonDuplicateControllerList.Add(controller);
                }
                else
                {
                    var errorData = new AzureAnalyticsData("", null)
                    {
                        EventType = "Duplicate Controller",
                        EventArgs = new Dictionary<string, string>()
                        {
                            { "Originating Method", "ControllerCommAndData.AlertUserOfPossibleCommunicationErrors" },
                            { "Duplicate Controller Name", controller.Name }
                        }
                    };
                    _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(errorData);
                }
            }

            return nonDuplicateControllerList;
        }

        private static bool CheckForDuplicateCloudController(IEnumerable<VeldafenController> nonDuplicateControllerList,
                                                             VeldafenController controllerToAdd)
        {
            return nonDuplicateControllerList.Any(c => c.SerialNumber == controllerToAdd.SerialNumber);
        }

        private static bool CheckForDuplicateWiFiController(IEnumerable<VeldafenController> nonDuplicateControllerList,
                                                            VeldafenController controllerToAdd)
        {
            return nonDuplicateControllerList.Any(c => c.IpAddress == controllerToAdd.IpAddress);
        }
    }
}
