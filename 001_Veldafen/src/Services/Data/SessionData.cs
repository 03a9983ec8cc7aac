/*
 * Keeps the app's in-memory colors, groups, themes and schedules for the current site in step with
 * every controller in the shared ControllersFound bag and with per-site secure storage. A typical
 * write runs CheckForControllersAsync and PingNonRespondingControllersAsync, sends the command
 * concurrently to each controller flagged IsResponding, flags any controller that throws as not
 * responding, and hands those controllers to AlertUserOfPossibleCommunicationErrorsAsync. It then
 * updates the local collection and saves it as JSON under a data name plus the site Guid. Read
 * paths gather each controller's list, choose a winning controller by counting pairwise matches,
 * and push the winner's data to controllers that differ. PreCache methods prefer stored JSON and
 * fall back to a full controller sync when nothing usable is stored.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Site.CurrentSite.Interfaces;
using Prism.Events;
using Prism.Mvvm;
using Xamarin.Essentials.Interfaces;
using Veldafen.Services.Constants;
using Veldafen.Services.Data.ThemeSync;
using Veldafen.Utils;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Veldafen.Services.Schedule;
using Veldafen.Services.Data.Controller;
using Veldafen.Services.Database;
using Veldafen.Services.Data.Color;

namespace Veldafen.Services.Data
{
    /// <summary>
    /// Deriving from Prism's BindableBase lets the setters below use SetProperty, which raises
    /// PropertyChanged only when the new reference differs from the backing field.
    /// </summary>
    public class SessionData : BindableBase, ISessionData
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IControllerCommunicationService _controllerCommunicationService;
        private readonly IVeldafenRepository _veldafenRepository;
        /// <summary>
        /// Owns the ControllersFound bag that every fan-out below iterates, plus discovery, pinging
        /// and alerting, so state changed here, such as IsResponding flags, is seen by every other
        /// user of that object.
        /// </summary>
        private readonly IControllerCommAndData _controllerCommAndData;
        private readonly IPopulateUnusedSchedules _populateUnusedSchedules;
        private readonly IColorData _colorData;
        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly ISecureStorage _secureStorage;

        /// <summary>
        /// Used only as SetProperty's backing field for change notification; the ControllerColors
        /// getter reads the collection held by _colorData instead.
        /// </summary>
        private ObservableCollection<VeldafenColor> _controllerColors = new ObservableCollection<VeldafenColor>();
        private ObservableCollection<VeldafenTheme> _controllerThemes = new ObservableCollection<VeldafenTheme>();
        private ObservableCollection<VeldafenGroup> _controllerGroups = new ObservableCollection<VeldafenGroup>();
        private ObservableCollection<VeldafenSchedule> _controllerSchedules = new ObservableCollection<VeldafenSchedule>();
        /// <summary>
        /// Like _controllerColors, this field only drives PropertyChanged; the live controller bag
        /// is the one held by _controllerCommAndData.
        /// </summary>
        private ConcurrentBag<VeldafenController> _controllersFound = new ConcurrentBag<VeldafenController>();

        public SessionData(
                IEventAggregator eventAggregator,
                IControllerCommunicationService controllerCommunicationService,
                IControllerCommAndData controllerCommAndData,
                IVeldafenRepository veldafenRepository,
                IPopulateUnusedSchedules populateUnusedSchedules,
                IColorData colorData,
                ISecureStorage secureStorage,
                ICurrentSiteRepo currentSiteRepo
            )
        {
            // Dependencies are stored before the subscriptions below, because the handlers read
            // these fields as soon as an event arrives.
            _eventAggregator = eventAggregator;
            _controllerCommunicationService = controllerCommunicationService;
            _veldafenRepository = veldafenRepository;
            _controllerCommAndData = controllerCommAndData;
            _populateUnusedSchedules = populateUnusedSchedules;
            _colorData = colorData;
            _secureStorage = secureStorage;
            _currentSiteRepo = currentSiteRepo;
            
            // From construction on, delete requests published through the aggregator reach this
            // instance; both handlers are async void, so publishers cannot await the controller
            // round trips they start.
            _eventAggregator.GetEvent<DeleteGroupFromAllControllersRequestedEvent>().Subscribe(OnDeleteGroupFromAllControllersRequested);
            _eventAggregator.GetEvent<DeleteThemeFromAllControllersRequestedEvent>().Subscribe(OnDeleteThemeFromAllControllersRequested);
        }

        /// <summary>
        /// Leaves every injected field null and subscribes to nothing, so only members that never
        /// reach those fields can be used on an instance built this way.
        /// </summary>
        public SessionData()
        {
        }

        public ObservableCollection<VeldafenColor> ControllerColors
        {
            get => _colorData.ControllerColors;
            // The value is written into _colorData first so the getter returns it, then
            // SetProperty stores it in the local field and raises PropertyChanged if the reference
            // changed.
            set
            {
                _colorData.ControllerColors = value;
                SetProperty(ref _controllerColors, value);
            }
        }

        public ObservableCollection<VeldafenTheme> ControllerThemes
        {
            get => _controllerThemes;
            set => SetProperty(ref _controllerThemes, value);
        }

        /// <summary>
        /// Merging, clearing and pre-caching replace this collection as a whole, which notifies
        /// bound views through SetProperty; adding, removing or editing items goes through the
        /// collection's own change events instead.
        /// </summary>
        public ObservableCollection<VeldafenGroup> ControllerGroups
        {
            get => _controllerGroups;
            set => SetProperty(ref _controllerGroups, value);
        }

        public ObservableCollection<VeldafenSchedule> ControllerSchedules
        {
            get => _controllerSchedules;
            set => SetProperty(ref _controllerSchedules, value);
        }

        public ConcurrentBag<VeldafenController> ControllersFound
        {
            get => _controllerCommAndData.ControllersFound;
            // Replacing the bag in _controllerCommAndData changes which controllers all later
            // fan-outs reach; the local field only exists so SetProperty can raise
            // PropertyChanged.
            set
            {
                _controllerCommAndData.ControllersFound = value;
                SetProperty(ref _controllersFound, value);
            }
        }

        /// <summary>
        /// A null theme returns at once; otherwise the theme's group list is sent to every
        /// responding controller, and the local copy is only changed and saved when a theme with
        /// the same ThemeIndex is already in ControllerThemes.
        /// </summary>
        public async Task SetGroupsInTheme(VeldafenTheme theme)
        {
            if (theme == null) { return; }

            await WrapSimpleSetterCommands(
                async controller => await _controllerCommunicationService.SetThemeGroups(
                    controller, theme));

            // A theme that is new to the app is not found here, so nothing is saved by this
            // method; AddThemeAsync relies on that and adds and saves the theme itself afterwards.
            VeldafenTheme selectedTheme = ControllerThemes
                .FirstOrDefault(t => t.ThemeIndex == theme.ThemeIndex);

            if (selectedTheme != null)
            {
                selectedTheme.GroupsInTheme = theme.GroupsInTheme;

                await ResaveThemesToSecureStorage();
            }
        }

        /// <summary>
        /// Shared template for commands that need no per-controller result: refresh and ping, run
        /// wrappedCommand for each responding controller in parallel, then report failures.
        /// Controllers already flagged as not responding are skipped without being reported.
        /// </summary>
        private async Task WrapSimpleSetterCommands(Func<VeldafenController, Task> wrappedCommand)
        {
            await CheckForControllersAsync();
            await PingNonRespondingControllersAsync();

            var unreachableControllers = new List<VeldafenController>();

            // Task.WhenAll waits until every controller's call has finished or failed, so a
            // failure on one controller never stops the others from receiving the command.
            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        await wrappedCommand(controller);
                    }
                }
                catch (Exception)
                {
                    // Clearing IsResponding makes every later fan-out skip this controller until
                    // something sets the flag again, which keeps one dead controller from slowing
                    // each command with repeated failures.
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            // Any exception from the alert step is swallowed, so a failure to show the alert
            // cannot undo or abort the controller work that has already been done.
            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public async Task PingNonRespondingControllersAsync()
        {
            await _controllerCommAndData.PingNonRespondingControllersAsync();
        }

        /// <summary>
        /// Forwards the computed on/off state to the shared controller data; callers here derive it
        /// as whether any local group has Intensity above 0.
        /// </summary>
        private void SetMasterPowerSwitchState(bool isAtLeastOneLightOn)
        {
            _controllerCommAndData.SetMasterPowerSwitchState(isAtLeastOneLightOn);
        }

        internal async Task OnDiscoveryStoppedAsync()
        {
            await _controllerCommAndData.OnDiscoveryStoppedAsync();
        }

        /// <summary>
        /// Runs up to two full passes over the controllers, a rename pass and then an edit pass,
        /// before mirroring the edit into ControllerGroups, saving groups and renaming the group
        /// inside every theme.
        /// </summary>
        public async Task EditOrRenameGroupOnAllControllers(GroupEditEventArgs groupEventArgs)
        {
            await CheckForControllersAsync();
            await PingNonRespondingControllersAsync();

            var unreachableControllers = new List<VeldafenController>();

            // The rename pass runs only when the name changed ignoring case; changing only letter
            // case, for example "Porch" to "porch", skips RenameGroup and sends only EditGroup.
            if (!string.Equals(groupEventArgs.OriginalGroupName, groupEventArgs.EditedGroup.Name,
                StringComparison.OrdinalIgnoreCase))
            {
                await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
                {
                    try
                    {
                        if (controller.IsResponding)
                        {
                            await _controllerCommunicationService.RenameGroup(controller, groupEventArgs);
                        }
                    }
                    catch (Exception)
                    {
                        unreachableControllers.Add(controller);
                        controller.IsResponding = false;
                    }
                }));
            }

            // This pass starts only after every rename has finished. A controller that failed to
            // rename is now flagged as not responding, so it is skipped here and appears in
            // unreachableControllers at most once.
            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller => 
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        await _controllerCommunicationService.EditGroup(controller, groupEventArgs.EditedGroup);
                    }
                }
                catch (Exception)
                {
                    unreachableControllers.Add(controller);
                    controller.IsResponding = false;
                }
            }));

            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            }
            catch (Exception)
            {
                // ignored
            }
            
            // The local group is found by GroupNumber, so the edit may change anything except the
            // number; all four fields are copied onto the existing object so views bound to it see
            // the change.
            VeldafenGroup groupToEdit = ControllerGroups
                .FirstOrDefault(g => g.GroupNumber == groupEventArgs.EditedGroup.GroupNumber);

            if (groupToEdit != null)
            {
                groupToEdit.ColorId = groupEventArgs.EditedGroup.ColorId;
                groupToEdit.GroupColor = groupEventArgs.EditedGroup.GroupColor;
                groupToEdit.GroupNumber = groupEventArgs.EditedGroup.GroupNumber;
                groupToEdit.Name = groupEventArgs.EditedGroup.Name;

                await ResaveGroupsToSecureStorage();
                
                // update groups in themes
                await UpdateGroupNameInRelatedThemes(groupToEdit);
            }
            else
            {
                // Controllers have already been updated by the time this throws, so a missing
                // local group leaves the controllers changed while ControllerGroups and secure
                // storage keep the old data.
                throw new InvalidOperationException(
                    string.Format(Views.Resources.Languages.AppResources.GroupsPage_EditedGroupNotInListError_text,
                    groupEventArgs.EditedGroup));
            }
        }

        /// <summary>
        /// Themes hold their own group objects, so a renamed group must be renamed in each theme's
        /// GroupsInTheme, matched by GroupNumber; each theme's GroupsInTheme is read without a null
        /// check.
        /// </summary>
        public async Task UpdateGroupNameInRelatedThemes(VeldafenGroup groupToEdit)
        {
            foreach (VeldafenTheme theme in ControllerThemes)
            {
                VeldafenGroup matchingGroupInTheme = theme.GroupsInTheme.FirstOrDefault(g => g.GroupNumber == groupToEdit.GroupNumber);

                if (matchingGroupInTheme != null)
                {
                    matchingGroupInTheme.Name = groupToEdit.Name;
                }
            }

            // Themes are saved even when no theme held the group, so one call always rewrites the
            // stored theme JSON once.
            await ResaveThemesToSecureStorage();
        }

        /// <summary>
        /// Declared async void so it can serve as an event-style handler; callers cannot await it,
        /// and an exception from AddThemeAsync surfaces on the synchronization context rather than
        /// to the caller.
        /// </summary>
        internal async void OnAddThemeRequested(VeldafenTheme theme)
        {
            await AddThemeAsync(theme);
        }

        /// <summary>
        /// The order matters: the theme is created on the controllers, then its groups are sent,
        /// and only then is it added to ControllerThemes and saved. Moving the Add earlier would
        /// let SetGroupsInTheme find it and save twice.
        /// </summary>
        public async Task AddThemeAsync(VeldafenTheme theme)
        {
            await WrapSimpleSetterCommands(async controller =>
            {
                await _controllerCommunicationService.AddThemeAsync(controller, theme);
            });

            await SetGroupsInTheme(theme);

            ControllerThemes.Add(theme);

            // Storage keys are the data name joined with the current site's Guid, so each site
            // keeps separate theme, group, color and schedule lists in secure storage.
            string guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            string controllerThemesSerialized = JsonConvert.SerializeObject(ControllerThemes);
            await _secureStorage.SetAsync("controllerThemes" + guidOfCurrentSite, controllerThemesSerialized);
        }

        private async void OnDeleteThemeFromAllControllersRequested(VeldafenTheme themeToDelete)
        {
            await DeleteThemeFromAllControllers(themeToDelete);
        }

        /// <summary>
        /// A null theme is ignored before any controller traffic; otherwise the theme is cleared
        /// and deleted on each responding controller, then removed locally by ThemeIndex and the
        /// remaining list saved.
        /// </summary>
        public async Task DeleteThemeFromAllControllers(VeldafenTheme themeToDelete)
        {
            if (themeToDelete == null) { return; }
            var unreachableControllers = new List<VeldafenController>();

            await CheckForControllersAsync();
            await PingNonRespondingControllersAsync();

            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        // Both calls run in order on the same controller, and the delete is only
                        // sent if the clear succeeded, because an exception from the clear jumps
                        // straight to the catch.
                        await _controllerCommunicationService.ClearAThemeAsync(controller, themeToDelete.ThemeIndex);
                        await _controllerCommunicationService.DeleteThemeAsync(controller, themeToDelete);
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            }
            catch (Exception)
            {
                // ignored
            }

            // The local match is by ThemeIndex rather than by reference, so a theme object built
            // elsewhere with the same index still removes the stored entry.
            VeldafenTheme themeToRemove = ControllerThemes
                .FirstOrDefault(t => t.ThemeIndex == themeToDelete.ThemeIndex);

            if (themeToRemove != null)
            {
                ControllerThemes.Remove(themeToRemove);

                var controllerThemesSerialized = JsonConvert.SerializeObject(ControllerThemes);
                var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
                await _secureStorage.SetAsync("controllerThemes" + guidOfCurrentSite, controllerThemesSerialized);
            }
        }

        /// <summary>
        /// A null group returns before any controller is contacted; unlike most write paths, this
        /// one pings without first calling CheckForControllersAsync.
        /// </summary>
        public async Task EditGroupOnAllControllers(VeldafenGroup editedGroup)
        {
            var unreachableControllers = new List<VeldafenController>();
            if (editedGroup == null) { return; }

            await PingNonRespondingControllersAsync();

            // Select is lazy, so no EditGroup call is made when tasks is assigned; the lambdas
            // only start running when Task.WhenAll enumerates tasks further down.
            var tasks = _controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        await _controllerCommunicationService.EditGroup(controller, editedGroup);
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            });

            // Because of that deferral, the local group, found by GroupNumberInt, is updated
            // before any controller receives the edit, and UpdateFromSchedule-style copying means
            // bound views change immediately; a missing local group is silently skipped.
            ControllerGroups.FirstOrDefault(g =>
                    g.GroupNumberInt == editedGroup.GroupNumberInt)?
                .UpdateFromGroup(editedGroup);

            await Task.WhenAll(tasks);

            // Groups are saved after all sends finish whether or not any controller failed, so
            // storage follows the local list, not what the controllers accepted.
            var controllerGroupsSerialized = JsonConvert.SerializeObject(ControllerGroups);
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerGroups" + guidOfCurrentSite, controllerGroupsSerialized);

            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private async void OnDeleteGroupFromAllControllersRequested(VeldafenGroup groupToDelete)
        {
           await DeleteGroupFromAllControllersAsync(groupToDelete);
        }

        /// <summary>
        /// The target is found in ControllerGroups by exact, case-sensitive Name; if no local group
        /// has that name the method returns after the refresh and ping, without contacting any
        /// controller.
        /// </summary>
        internal async Task DeleteGroupFromAllControllersAsync(VeldafenGroup groupToDelete)
        {
            await CheckForControllersAsync();
            
            var unreachableControllers = new List<VeldafenController>();

            await PingNonRespondingControllersAsync();

            var group = ControllerGroups.FirstOrDefault(g => g.Name == groupToDelete.Name);

            if (group == null) { return; }

            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        // The caller's groupToDelete object is what is sent to the controllers,
                        // while the local object found by name is what gets removed from
                        // ControllerGroups.
                        await _controllerCommunicationService.DeleteGroup(controller, groupToDelete);
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            }
            catch (Exception)
            {
                //ignore
            }

            // Removal and the save that follows happen even when some controllers failed, so those
            // controllers may still hold the group until a later sync deletes it.
            ControllerGroups.Remove(group);

            var controllerGroupsSerialized = JsonConvert.SerializeObject(ControllerGroups);
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerGroups" + guidOfCurrentSite, controllerGroupsSerialized);
        }

        /// <summary>
        /// Full schedule sync: read every responding controller's schedule list, let
        /// ScheduleListSyncUtility pick a winning entry, pass its list to the unused-schedule
        /// filler, then replace ControllerSchedules and save it.
        /// </summary>
        public async Task<ObservableCollection<VeldafenSchedule>> GetScheduleListOrchestratorAsync()
        {
            await CheckForControllersAsync();
            await PingNonRespondingControllersAsync();

            var scheduleListsFromEachControllerDict = await GetScheduleListFromAllControllersAsync();

            var winningOrderedDict = ScheduleListSyncUtility
                .GetWinningScheduleList(scheduleListsFromEachControllerDict);

            // When the winning entry's value is null, a null list is passed on to
            // PopulateUnusedSchedules rather than an empty one.
            var winningScheduleList = winningOrderedDict.Value?.ToList();

            var completeScheduleList = await PopulateUnusedSchedules(winningScheduleList);

            // Assigning through the property, instead of changing the old collection, raises
            // PropertyChanged so bound schedule views rebind to the new list.
            ControllerSchedules = completeScheduleList;
            
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerSchedules" + guidOfCurrentSite, JsonConvert.SerializeObject(ControllerSchedules));

            return ControllerSchedules;
        }

        /// <summary>
        /// Builds a map from each responding controller to its schedule list; ConcurrentDictionary
        /// is used because the per-controller lambdas write to it in parallel.
        /// </summary>
        private async Task<ConcurrentDictionary<VeldafenController, ObservableCollection<VeldafenSchedule>>>
            GetScheduleListFromAllControllersAsync()
        {
            var unreachableControllers = new List<VeldafenController>();
            var controllerScheduleListDict =
                new ConcurrentDictionary<VeldafenController, ObservableCollection<VeldafenSchedule>>();

            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        var scheduleList =
                            await _controllerCommunicationService.GetScheduleListAsync(
                                controller);
                        controllerScheduleListDict.TryAdd(controller, scheduleList);
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            // Unlike the wrapped write paths, this alert call is not inside a try/catch, so an
            // exception from alerting reaches the calling sync method.
            await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            return controllerScheduleListDict;
        }

        /// <summary>
        /// ControllersFound is copied with ToList so the filler works on a fixed snapshot even if
        /// the shared bag is replaced while it runs.
        /// </summary>
        internal async Task<ObservableCollection<VeldafenSchedule>> PopulateUnusedSchedules(
            List<VeldafenSchedule> winningScheduleList)
        {
            return await _populateUnusedSchedules.Execute(winningScheduleList, _controllerCommAndData.ControllersFound.ToList());
        }

        /// <summary>
        /// Sends one schedule command to a chosen set of controllers rather than to every
        /// controller; unlike most fan-outs it neither refreshes nor pings first, so controllers
        /// flagged as not responding are just skipped.
        /// </summary>
        internal async Task SendScheduleUpdatesToControllerSubset(VeldafenSchedule schedule,
            IEnumerable<VeldafenController> controllersToSelect, string apiCommandToCall)
        {
            var unreachableControllers = new List<VeldafenController>();

            await Task.WhenAll(controllersToSelect.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        // apiCommandToCall is matched with ordinal, case-sensitive equality:
                        // "SetSchedule" adds or edits, "ClearSchedule" clears by ScheduleIndex,
                        // and any other text sends nothing to any controller.
                        if (string.Equals(apiCommandToCall, "SetSchedule"))
                        {
                            await _controllerCommunicationService
                                .AddOrEditSchedule(controller, schedule);
                        }
                        else if (string.Equals(apiCommandToCall, "ClearSchedule"))
                        {
                            await _controllerCommunicationService
                                .ClearScheduleAsync(controller, schedule.ScheduleIndex);
                        }
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
        }

        /// <summary>
        /// Syncs a single schedule slot: read it from each responding controller, pick and push a
        /// winner, attach colors, and merge it into ControllerSchedules; an empty VeldafenSchedule
        /// comes back when no winner exists.
        /// </summary>
        public async Task<VeldafenSchedule> GetScheduleFromAllControllersAsync(int scheduleIndex)
        {
            await CheckForControllersAsync();
            await PingNonRespondingControllersAsync();

            var controllerScheduleDict = await GetControllerScheduleDictionaryAsync(scheduleIndex);

            var winningSchedule = await SyncSingleScheduleToAllControllersAsync(controllerScheduleDict);

            return winningSchedule;
        }

        /// <summary>
        /// A null winner, which happens when no controller answered or any answer was null, returns
        /// a new empty schedule and leaves ControllerSchedules untouched.
        /// </summary>
        private async Task<VeldafenSchedule> SyncSingleScheduleToAllControllersAsync(
            ConcurrentDictionary<VeldafenController, VeldafenSchedule> controllerScheduleDict)
        {
            var winningSchedule = await ResolveScheduleDifferencesOnControllersAsync(controllerScheduleDict);

            if (winningSchedule == null) { return new VeldafenSchedule(); }

            winningSchedule = await AssignColorToScheduleEvents(winningSchedule);

            var foundSchedule = ControllerSchedules.FirstOrDefault(s => s.ScheduleIndex == winningSchedule.ScheduleIndex);

            if (foundSchedule != null)
            {
                // An existing entry is updated in place so views holding that object see the new
                // data; a schedule index not yet known locally is appended and sorted into place
                // below.
                foundSchedule.UpdateFromSchedule(winningSchedule);
            }
            else
            {
                ControllerSchedules.Add(winningSchedule);
            }

            // Rebuilding a sorted collection and assigning it both orders entries by ScheduleIndex
            // and raises PropertyChanged; for indexes 3, 0 and 1 the new list reads 0, 1, 3.
            ControllerSchedules = new ObservableCollection<VeldafenSchedule>(
                ControllerSchedules.OrderBy(cs => cs.ScheduleIndex));

            return winningSchedule;
        }

        /// <summary>
        /// Collects the schedule at scheduleIndex from each responding controller; a null reply is
        /// stored as is, which later makes ResolveScheduleDifferencesOnControllersAsync return null
        /// for the whole slot.
        /// </summary>
        private async Task<ConcurrentDictionary<VeldafenController, VeldafenSchedule>> GetControllerScheduleDictionaryAsync(
            int scheduleIndex)
        {
            var unreachableControllers = new List<VeldafenController>();
            var controllerScheduleDict =
                new ConcurrentDictionary<VeldafenController, VeldafenSchedule>();

            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        var schedule =
                            await _controllerCommunicationService.GetScheduleAsync(
                                controller, scheduleIndex);
                        controllerScheduleDict.TryAdd(controller, schedule);
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            return controllerScheduleDict;
        }

        /// <summary>
        /// A null schedule yields a new empty one. Colors are fetched from the controllers only
        /// when the shared color list is null or empty, then each event's ColorNumber is matched
        /// against ColorIdInt.
        /// </summary>
        internal async Task<VeldafenSchedule> AssignColorToScheduleEvents(VeldafenSchedule schedule)
        {
            if (schedule == null) { return new VeldafenSchedule(); }

            if (_colorData.ControllerColors == null || _colorData.ControllerColors.Count == 0)
            {
                await GetColorsFromAllControllersAsync();
            }

            // The loop runs to EventsCount and indexes ScheduleEvents directly; an event whose
            // color number matches no known color keeps whatever EventColor it already had.
            for (int eventIndex = 0; eventIndex < schedule.EventsCount; eventIndex++)
            {
                var foundColor = _colorData.ControllerColors
                    .FirstOrDefault(c => c.ColorIdInt == schedule.ScheduleEvents[eventIndex].ColorNumber);

                if (foundColor != null)
                {
                    schedule.ScheduleEvents[eventIndex].EventColor = foundColor;
                }
            }

            return schedule;
        }

        /// <summary>
        /// Picks the schedule most controllers agree on, pushes it to the controllers whose copy
        /// differs, and returns it; null is returned for a null or empty map, or when any
        /// controller's schedule is null.
        /// </summary>
        internal async Task<VeldafenSchedule> ResolveScheduleDifferencesOnControllersAsync(
            ConcurrentDictionary<VeldafenController, VeldafenSchedule> controllerScheduleDict)
        {
            if (controllerScheduleDict == null || controllerScheduleDict.IsEmpty ||
                controllerScheduleDict.Any(kvp => kvp.Value == null))
            {
                return null;
            }

            // Sorting by event count puts fuller schedules first, so pairs are compared in that
            // order; the vote ranking below breaks ties on event count as well.
            var orderedControllersScheduleDict = controllerScheduleDict
                .OrderByDescending(kvp => kvp.Value.ScheduleEvents.Count)
                .ToDictionary(orderedKvp => orderedKvp.Key, orderedKvp => orderedKvp.Value);

            // Votes are keyed by the whole controller/schedule pair; lookups with pairs from the
            // sorted copy still hit because they hold the same controller and schedule objects and
            // KeyValuePair compares its fields.
            var controllerVotes =
                new Dictionary<KeyValuePair<VeldafenController, VeldafenSchedule>, int>();

            foreach (var schedule in controllerScheduleDict)
            {
                controllerVotes.Add(schedule, 0);
            }

            // Each unordered pair is compared once, and every IsEqualTo match gives both sides a
            // vote. Example: A and B hold equal four-event schedules and C a two-event one, giving
            // A 1, B 1, C 0.
            for (var i = 0; i < orderedControllersScheduleDict.Count; i++)
            {
                var controllerSchedule =
                    orderedControllersScheduleDict.ElementAt(i);

                for (var j = i + 1; j < orderedControllersScheduleDict.Count; j++)
                {
                    var comparisonSchedule =
                        orderedControllersScheduleDict.ElementAt(j);

                    if (controllerSchedule.Value.IsEqualTo(comparisonSchedule.Value))
                    {
                        controllerVotes[controllerSchedule]++;
                        controllerVotes[comparisonSchedule]++;
                    }
                }
            }

            // Ranking is by votes, then event count, then color controllers ahead of others. In
            // the A, B, C example, A and B tie on both votes and events, so IsColorController
            // decides and C loses.
            var rankedControllerVoteList = controllerVotes
                .OrderByDescending(cv => cv.Value)
                .ThenByDescending(cv => cv.Key.Value.ScheduleEvents.Count)
                .ThenByDescending(cv => cv.Key.Key.IsColorController)
                .ToDictionary(orderedKvp => orderedKvp.Key, orderedKvp => orderedKvp.Value);

            var winningController = rankedControllerVoteList.FirstOrDefault().Key.Key;
            var winningSchedule = rankedControllerVoteList.FirstOrDefault().Key.Value;

            // Controllers whose copy is not IsEqualTo the winner receive it through SetSchedule
            // before the winner is returned, so all responding controllers end up holding the same
            // schedule.
            await AddOrEditScheduleOnOutOfSyncControllers(winningSchedule, controllerScheduleDict);

            return controllerScheduleDict[winningController];
        }

        /// <summary>
        /// Only controllers that answered, and so have an entry in the map, are considered; a
        /// controller missing from the map is never sent the winning schedule by this method.
        /// </summary>
        internal async Task AddOrEditScheduleOnOutOfSyncControllers(VeldafenSchedule winningSchedule,
            ConcurrentDictionary<VeldafenController, VeldafenSchedule> controllerScheduleDict)
        {
            var outOfSyncControllers = new List<VeldafenController>();
            foreach (var controller in _controllerCommAndData.ControllersFound)
            {
                if (controllerScheduleDict.ContainsKey(controller))
                {
                    if (controllerScheduleDict[controller] == null ||
                        !controllerScheduleDict[controller].IsEqualTo(winningSchedule))
                    {
                        outOfSyncControllers.Add(controller);
                    }
                }
            }

            await SendScheduleUpdatesToControllerSubset(
                winningSchedule, outOfSyncControllers, "SetSchedule");
        }

        /// <summary>
        /// Sends the schedule to every controller in the bag through
        /// SendScheduleUpdatesToControllerSubset, which skips those not responding, then updates
        /// the matching local entry and saves all schedules.
        /// </summary>
        public async Task AddOrEditScheduleOnAllControllersAsync(VeldafenSchedule schedule)
        {
            if (schedule == null) { return; }

            await CheckForControllersAsync();
            await PingNonRespondingControllersAsync();

            var allControllers = _controllerCommAndData.ControllersFound.ToList();

            await SendScheduleUpdatesToControllerSubset(schedule, allControllers, "SetSchedule");

            var foundSchedule =
                ControllerSchedules.FirstOrDefault(s =>
                    s.ScheduleIndex == schedule.ScheduleIndex);

            // Only an existing local entry with the same ScheduleIndex is updated; a schedule with
            // an index not already in ControllerSchedules is sent to controllers but not added
            // locally, though the save still runs.
            foundSchedule?.UpdateFromSchedule(schedule);

            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerSchedules" + guidOfCurrentSite, JsonConvert.SerializeObject(ControllerSchedules));
        }

        /// <summary>
        /// The whole body runs once per responding controller, in parallel. Each run clears the
        /// slot, blanks the caller's schedule object, resends it, mirrors the blank into the local
        /// entry and saves; with no responding controller nothing changes locally or in storage.
        /// </summary>
        public async Task ClearScheduleOnAllControllers(VeldafenSchedule schedule)
        {
            await WrapSimpleSetterCommands(async controller =>
            {
                await _controllerCommunicationService.ClearScheduleAsync(
                    controller, schedule.ScheduleIndex);

                // The caller's schedule object itself is emptied: no events, seven zero entries in
                // DaysOnOrOff and "none" for both dates, so the caller sees the cleared state too.
                schedule.ScheduleEvents = new ObservableCollection<VeldafenScheduleEvent>();
                schedule.DaysOnOrOff = new List<int> { 0, 0, 0, 0, 0, 0, 0 };
                schedule.StartDateString = "none";
                schedule.EndDateString = "none";

                await _controllerCommunicationService.AddOrEditSchedule(controller, schedule);

                // The local entry is found by ProgramIndex, while the controller clear above uses
                // ScheduleIndex.
                VeldafenSchedule foundSchedule = ControllerSchedules.FirstOrDefault(s => s.ProgramIndex == schedule.ProgramIndex);

                if (foundSchedule != null)
                {
                    foundSchedule.ScheduleEvents = schedule.ScheduleEvents;
                    foundSchedule.DaysOnOrOff = schedule.DaysOnOrOff;
                    foundSchedule.StartDateString = "none";
                    foundSchedule.EndDateString = "none";
                }

                var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
                await _secureStorage.SetAsync("controllerSchedules" + guidOfCurrentSite, JsonConvert.SerializeObject(ControllerSchedules));
            });
        }

        /// <summary>
        /// Syncs the groups of one theme: read them from every responding controller, choose a
        /// winner by the group voting rules, fill in colors and names, store them on the theme and
        /// rewrite controllers that differ.
        /// </summary>
        public async Task<ObservableCollection<VeldafenGroup>> GetGroupsForThemeFromAllControllersAsync(
            int themeIndex)
        {
            await CheckForControllersAsync();
            await PingNonRespondingControllersAsync();

            // With no controllers in the bag an empty group list is returned and no theme is
            // changed.
            if (_controllerCommAndData.ControllersFound.Count <= 0)
            {
                return new ObservableCollection<VeldafenGroup>();
            }

            var controllerGroupsDict =
                new Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>>();
            var unreachableControllers = new List<VeldafenController>();

            // The theme comes from ControllerThemes when present; otherwise a new theme with just
            // this index is built and is not added to ControllerThemes, so its groups are only
            // returned and pushed.
            var themeToUpdate = GetThemeToUpdate(themeIndex);

            await GetThemeGroupsForAllControllers(themeIndex, controllerGroupsDict, unreachableControllers);
            await TryToAlertUserOfPossibleCommErrorsAsync(unreachableControllers);

            // When controllerGroupsDict is empty, GetWinningControllerForGroups yields null and
            // this becomes a new empty list.
            var winningGroupList = GetWinningGroupsList(controllerGroupsDict);

            // The winning list is changed in place, and it is the same collection object stored
            // under the winner in controllerGroupsDict, so groups dropped while filling in names
            // also vanish from the winner's entry.
            winningGroupList = await PopulateWinningGroupColorsAndNames(winningGroupList);

            if (themeToUpdate != null)
            {
                themeToUpdate.GroupsInTheme = winningGroupList;
            }

            // Because of that shared object, the winner's entry always matches the master list,
            // while other controllers still holding the dropped groups have a different count and
            // get rewritten.
            await PushGroupsInThemeUpdates(themeToUpdate, controllerGroupsDict);

            return winningGroupList;
        }

        /// <summary>
        /// Returns the winner's list object itself, not a copy, so later changes to it also show in
        /// controllerGroupsDict.
        /// </summary>
        private ObservableCollection<VeldafenGroup> GetWinningGroupsList(
            Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>> controllerGroupsDict)
        {
            var winningController = GetWinningControllerForGroups(controllerGroupsDict);

            return winningController != null
                ? controllerGroupsDict[winningController]
                : new ObservableCollection<VeldafenGroup>();
        }

        /// <summary>
        /// Keeps alert failures from interrupting the theme-group sync; any exception from alerting
        /// is dropped.
        /// </summary>
        private async Task TryToAlertUserOfPossibleCommErrorsAsync(List<VeldafenController> unreachableControllers)
        {
            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Fills controllerGroupsDict and unreachableControllers, both owned by the caller, with
        /// one call per responding controller in parallel; a throwing controller is flagged and
        /// listed instead of stopping the rest.
        /// </summary>
        private async Task GetThemeGroupsForAllControllers(int themeIndex, 
            Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>> controllerGroupsDict, List<VeldafenController> unreachableControllers)
        {
            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        await GetThemeGroupsForAController(themeIndex, controller, controllerGroupsDict);
                    }
                }
                catch (Exception)
                {
                    StoreUnreachableController(controller, unreachableControllers);
                }
            }));
        }

        /// <summary>
        /// Reads one controller's group list for themeIndex, possibly trims it as described below,
        /// and records it under that controller.
        /// </summary>
        private async Task GetThemeGroupsForAController(int themeIndex, VeldafenController controller,
            IDictionary<VeldafenController, ObservableCollection<VeldafenGroup>> controllerGroupsDict)
        {
            var groups = await _controllerCommunicationService.GetThemeGroups(controller, themeIndex);

            // Outside Veldafen Two, a controller reporting more groups in a theme than allowed is cut
            // back to the groups numbered up to the limit, and that shortened list is written back
            // to the controller.
            if (IsNonVeldafenTwoControllerThatHasTooMany(groups))
            {
                groups = await UpdateControllerToHaveAllowableNumberOfGroups(themeIndex, controller, groups);
            }

            // A controller is only recorded after its read and any trimming both succeeded; if
            // either throws, the caller lists it as unreachable and it has no entry here.
            controllerGroupsDict.Add(controller, groups);
        }

        /// <summary>
        /// Colors go first so that every group has its color set before groups with unknown numbers
        /// are dropped in the name step.
        /// </summary>
        private async Task<ObservableCollection<VeldafenGroup>> PopulateWinningGroupColorsAndNames(
            ObservableCollection<VeldafenGroup> winningGroupList)
        {
            winningGroupList = await PopulateGroupColorsAsync(winningGroupList);

            winningGroupList = await PopulateGroupNamesAsync(winningGroupList);

            return winningGroupList;
        }

        /// <summary>
        /// The trimmed theme is written back with SetThemeGroups before the trimmed list is
        /// returned, so the stored dictionary and the controller agree.
        /// </summary>
        private async Task<ObservableCollection<VeldafenGroup>> UpdateControllerToHaveAllowableNumberOfGroups(int themeIndex, VeldafenController controller,
            ObservableCollection<VeldafenGroup> groups)
        {
            // The cut is by group number, not by position: with a limit of M, a list holding
            // groups 1, 3 and M+5 keeps 1 and 3, however many groups came before.
            var allowableNumberOfGroups = new ObservableCollection<VeldafenGroup>(groups
                .Where(g => g.GroupNumberInt <= VeldafenConstants.MaxNumberOfGroupsInTheme));

            var themeWithAllowableNumberOfGroups = new VeldafenTheme
            {
                ThemeIndex = themeIndex, GroupsInTheme = allowableNumberOfGroups
            };

            await _controllerCommunicationService.SetThemeGroups(controller, themeWithAllowableNumberOfGroups);

            groups = allowableNumberOfGroups;
            return groups;
        }

        /// <summary>
        /// Takes the non-generic ICollection so any collection with a Count works; a null list or a
        /// VeldafenTwo system type returns false before Count is read.
        /// </summary>
        private static bool IsNonVeldafenTwoControllerThatHasTooMany(ICollection groups)
        {
            return Globals.VeldafenSystemType != VeldafenSystemType.VeldafenTwo &&
                   groups != null &&
                   groups.Count > VeldafenConstants.MaxNumberOfGroupsInTheme;
        }

        /// <summary>
        /// A null controller is ignored; otherwise it is flagged as not responding and listed for
        /// the alert, the same handling the inline catch blocks use.
        /// </summary>
        private static void StoreUnreachableController(VeldafenController controller, List<VeldafenController> unreachableControllers)
        {
            if (controller == null) { return; }

            controller.IsResponding = false;
            unreachableControllers.Add(controller);
        }

        /// <summary>
        /// Never returns null: the first theme with a matching ThemeIndex, or a fresh theme
        /// carrying only that index when none exists or ControllerThemes is null.
        /// </summary>
        private VeldafenTheme GetThemeToUpdate(int themeIndex)
        {
            var themeToUpdate = ControllerThemes?
                .Where(t => t.ThemeIndex == themeIndex)
                .FirstOrDefault();

            if (themeToUpdate == null)
            {
                themeToUpdate = new VeldafenTheme
                {
                    ThemeIndex = themeIndex
                };
            }

            return themeToUpdate;
        }

        /// <summary>
        /// Sets each group's Name from the ControllerGroups entry with the same GroupNumber string;
        /// groups with no local match are removed from the passed collection, which is changed in
        /// place and returned.
        /// </summary>
        internal async Task<ObservableCollection<VeldafenGroup>> PopulateGroupNamesAsync(
            ObservableCollection<VeldafenGroup> groupsToPopulateNameFor)
        {
            if (groupsToPopulateNameFor == null)
            {
                return new ObservableCollection<VeldafenGroup>();
            }

            // An empty local group list triggers a full group sync first, so names can be found
            // even before groups were ever loaded.
            if (ControllerGroups == null || ControllerGroups.Count == 0)
            {
                await GetGroupsForUseInAppAsync();
            }

            var groupsNotFound = new ObservableCollection<VeldafenGroup>();
            foreach (var group in groupsToPopulateNameFor)
            {
                var foundGroup = ControllerGroups.FirstOrDefault(g =>
                    g.GroupNumber == group.GroupNumber);
                if (foundGroup != null)
                {
                    group.Name = foundGroup.Name;
                }
                else
                {
                    groupsNotFound.Add(group);
                }
            }

            // Removal happens in a second loop because removing from a collection while a foreach
            // walks it throws InvalidOperationException.
            foreach (var groupNotFound in groupsNotFound)
            {
                groupsToPopulateNameFor.Remove(groupNotFound);
            }

            return groupsToPopulateNameFor;
        }

        /// <summary>
        /// Loads colors from the controllers only when none are cached, then hands the list to
        /// AddColorsToGroups; a null list returns a new empty one.
        /// </summary>
        internal async Task<ObservableCollection<VeldafenGroup>>
            PopulateGroupColorsAsync(
                ObservableCollection<VeldafenGroup> groupList)
        {
            if (groupList == null)
            {
                return new ObservableCollection<VeldafenGroup>();
            }

            if (_colorData.ControllerColors == null || _colorData.ControllerColors.Count == 0)
            {
                await GetColorsFromAllControllersAsync();
            }

            groupList = AddColorsToGroups(groupList, _colorData.ControllerColors);

            return groupList;
        }

        /// <summary>
        /// Full group sync: pick the winning controller's list, align group intensities, attach
        /// colors, fill in unnamed group slots, update the master switch, push the winner's list to
        /// other controllers and save it.
        /// </summary>
        public virtual async Task<ObservableCollection<VeldafenGroup>> GetGroupsForUseInAppAsync()
        {
            await CheckForControllersAsync();
            await PingNonRespondingControllersAsync();

            // With no controllers, ControllerGroups is replaced with an empty list and returned;
            // nothing is saved, so the stored JSON is left as it was.
            if (_controllerCommAndData.ControllersFound == null || _controllerCommAndData.ControllersFound.Count <= 0)
            {
                ControllerGroups = new ObservableCollection<VeldafenGroup>();
                return ControllerGroups;
            }

            if (_colorData.ControllerColors.Count <= 0)
            {
                await GetColorsFromAllControllersAsync();
            }

            // The current collection is cleared in place first, so views bound to the old object
            // empty out before MergeGroupList swaps in the winner's collection.
            ControllerGroups.Clear();

            var controllerGroupsDict=  await _controllerCommAndData.GetGroupsFromAllControllersAsync();

            // MergeGroupList sets ControllerGroups to the winner's collection and, for any group
            // whose intensity differs between controllers, re-sends the winner's intensity to all
            // of them.
            var winningController = await MergeGroupList(controllerGroupsDict);
            
            AddColorsToGroups(ControllerGroups, _colorData.ControllerColors);

            // Padding adds blank-named groups; PushGroupListUpdates skips blank names, and
            // DeleteBadGroups treats a blank master entry as absent, so padded numbers are neither
            // added to nor kept on other controllers.
            ControllerGroups = AddUnnamedGroups(ControllerGroups);

            // The switch state is derived from the padded list; padded groups have Intensity 0, so
            // only real groups can turn it on.
            var isAtLeastOneLightOn = ControllerGroups.Any(g => g.Intensity > 0);
            
            SetMasterPowerSwitchState(isAtLeastOneLightOn);

            // Pushes run one controller at a time without a try/catch, so a controller error here
            // propagates and the save below is not reached.
            await PushGroupListUpdates(winningController, ControllerGroups, controllerGroupsDict);

            // save the group list to secure storage
            var allGroupsAsJson = JsonConvert.SerializeObject(ControllerGroups);
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerGroups" + guidOfCurrentSite, allGroupsAsJson);

            return ControllerGroups;
        }

        internal async Task<bool> ControllersHaveIlluminatedThemesOrGroupsAsync()
        {
            return await _controllerCommAndData.ControllersHaveIlluminatedThemesOrGroupsAsync();
        }

        internal async Task<bool> ControllersHaveAtLeastOneIlluminatedThemeAsync()
        {
            return await _controllerCommAndData.ControllersHaveAtLeastOneIlluminatedThemeAsync();
        }

        /// <summary>
        /// Appends a blank group for every number from 1 to 250 not yet present, in place. With
        /// groups 1 and 3 present, 2 is appended after 3, then 4 through 250, leaving 250 entries
        /// not in number order.
        /// </summary>
        private static ObservableCollection<VeldafenGroup> AddUnnamedGroups(ObservableCollection<VeldafenGroup> groups)
        {
            for (var i = 1; i <= 250; i++)
            {
                var foundGroup = groups.Any(g => g.GroupNumberInt == i);
                if (!foundGroup)
                {
                    var newGroup = new VeldafenGroup
                        {
                            GroupNumber = i.ToString(),
                            Intensity = 0,
                            Name = string.Empty,
                            IsSelected = false
                        };
                    groups.Add(newGroup);
                }
            }

            return groups;
        }

        /// <summary>
        /// Counting runs a full theme sync first, including the per-theme group sync, so this is a
        /// heavy call for a single number.
        /// </summary>
        public async Task<int> GetNumberOfThemes()
        {
            await GetThemesForUseInApp();
            return ControllerThemes.Count;
        }

        /// <summary>
        /// Full theme sync: read every controller's theme list, choose the winner, turn on any
        /// theme some controller reports on, sync each theme's groups, then push the winning list
        /// to the other controllers.
        /// </summary>
        public async Task<ObservableCollection<VeldafenTheme>> GetThemesForUseInApp()
        {
            await PingNonRespondingControllersAsync();

            var controllerThemesDict = await GetThemeListFromAllControllersAsync();

            // MergeAndSortThemeList replaces ControllerThemes with the winner's collection and
            // returns that controller, or null when no controller answered.
            var winningController = MergeAndSortThemeList(controllerThemesDict);

            SetThemeOnOffStatus(controllerThemesDict);

            // Runs one theme at a time; each call also repeats CheckForControllersAsync and the
            // ping, and sets the theme's GroupsInTheme without changing the ControllerThemes
            // collection being walked.
            foreach (var theme in ControllerThemes)
            {
                await GetGroupsForThemeFromAllControllersAsync(theme.ThemeIndex);
            }

            PushThemeListUpdates(winningController, ControllerThemes, controllerThemesDict);

            return ControllerThemes;
        }

        /// <summary>
        /// A lighter theme sync than GetThemesForUseInApp: ThemeListSyncUtility picks the list,
        /// which is saved as is, without group syncing or pushing to controllers.
        /// </summary>
        public async Task<ObservableCollection<VeldafenTheme>> GetSyncedThemeListFromControllersAsync()
        {
            var controllerThemesDict = await GetThemeListFromAllControllersAsync();
            ControllerThemes = ThemeListSyncUtility.GetWinningThemeList(controllerThemesDict);

            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerThemes" + guidOfCurrentSite, JsonConvert.SerializeObject(ControllerThemes));
            return ControllerThemes;
        }

        internal virtual async Task<Dictionary<VeldafenController, ObservableCollection<VeldafenTheme>>>
            GetThemeListFromAllControllersAsync()
        {
            return await _controllerCommAndData.GetThemeListFromAllControllersAsync();
        }

        /// <summary>
        /// Only turns themes on: a local theme that is off becomes on when any controller reports
        /// the same ThemeIndex as on, and a theme already on is never turned off here.
        /// </summary>
        internal void SetThemeOnOffStatus(
            Dictionary<VeldafenController, ObservableCollection<VeldafenTheme>> controllerThemesDict)
        {
            foreach (var theme in ControllerThemes)
            {
                if (!theme.IsThemeOn)
                {
                    foreach (var themeListPerController in controllerThemesDict.Values)
                    {
                        if (themeListPerController.Any(t =>
                            t.IsThemeOn && t.ThemeIndex == theme.ThemeIndex))
                        {
                            var foundTheme = ControllerThemes.FirstOrDefault(t =>
                                t.ThemeIndex == theme.ThemeIndex);
                            if (foundTheme != null)
                            {
                                foundTheme.IsThemeOn = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attaches a VeldafenColor to each group with a positive numeric ColorId, changing the
        /// groups in place; if Utilities.ContainsNullValues flags the inputs, a new empty
        /// collection is returned instead.
        /// </summary>
        internal ObservableCollection<VeldafenGroup>
            AddColorsToGroups(ObservableCollection<VeldafenGroup> controllerGroups,
                ObservableCollection<VeldafenColor> controllerColors)
        {
            if (Utilities.ContainsNullValues(controllerGroups, controllerColors))
            {
                return new ObservableCollection<VeldafenGroup>();
            }

            foreach (var group in controllerGroups)
            {
                // TryParse leaves colorIdInt at 0 for text that isn't a number, so a group with
                // ColorId "0", "" or "x" is skipped and keeps its current color.
                int.TryParse(group.ColorId, out var colorIdInt);
                if (colorIdInt <= 0) { continue; }

                var foundColor = controllerColors
                        .FirstOrDefault(c =>
                            c.ColorId == group.ColorId);

                if (foundColor != null)
                {
                    group.GroupColor = foundColor;
                }
                else
                {
                    // An unknown id falls back to the first known color and rewrites ColorId: a
                    // group with "7" when only colors "1" and "3" exist becomes "1"; with no
                    // colors at all it becomes "0".
                    foundColor = controllerColors.FirstOrDefault();
                    if (foundColor != null)
                    {
                        group.ColorId = foundColor.ColorId;
                        group.GroupColor = foundColor;
                    }
                    else
                    {
                        group.ColorId = "0";
                    }
                }
            }

            return controllerGroups;
        }

        /// <summary>
        /// Fetches colors through _colorData and saves the returned list as the site's color JSON
        /// before returning it.
        /// </summary>
        public async Task<ObservableCollection<VeldafenColor>> GetColorsFromAllControllersAsync()
        {
            var colors = await _colorData.GetColorsFromAllControllersAsync();
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerColors" + guidOfCurrentSite, JsonConvert.SerializeObject(colors));
            return colors;
        }

        /// <summary>
        /// All unreachable-controller reporting in this class goes through this virtual method,
        /// which forwards the list to the shared controller data.
        /// </summary>
        public virtual async Task AlertUserOfPossibleCommunicationErrorsAsync(
            List<VeldafenController> unreachableControllers)
        {
            _controllerCommAndData.AlertUserOfPossibleCommunicationErrors(unreachableControllers);
        }

        internal Action AlertActionBuilder(string title,
            string errorMessage, string buttonText)
        {
            return _controllerCommAndData.AlertActionBuilder(title, errorMessage, buttonText);
        }

        internal async Task<IList<VeldafenController>> GetRespondingControllersFromDatabase()
        {
            return await _controllerCommAndData.GetRespondingControllersFromDatabase();
        }

        public async Task DiscoverAndPopulateControllersFoundAsync()
        {
            await _controllerCommAndData.DiscoverAndPopulateControllersFoundAsync();
        }

        public void ClearControllersFound()
        {
            _controllerCommAndData.ClearControllersFound();
        }

        public void AddLocalControllerToInMemoryControllerList(VeldafenController controllerToAdd)
        {
            _controllerCommAndData.AddLocalControllersToInMemoryControllerList(
                new List<VeldafenController> {controllerToAdd},
                "ControllerCommAndData.AddLocalControllersToInMemoryControllerList");
        }

        /// <summary>
        /// Returns the controller object produced by GetConnectionInfoAsync, or on failure the
        /// original object with IsResponding set to false; attempts is passed through unchanged.
        /// </summary>
        public async Task<VeldafenController> GetControllerRssiAndConnectionTypeAsync(
            VeldafenController controller, int attempts = 5)
        {
            await CheckForControllersAsync();
            await PingNonRespondingControllersAsync();

            var unResponsiveControllers = new List<VeldafenController>();

            try
            {
                controller = await _controllerCommunicationService.GetConnectionInfoAsync(controller, attempts);
            }
            catch (Exception)
            {
                controller.IsResponding = false;
                unResponsiveControllers.Add(controller);
            }
            finally
            {
                // The alert runs in finally, so it happens on success with an empty list too, and
                // an exception from it reaches the caller.
                await AlertUserOfPossibleCommunicationErrorsAsync(unResponsiveControllers);
            }

            return controller;
        }

        public async Task<string> GetNameForController(VeldafenController controller, bool shouldShowErrorAlert = true, int attempts = 5)
        {
            return await _controllerCommAndData.GetNameForController(controller, shouldShowErrorAlert, attempts);
        }

        public virtual async Task CheckForControllersAsync()
        {
            await _controllerCommAndData.CheckForControllersAsync();
        }

        /// <summary>
        /// Chooses the theme list to trust and stores it in ControllerThemes. A null or empty map
        /// yields an empty list and a null winner; otherwise lists are ordered by theme count and
        /// voted on.
        /// </summary>
        internal VeldafenController MergeAndSortThemeList(
            Dictionary<VeldafenController, ObservableCollection<VeldafenTheme>> controllerThemesDict)
        {
            if (controllerThemesDict == null || controllerThemesDict.Count == 0)
            {
                ControllerThemes = new ObservableCollection<VeldafenTheme>();

                return null;
            }

            var orderedControllerThemesDict = controllerThemesDict
                .OrderByDescending(kvp => kvp.Value.Count)
                .ToDictionary(orderedKvp => orderedKvp.Key, orderedKvp => orderedKvp.Value);

            // With one or two controllers no vote is taken: the longest list wins, and on equal
            // counts the first in the map's original order, because OrderByDescending keeps ties
            // in order.
            if (orderedControllerThemesDict.Count <= 2)
            {
                ControllerThemes = orderedControllerThemesDict.First().Value;
                return orderedControllerThemesDict.First().Key;
            }

            // Each controller starts at zero votes, listed in theme-count order, which decides
            // ties later.
            var controllerVotes = orderedControllerThemesDict.Keys
                .ToDictionary(controller => controller, controller => 0);

            for (var i = 0; i < orderedControllerThemesDict.Count; i++)
            {
                var controllerThemeKvp =
                    orderedControllerThemesDict.ElementAt(i);

                for (var j = i + 1; j < orderedControllerThemesDict.Count; j++)
                {
                    var compareControllerThemeKvp =
                        orderedControllerThemesDict.ElementAt(j);

                    // Empty lists never vote for each other. Example with three controllers: A and
                    // B report themes X at index 0 and Y at 1, C only X; A and B match, getting 1
                    // each, so A, first among the tied, wins.
                    if (AreControllerThemesListSame(controllerThemeKvp.Value,
                        compareControllerThemeKvp.Value)
                        && controllerThemeKvp.Value.Count > 0)
                    {
                        controllerVotes[controllerThemeKvp.Key]++;
                        controllerVotes[compareControllerThemeKvp.Key]++;
                    }
                }
            }

            var rankedControllerVoteList = controllerVotes
                .OrderByDescending(cv => cv.Value);

            // With no matches at all every controller has 0 votes, and the stable ordering leaves
            // the controller with the most themes first.
            var winningController = rankedControllerVoteList.FirstOrDefault().Key;

            ControllerThemes = orderedControllerThemesDict[winningController];

            return winningController;
        }

        /// <summary>
        /// Lists match only when they hold the same number of themes in the same order, each pair
        /// agreeing on ordinal Name and ThemeIndex; the same themes in another order count as
        /// different.
        /// </summary>
        internal bool AreControllerThemesListSame(ObservableCollection<VeldafenTheme> themeList1,
            ObservableCollection<VeldafenTheme> themeList2)
        {
            if (themeList1 == null ||
                themeList2 == null ||
                themeList1.Count != themeList2.Count)
            {
                return false;
            }

            for (var i = 0; i < themeList1.Count; i++)
            {
                var theme1 = themeList1[i];
                var theme2 = themeList2[i];

                if (!string.Equals(theme1.Name, theme2.Name) ||
                    theme1.ThemeIndex != theme2.ThemeIndex)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ControllerGroups becomes the winner's collection object itself, not a copy, so edits
        /// made through ControllerGroups also show in controllerGroupsDict.
        /// </summary>
        internal async Task<VeldafenController> MergeGroupList(
            Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>> controllerGroupsDict)
        {
            if (controllerGroupsDict == null || controllerGroupsDict.Count <= 0)
            {
                ControllerGroups = new ObservableCollection<VeldafenGroup>();

                return null;
            }

            var winningController = GetWinningControllerForGroups(controllerGroupsDict);

            ControllerGroups = controllerGroupsDict[winningController];

            // Intensities are aligned after ControllerGroups is set, because
            // SetControllerGroupsIntensities walks ControllerGroups and compares each group with
            // the other controllers' copies.
            await SetControllerGroupsIntensities(controllerGroupsDict);

            return winningController;
        }

        /// <summary>
        /// Group winner: order by list size, give both sides a vote for every identical pair of
        /// non-empty lists, then take the most votes with color controllers first on ties; an empty
        /// map yields null.
        /// </summary>
        internal VeldafenController
            GetWinningControllerForGroups(
                Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>> controllerGroupsDict)
        {
            var orderedControllersGroupsDict =
                GetControllersGroupDictionaryOrderedByMostGroups(controllerGroupsDict);

            var controllerVotes = InitializeControllerVotes(orderedControllersGroupsDict);

            CollectVotesForWinningControllerBasedOnHighestSimilarity(orderedControllersGroupsDict, controllerVotes);

            return GetControllerWithHighestVotes(controllerVotes);
        }

        private static Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>>
            GetControllersGroupDictionaryOrderedByMostGroups(
                Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>> controllerGroupsDict)
        {
            // Value?.Count lets a null list be ordered; a null count sorts after every real count
            // in descending order.
            return controllerGroupsDict
                .OrderByDescending(kvp => kvp.Value?.Count)
                .ToDictionary(orderedKvp => orderedKvp.Key, orderedKvp => orderedKvp.Value);
        }

        private static Dictionary<VeldafenController, int> InitializeControllerVotes(Dictionary<VeldafenController,
            ObservableCollection<VeldafenGroup>> orderedControllersGroupsDict)
        {
            return orderedControllersGroupsDict.Keys
                .ToDictionary(controller => controller, controller => 0);
        }

        private static VeldafenController GetControllerWithHighestVotes(
            Dictionary<VeldafenController, int> controllerVotes)
        {
            return OrderControllersByVotes(controllerVotes)
                .FirstOrDefault().Key;
        }

        private static IEnumerable<KeyValuePair<VeldafenController, int>> OrderControllersByVotes(
            Dictionary<VeldafenController, int> controllerVotes)
        {
            // OrderByDescending on a bool puts true first, so among controllers with equal votes a
            // color controller wins; full ties keep the group-count order from before.
            return controllerVotes
                .OrderByDescending(cv => cv.Value)
                .ThenByDescending(cv => cv.Key.IsColorController);
        }

        /// <summary>
        /// Compares each unordered pair once, in the order set by group count; a match adds one
        /// vote to each side and needs a non-empty first list.
        /// </summary>
        private void CollectVotesForWinningControllerBasedOnHighestSimilarity(
            Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>> orderedControllersGroupsDict,
            IDictionary<VeldafenController, int> controllerVotes)
        {
            for (var i = 0; i < orderedControllersGroupsDict.Count; i++)
            {
                var controllerGroups =
                    orderedControllersGroupsDict.ElementAt(i);

                for (var j = i + 1; j < orderedControllersGroupsDict.Count; j++)
                {
                    var compareGroups =
                        orderedControllersGroupsDict.ElementAt(j);

                    if (AreControllerGroupListsSame(controllerGroups.Value, compareGroups.Value)
                        && controllerGroups.Value.Count > 0)
                    {
                        controllerVotes[controllerGroups.Key]++;
                        controllerVotes[compareGroups.Key]++;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the winner's intensities as the reference: for each group, if any controller
        /// holding that GroupNumber (ordinal match) reports another Intensity, the winner's value
        /// is sent to all controllers.
        /// </summary>
        private async Task SetControllerGroupsIntensities(
            IDictionary<VeldafenController, ObservableCollection<VeldafenGroup>> controllerGroupsDict)
        {
            foreach (var group in ControllerGroups)
            {
                // Controllers lacking the group are filtered out before All, so a group present
                // only on the winner never triggers a send; if no controller differs, nothing is
                // sent.
                var areGroupsAllSame = controllerGroupsDict.Keys
                    .Select(controller => controllerGroupsDict[controller]
                        .FirstOrDefault(g =>
                            string.Equals(g.GroupNumber, group.GroupNumber, StringComparison.Ordinal)))
                    .ToList()
                    .Where(groupOnController => groupOnController != null)
                    .All(g => g.Intensity == group.Intensity);

                if (!areGroupsAllSame)
                {
                    await IlluminateGroupOnAllControllers(group.GroupNumber, group.Intensity);
                }
            }
        }

        /// <summary>
        /// Lists match only with equal counts and, position by position, equal GroupNumber, Name
        /// and ColorId ignoring case; two null lists count as equal.
        /// </summary>
        private static bool AreControllerGroupListsSame(IReadOnlyList<VeldafenGroup> groupList1,
            IReadOnlyList<VeldafenGroup> groupList2)
        {
            if (groupList1?.Count != groupList2?.Count)
            {
                return false;
            }

            for (var i = 0; i < groupList1?.Count; i++)
            {
                var group1 = groupList1[i];
                var group2 = groupList2[i];

                // The color check sits inside the name check, so a group with the same number and
                // name but a different ColorId still makes the lists differ.
                if (string.Equals(group1.GroupNumber, group2.GroupNumber, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(group1.Name, group2.Name, StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.Equals(group1.ColorId, group2.ColorId, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Color changes go through _colorData; afterwards the ControllerColors list, which the
        /// getter reads from _colorData, is saved as the site's color JSON.
        /// </summary>
        public async Task AddOrEditColorForAllControllers(VeldafenColor color)
        {
            await _colorData.AddOrEditColorForAllControllers(color);
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerColors" + guidOfCurrentSite, JsonConvert.SerializeObject(ControllerColors));
        }

        /// <summary>
        /// Rewrites a controller's theme groups with the master's whenever its list length differs
        /// or it holds a GroupNumber the master lacks; at most one SetThemeGroups goes to each
        /// controller.
        /// </summary>
        internal async Task PushGroupsInThemeUpdates(VeldafenTheme masterTheme,
            Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>> controllerGroupsInThemeDict)
        {
            foreach (var kvp in controllerGroupsInThemeDict)
            {
                // Example: master groups 1 and 2. A controller with 1, 2 and 5 differs in count
                // and is rewritten; one with 1 and 4 has the same count but 4 is missing from the
                // master, so it is rewritten and the loop breaks.
                if (kvp.Value.Count != masterTheme.GroupsInTheme.Count)
                {
                    await _controllerCommunicationService.SetThemeGroups(kvp.Key, masterTheme);
                    continue;
                }

                foreach (var group in kvp.Value)
                {
                    var foundGroup = masterTheme.GroupsInTheme.FirstOrDefault(g =>
                        string.Equals(g.GroupNumber, group.GroupNumber));

                    if (foundGroup == null)
                    {
                        await _controllerCommunicationService.SetThemeGroups(kvp.Key, masterTheme);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Makes every controller other than the master match the master group list: delete groups
        /// it should not have, then add, rename or recolor named groups. Calls are awaited one at a
        /// time with no try/catch.
        /// </summary>
        internal async Task PushGroupListUpdates(VeldafenController masterController,
            ObservableCollection<VeldafenGroup> masterGroupList,
            Dictionary<VeldafenController, ObservableCollection<VeldafenGroup>> controllerGroupsDict)
        {
            if (Utilities.ContainsNullValues(masterController, masterGroupList, controllerGroupsDict))
            {
                return;
            }

            // The master is excluded with != on the controller objects, so it is never sent its
            // own list back.
            foreach (var controllerGroupKvp in controllerGroupsDict
                .Where(controllerGroupKvp => controllerGroupKvp.Key != masterController))
            {
                await DeleteBadGroups(masterGroupList, controllerGroupKvp);

                foreach (var group in masterGroupList)
                {
                    // Blank-named master entries, such as those appended by AddUnnamedGroups, are
                    // skipped, so only named groups are added or edited on other controllers.
                    if (!string.IsNullOrWhiteSpace(group.Name))
                    {
                        var matchingGroup = controllerGroupKvp.Value
                            .FirstOrDefault(g => string.Equals(g.GroupNumber, group.GroupNumber));

                        if (matchingGroup == null)
                        {
                            await _controllerCommunicationService.AddGroup(controllerGroupKvp.Key, group);
                        }
                        else
                        {
                            // A name change wins over a color change: a renamed group gets only
                            // RenameGroup here, and ColorId is compared only when names already
                            // match and the controller is a color controller.
                            if (!string.Equals(matchingGroup.Name, group.Name))
                            {
                                var groupEventArgs = new GroupEditEventArgs
                                {
                                    OriginalGroupName = matchingGroup.Name,
                                    EditedGroup = group
                                };

                                await _controllerCommunicationService.RenameGroup(controllerGroupKvp.Key,
                                    groupEventArgs);
                            }
                            else if (controllerGroupKvp.Key.IsColorController &&
                                     !string.Equals(matchingGroup.ColorId, group.ColorId))
                            {
                                await _controllerCommunicationService.EditGroup(controllerGroupKvp.Key, group);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Theme counterpart of PushGroupListUpdates; nothing is sent when an input is flagged by
        /// ContainsNullValues or the master's IpAddress or Port is blank.
        /// </summary>
        internal async Task PushThemeListUpdates(VeldafenController masterController,
            ObservableCollection<VeldafenTheme> masterThemeList,
            Dictionary<VeldafenController, ObservableCollection<VeldafenTheme>> controllerThemesDict)
        {
            if (Utilities.ContainsNullValues(masterController, masterThemeList, controllerThemesDict) ||
                Utilities.ContainsNullOrWhiteSpaceStrings(masterController.IpAddress, masterController.Port))
            {
                return;
            }

            // The master is excluded by IpAddress string, so any other controller entry sharing
            // the master's address is skipped too.
            foreach (var controllerThemeKvp in controllerThemesDict.Where(controllerThemeKvp =>
                !string.Equals(controllerThemeKvp.Key.IpAddress, masterController.IpAddress)))
            {
                await DeleteBadThemesAsync(masterThemeList, controllerThemeKvp);

                foreach (var theme in masterThemeList)
                {
                    var matchingTheme = controllerThemeKvp.Value
                        .FirstOrDefault(t => t.ThemeIndex == theme.ThemeIndex);

                    if (matchingTheme == null)
                    {
                        // Missing themes are added and mismatched names renamed; themes are
                        // matched only by ThemeIndex, so a theme whose other fields differ while
                        // its name matches is not changed.
                        await _controllerCommunicationService.AddThemeAsync(controllerThemeKvp.Key, theme);
                    }
                    else
                    {
                        if (!string.Equals(matchingTheme.Name, theme.Name))
                        {
                            var themeEventArgs = new ThemeEditEventArgs
                            {
                                OriginalThemeName = matchingTheme.Name,
                                EditedTheme = theme
                            };
                            await _controllerCommunicationService.RenameTheme(controllerThemeKvp.Key, themeEventArgs);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes each group on one controller whose GroupNumberInt has no named master entry; a
        /// blank-named master entry at that number does not keep the group.
        /// </summary>
        internal async Task DeleteBadGroups(ObservableCollection<VeldafenGroup> masterGroupList,
            KeyValuePair<VeldafenController, ObservableCollection<VeldafenGroup>> controllerGroupKvp)
        {
            await PingNonRespondingControllersAsync();

            var badGroups = new ObservableCollection<VeldafenGroup>();
            foreach (var group in controllerGroupKvp.Value)
            {
                var masterGroup = masterGroupList
                    .FirstOrDefault(g => g.GroupNumberInt == group.GroupNumberInt && !string.IsNullOrWhiteSpace(g.Name));

                if (masterGroup == null)
                {
                    badGroups.Add(group);
                }
            }

            var unreachableControllers = new List<VeldafenController>();
            foreach (var badGroup in badGroups)
            {
                try
                {
                    // The flag is checked per group, so after the first failed delete the
                    // remaining bad groups are skipped and the controller is listed only once.
                    if (controllerGroupKvp.Key.IsResponding)
                    {
                        await _controllerCommunicationService.DeleteGroup(controllerGroupKvp.Key, badGroup);
                    }
                }
                catch (Exception)
                {
                    controllerGroupKvp.Key.IsResponding = false;
                    unreachableControllers.Add(controllerGroupKvp.Key);
                }
            }
            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Removes from one controller every theme whose ThemeIndex is not in the master list,
        /// choosing one ClearThemesAsync when every theme is unwanted instead of one
        /// DeleteThemeAsync per theme.
        /// </summary>
        internal async Task DeleteBadThemesAsync(ObservableCollection<VeldafenTheme> masterThemeList,
            KeyValuePair<VeldafenController, ObservableCollection<VeldafenTheme>> controllerThemeKvp)
        {
            if (Utilities.ContainsNullValues(masterThemeList, controllerThemeKvp.Key,
                controllerThemeKvp.Value))
            {
                return;
            }

            await PingNonRespondingControllersAsync();

            var unreachableControllers = new List<VeldafenController>();
            var badThemes = new ObservableCollection<VeldafenTheme>();

            foreach (var theme in controllerThemeKvp.Value)
            {
                var foundMatch = masterThemeList
                    .FirstOrDefault(t => t.ThemeIndex == theme.ThemeIndex);

                if (foundMatch == null)
                {
                    badThemes.Add(theme);
                }
            }

            try
            {
                if (controllerThemeKvp.Key.IsResponding)
                {
                    // An empty controller list also satisfies this equality, since 0 equals 0, so
                    // a controller reporting no themes is still sent ClearThemesAsync.
                    if (badThemes.Count == controllerThemeKvp.Value.Count)
                    {
                        await _controllerCommunicationService.ClearThemesAsync(controllerThemeKvp.Key);
                    }
                    else
                    {
                        foreach (var badTheme in badThemes)
                        {
                            await _controllerCommunicationService.DeleteThemeAsync(controllerThemeKvp.Key, badTheme);
                        }
                    }
                }
            }
            catch (Exception)
            {
                controllerThemeKvp.Key.IsResponding = false;
                unreachableControllers.Add(controllerThemeKvp.Key);
            }

            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Sets one group's intensity on every responding controller, then mirrors it into the
        /// local group with the same GroupNumber string, saves groups and recomputes the master
        /// switch from all local intensities.
        /// </summary>
        public async Task IlluminateGroupOnAllControllers(string groupNumber, int intensity)
        {
            await WrapSimpleSetterCommands(async controller =>
            {
                await _controllerCommunicationService.IlluminateGroup(controller, groupNumber, intensity);
            });

            VeldafenGroup group = ControllerGroups.FirstOrDefault(g => g.GroupNumber == groupNumber);
                
            if (group != null)
            {
                group.Intensity = intensity;
            }
            
            // Groups are saved even when no local group matched, which simply rewrites the current
            // list.
            await ResaveGroupsToSecureStorage();

            var isAtLeastOneLightOn = ControllerGroups.Any(g => g.Intensity > 0);
            SetMasterPowerSwitchState(isAtLeastOneLightOn);
        }

        /// <summary>
        /// Turns the theme on at every responding controller, then copies intensity and color from
        /// the theme's stored groups onto the matching local groups, saves groups and updates the
        /// master switch.
        /// </summary>
        public async Task IlluminateThemeOnAllControllers(int themeIndex)
        {
            await CheckForControllersAsync();
            await PingNonRespondingControllersAsync();

            var unreachableControllers = new List<VeldafenController>();

            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        await _controllerCommunicationService.TurnThemeOnOrOff(controller, themeIndex, true);
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            // All local follow-up is inside this try, so an error while alerting, copying or
            // saving is swallowed and leaves local state partly updated; an unknown theme changes
            // nothing locally.
            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);

                var foundTheme = ControllerThemes.FirstOrDefault(t => t.ThemeIndex == themeIndex);

                if (foundTheme != null)
                {
                    foreach (var group in foundTheme.GroupsInTheme)
                    {
                        var foundGroup = ControllerGroups.FirstOrDefault(g => g.GroupNumber == group.GroupNumber);

                        if (foundGroup != null)
                        {
                            var indexOfFoundGroup = ControllerGroups.IndexOf(foundGroup);
                            ControllerGroups[indexOfFoundGroup].Intensity = group.Intensity;
                            ControllerGroups[indexOfFoundGroup].ColorId = group.ColorId;
                            ControllerGroups[indexOfFoundGroup].GroupColor = group.GroupColor;
                        }
                    }

                    var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
                    await _secureStorage.SetAsync("controllerGroups" + guidOfCurrentSite, JsonConvert.SerializeObject(ControllerGroups));

                    var isAtLeastOneLightOn = ControllerGroups.Any(g => g.Intensity > 0);
                    SetMasterPowerSwitchState(isAtLeastOneLightOn);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Runs a full group sync first so the unused numbers come from the current controller
        /// data.
        /// </summary>
        public async Task<ObservableCollection<string>> GetUnusedGroupNumbersAsync()
        {
            var allGroups = await GetGroupsForUseInAppAsync();

            return GroupUtilities.GetUnusedGroupNumbers(allGroups);
        }

        /// <summary>
        /// Shows a test color on one group across responding controllers; locally only the matching
        /// group's intensity changes, to 100, and the master switch is set on without being saved
        /// to storage.
        /// </summary>
        public async Task IlluminateTestGroupWithColor(VeldafenColor testColor, VeldafenGroup testGroup)
        {
            if (Utilities.ContainsNullValues(testColor, testGroup))
            {
                return;
            }

            await PingNonRespondingControllersAsync();

            var unreachableControllers = new List<VeldafenController>();
            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        await _controllerCommunicationService.TestGroupWithColor(controller, testGroup.GroupNumber, testColor.ColorId);
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);
                var foundGroup =
                    ControllerGroups.FirstOrDefault(g => g.GroupNumberInt == testGroup.GroupNumberInt);

                if (foundGroup != null)
                {
                    foundGroup.Intensity = 100;
                    SetMasterPowerSwitchState(true);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Ends the color test on every responding controller; the local group is reset to
        /// Intensity 0 only when groupToClear is given and found by GroupNumberInt.
        /// </summary>
        public async Task ClearTestGroupWithColorAsync(VeldafenGroup groupToClear = null)
        {
            await PingNonRespondingControllersAsync();

            var unreachableControllers = new List<VeldafenController>();
            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        await _controllerCommunicationService.ClearTestGroupWithColor(controller);
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unreachableControllers);

                if (groupToClear != null)
                {
                    var foundGroup = ControllerGroups.FirstOrDefault(g =>
                        g.GroupNumberInt == groupToClear.GroupNumberInt);

                    if (foundGroup != null)
                    {
                        foundGroup.Intensity = 0;
                    }
                }

                var isAtLeastOneLightOn = ControllerGroups.Any(g => g.Intensity > 0);

                SetMasterPowerSwitchState(isAtLeastOneLightOn);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns the letter of each theme index from 0 up to MaxNumberOfThemes - 1 that no theme
        /// uses; with indexes 0 and 2 used, letters for 1, 3 and upward are returned.
        /// </summary>
        public async Task<ObservableCollection<string>> GetAvailableThemeLetters()
        {
            var availableThemeLetters = new ObservableCollection<string>();

            // An empty or null list is first filled by the lighter synced theme list, which does
            // not sync groups.
            if (ControllerThemes == null || ControllerThemes.Count <= 0)
            {
                await GetSyncedThemeListFromControllersAsync();
            }

            for (var i = 0; i < VeldafenConstants.MaxNumberOfThemes; i++)
            {
                var foundMatch = ControllerThemes.Any(theme => theme.ThemeIndex == i);

                if (!foundMatch)
                {
                    availableThemeLetters.Add(Utilities.ConvertIndexToLetter(i));
                }
            }

            return availableThemeLetters;
        }

        /// <summary>
        /// A null or empty order is ignored; otherwise the order is sent to every responding
        /// controller and then becomes ControllerThemes, even if some controllers failed.
        /// </summary>
        public async Task ReorderThemesOnAllControllers(ObservableCollection<VeldafenTheme> orderedThemeList)
        {
            if (orderedThemeList == null || orderedThemeList.Count <= 0)
            {
                return;
            }

            await WrapSimpleSetterCommands(async controller =>
            {
                await _controllerCommunicationService.ReorderThemesListAsync(controller, orderedThemeList);
            });

            ControllerThemes = orderedThemeList;
        }

        /// <summary>
        /// Only the controllers are reordered; ControllerGroups keeps its current order here.
        /// </summary>
        public async Task ReorderGroupsOnAllControllers(ObservableCollection<VeldafenGroup> orderedGroupList)
        {
            if (orderedGroupList == null || orderedGroupList.Count <= 0)
            {
                return;
            }

            await WrapSimpleSetterCommands(async controller =>
            {
                await _controllerCommunicationService.ReorderGroupsList(controller, orderedGroupList);
            });
        }

        /// <summary>
        /// Starts or stops the assignment flash on all responding controllers, then sets every
        /// local group to Intensity 50 when turning on or 0 when off and updates the master switch.
        /// </summary>
        public async Task FlashLightsForAssignmentOnAllControllersAsync(bool shouldTurnLightsOn)
        {
            await PingNonRespondingControllersAsync();

            var unresponsiveControllers = new List<VeldafenController>();

            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        await _controllerCommunicationService
                            .FlashLightsForAssignment(controller, shouldTurnLightsOn);
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unresponsiveControllers.Add(controller);
                }
            }));

            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unresponsiveControllers);

                foreach (var group in ControllerGroups)
                {
                    group.Intensity = shouldTurnLightsOn ? 50 : 0;
                }

                var isAtLeastOneLightOn = ControllerGroups.Any(g => g.Intensity > 0);
                SetMasterPowerSwitchState(isAtLeastOneLightOn);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Assigns the light with serialNumber to the group on every responding controller; no
        /// local collection is changed.
        /// </summary>
        public async Task AssignLightToGroupOnAllControllersAsync(VeldafenGroup group, string serialNumber)
        {
            await PingNonRespondingControllersAsync();

            var unresponsiveControllers = new List<VeldafenController>();

            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding)
                    {
                        await _controllerCommunicationService.AssignLightToGroup(
                            controller, group, serialNumber);
                    }
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unresponsiveControllers.Add(controller);
                }
            }));

            try
            {
                await AlertUserOfPossibleCommunicationErrorsAsync(unresponsiveControllers);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        
        /// <summary>
        /// True only when the bag is non-null, non-empty and at least one controller has
        /// IsResponding set.
        /// </summary>
        public bool HasAtLeastOneResponsiveController()
        {
            if (_controllerCommAndData.ControllersFound == null || 
                _controllerCommAndData.ControllersFound.Count <= 0)
            {
                return false;
            }

            return _controllerCommAndData.ControllersFound.Any(c => c.IsResponding);
        }

        /// <summary>
        /// Display name fallback: the stored Name, else the MdnsName, else the IP address itself;
        /// an address with no known controller also returns the address.
        /// </summary>
        public string GetControllerNameByIpAddress(string ipAddress)
        {
            var foundController = _controllerCommAndData.ControllersFound.FirstOrDefault(c => c.IpAddress.Equals(ipAddress));
            if (foundController == null) { return ipAddress; }

            var controllerName = foundController.Name;
            if (!string.IsNullOrWhiteSpace(foundController.Name)) { return controllerName; }

            controllerName = string.IsNullOrWhiteSpace(foundController.MdnsName) ? ipAddress : foundController.MdnsName;
            return controllerName;
        }

        /// <summary>
        /// ConcurrentBag has no way to remove a chosen item, so a new bag is built from the
        /// controllers that are not IsEqualTo the target, and each matching controller is deleted
        /// from the database.
        /// </summary>
        public async Task DeleteControllerAsync(VeldafenController controllerToDelete)
        {
            var newControllerList = new ConcurrentBag<VeldafenController>();

            foreach (var controller in _controllerCommAndData.ControllersFound)
            {
                if (!controller.IsEqualTo(controllerToDelete))
                {
                    newControllerList.Add(controller);
                    continue;
                }

                await _veldafenRepository.DeleteControllerFromDatabaseAsync(controller);
            }

            // The swap happens only after every database delete finished, so other readers of
            // ControllersFound never see a half-filtered bag.
            _controllerCommAndData.ControllersFound = newControllerList;
        }

        /// <summary>
        /// Colors, groups, themes and schedules are emptied in place when present, and
        /// ControllerColors goes through its setter so _colorData is cleared too.
        /// </summary>
        public void ClearControllerCollections()
        {
            ControllerColors = ClearCollection(ControllerColors);
            ControllerGroups = ClearCollection(ControllerGroups);
            ControllerThemes = ClearCollection(ControllerThemes);
            ControllerSchedules = ClearCollection(ControllerSchedules);
        }

        /// <summary>
        /// Returns the same collection emptied, so existing bindings stay attached, or a new empty
        /// one when given null.
        /// </summary>
        private static ObservableCollection<T> ClearCollection<T>(
            ObservableCollection<T> collection)
        {
            if (collection == null)
            {
                return new ObservableCollection<T>();
            }

            collection.Clear();
            return collection;
        }

        /// <summary>
        /// Uses the stored group JSON when present; otherwise runs a full group sync, which also
        /// saves.
        /// </summary>
        public async Task PreCacheGroups()
        {
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            var groupsFromStorage = await _secureStorage.GetAsync("controllerGroups" + guidOfCurrentSite);

            if (IsDataInSecureStorage(groupsFromStorage))
            {
                ControllerGroups =
                    JsonConvert
                        .DeserializeObject<ObservableCollection<VeldafenGroup>>(groupsFromStorage);
            }
            else
            {
                // not saved group list, get groups from controllers
                ControllerGroups = await GetGroupsForUseInAppAsync();
            }
        }

        /// <summary>
        /// Stored groups are only trusted when a stored checksum exists and equals
        /// groupListChecksum. Example: stored "A" and argument "A" loads from storage; argument "B"
        /// saves "B" and fetches from the controllers.
        /// </summary>
        public async Task PreCacheGroups(string groupListChecksum)
        {
            var siteGuid = _currentSiteRepo.GetCurrentSite().Guid;
            var controllerGroupsFromSecureStorage = await _secureStorage.GetAsync("controllerGroups" + siteGuid);
            var controllerGroupListChecksumFromStorage = await _secureStorage.GetAsync("controllerGroupListChecksum" + siteGuid);

            if (IsDataInSecureStorage(controllerGroupsFromSecureStorage) && 
                controllerGroupListChecksumFromStorage != null &&
                controllerGroupListChecksumFromStorage == groupListChecksum)
            {
                // res the actual stored groups. use deserialized group string from storage and set ControllerGroups
                ControllerGroups = JsonConvert.DeserializeObject<ObservableCollection<VeldafenGroup>>(controllerGroupsFromSecureStorage);

                await SaveGroupListChecksumToSecureStorage(controllerGroupListChecksumFromStorage);
            }
            else
            {
                // checksum doesn't match or don't have a saved group list, get groups from controllers
                if (groupListChecksum != null)
                {
                    await SaveGroupListChecksumToSecureStorage(groupListChecksum);
                }
                ControllerGroups = await GetGroupsForUseInAppAsync();
           }
        }

        /// <summary>
        /// Uses the stored schedule JSON when present; otherwise runs the full schedule sync, which
        /// saves the list as well.
        /// </summary>
        public async Task PreCacheSchedules()
        {
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            var schedulesFromStorage = await _secureStorage.GetAsync("controllerSchedules" + guidOfCurrentSite);

            if (IsDataInSecureStorage(schedulesFromStorage))
            {
                ControllerSchedules =
                    JsonConvert
                        .DeserializeObject<ObservableCollection<VeldafenSchedule>>(schedulesFromStorage);
            }
            else
            {
                // not saved schedule list, get schedules from controllers
                ControllerSchedules = await GetScheduleListOrchestratorAsync();
            }
        }

        public async Task PreCacheColors()
        {
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            var colorsFromStorage = await _secureStorage.GetAsync("controllerColors" + guidOfCurrentSite);

            if (IsDataInSecureStorage(colorsFromStorage))
            {
                ControllerColors =
                    JsonConvert
                        .DeserializeObject<ObservableCollection<VeldafenColor>>(colorsFromStorage);
            }
            else
            {
                // not saved color list, get colors from controllers
                ControllerColors = await GetColorsFromAllControllersAsync();
            }
        }

        /// <summary>
        /// Stored themes are used when present; the fallback sets and saves ControllerThemes
        /// itself, so its return value is not needed here.
        /// </summary>
        public async Task PreCacheThemes()
        {
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            var themesFromStorage = await _secureStorage.GetAsync("controllerThemes" + guidOfCurrentSite);

            if (IsDataInSecureStorage(themesFromStorage))
            {
                ControllerThemes =
                    JsonConvert
                        .DeserializeObject<ObservableCollection<VeldafenTheme>>(themesFromStorage);
            }
            else
            {
                // not saved theme list, get themes from controllers
                await GetSyncedThemeListFromControllersAsync();
            }
        }

        /// <summary>
        /// Loads themes first if needed, then fetches and saves a theme's groups only when that
        /// theme is missing or has none stored.
        /// </summary>
        public async Task PreCacheGroupsInTheme(int themeIndex)
        {
            if (ControllerThemes == null || ControllerThemes.Count <= 0)
            {
                await PreCacheThemes();
            }

            var theme = ControllerThemes
                ?.FirstOrDefault(t => t.ThemeIndex == themeIndex);

            if (theme?.GroupsInTheme == null || theme.GroupsInTheme.Count <= 0)
            {
                // groups are not saved in the theme, get groups from controllers
                var groupsInTheme = await GetGroupsForThemeFromAllControllersAsync(themeIndex);
                // If no theme with this index exists, the fetched groups are returned by the sync
                // but not kept on any theme; the theme list is still saved.
                if (theme != null)
                {
                    theme.GroupsInTheme = groupsInTheme;
                }

                var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
                await _secureStorage.SetAsync("controllerThemes" + guidOfCurrentSite, JsonConvert.SerializeObject(ControllerThemes));
            }
        }

        public async Task ResaveGroupsToSecureStorage()
        {
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerGroups" + guidOfCurrentSite, JsonConvert.SerializeObject(ControllerGroups));
        }

        public async Task ResaveThemesToSecureStorage()
        {
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerThemes" + guidOfCurrentSite, JsonConvert.SerializeObject(ControllerThemes));
        }

        public async Task SaveGroupListChecksumToSecureStorage(string groupListChecksum)
        {
            var guidOfCurrentSite = _currentSiteRepo.GetCurrentSite().Guid;
            await _secureStorage.SetAsync("controllerGroupListChecksum" + guidOfCurrentSite, groupListChecksum);
        }

        /// <summary>
        /// A null or empty string, or the text "[]" of an empty serialized list, counts as nothing
        /// stored, so the callers fall back to a controller sync.
        /// </summary>
        private static bool IsDataInSecureStorage(string dataFromSecureStorage)
        {
            return !string.IsNullOrEmpty(dataFromSecureStorage) && dataFromSecureStorage != "[]";
        }
    }
}
