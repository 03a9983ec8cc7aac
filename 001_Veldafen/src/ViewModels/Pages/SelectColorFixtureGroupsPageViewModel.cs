/*
 * Lets the user mark groups passed in through navigation as color fixtures, then adds those groups
 * through the group command handler. On arrival it reads the "GroupList" parameter and loads, or
 * creates, the color with ID "1"; that color is the one every select-all and toggle assigns. Each
 * group's IsSelected flag mirrors whether it is a color group after a change, and
 * AllGroupsSelected and AllGroupsSelectedCheckbox keep the select-all box in step with those
 * flags. After a successful add, AddGroups opens the groups tab with navigation parameters, while
 * NewAddGroups publishes events and returns to the root page.
 */
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.Data.Color;
using Veldafen.Services.Errors;
using Veldafen.Services.WrappedServices.Interfaces;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;
using static Veldafen.Services.Utilities;

namespace Veldafen.ViewModels.Pages
{
    public class SelectColorFixtureGroupsPageViewModel : PageViewModelBase
    {
        private readonly IBrowser _browser;
        private readonly IColorData _colorData;
        private readonly IDeviceService _deviceService;
        private readonly IDialogServiceWrapper _dialogService;
        private readonly IErrorHandler _errorHandler;
        private readonly IGroupCommandHandler _groupCommandHandler;
        private readonly IPageDialogService _pageDialogService;
        private readonly IControllerUtilities _controllerUtilities;
        /// <summary>
        /// Backing field for the select-all checkbox, which can differ from the computed
        /// AllGroupsSelected.
        /// </summary>
        private bool _allGroupsSelectedCheckbox;
        private System.Collections.Generic.List<VeldafenGroup> _groupList;
        private bool _isBusy;
        private string _modalBusyText;

        public SelectColorFixtureGroupsPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IColorData colorData,
            IErrorHandler errorHandler,
            IDialogServiceWrapper dialogService,
            IGroupCommandHandler groupCommandHandler,
            IDeviceService deviceService,
            IPageDialogService pageDialogService,
            IBrowser browser,
            IControllerUtilities controllerUtilities) : base(eventAggregator, navigationService)
        {
            _colorData = colorData;
            _errorHandler = errorHandler;
            _dialogService = dialogService;
            _groupCommandHandler = groupCommandHandler;
            _deviceService = deviceService;
            _pageDialogService = pageDialogService;
            _browser = browser;
            _controllerUtilities = controllerUtilities;
            CancelCommand = new DelegateCommand(CancelSelectingColorFixtures);
            SelectAllCommand = new DelegateCommand(SelectAllGroupsAsColorFixtures);
            DeselectAllCommand = new DelegateCommand(DeselectAllGroupsAsColorFixtures);
            ConfirmCommand = new DelegateCommand(AddGroups);
            NewConfirmCommand = new DelegateCommand(NewAddGroups);
            ToggleGroupAsColorFixtureCommand = new DelegateCommand<VeldafenGroup>(ToggleGroupAsColorFixture);
        }

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand SelectAllCommand { get; }
        public DelegateCommand DeselectAllCommand { get; }
        public DelegateCommand ConfirmCommand { get; }
        public DelegateCommand NewConfirmCommand { get; }
        public DelegateCommand<VeldafenGroup> ToggleGroupAsColorFixtureCommand { get; }

        /// <summary>
        /// A null GroupList gives false, while an empty list gives true because All holds for no
        /// elements. The property has no backing field, so it is raised by hand after each change
        /// to the groups.
        /// </summary>
        public bool AllGroupsSelected => GroupList?.All((g) => g.IsSelected) ?? false;

        public bool AllGroupsSelectedCheckbox
        {
            get => _allGroupsSelectedCheckbox;
            // Checking the box runs select-all. Unchecking runs deselect-all only while every
            // group is still selected. So when ToggleGroupAsColorFixture turns one group off and
            // pushes false here, the other groups keep their color.
            set
            {
                SetProperty(ref _allGroupsSelectedCheckbox, value);
                if (value)
                    SelectAllCommand.Execute();
                else
                {
                    if (GroupList.All((g) => g.IsSelected))
                        DeselectAllCommand.Execute();
                }
            }
        }

        public VeldafenColor DefaultColor { get; set; }

        public System.Collections.Generic.List<VeldafenGroup> GroupList
        {
            get => _groupList;
            set => SetProperty(ref _groupList, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string ModalBusyText
        {
            get => _modalBusyText;
            set => SetProperty(ref _modalBusyText, value);
        }

        /// <summary>
        /// Busy text is shown before the parameter is read. If "GroupList" is missing, an error
        /// popup is shown and the page goes back without loading a color.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            ModalBusyText = AppResources.Generic_Loading_Text;
            IsBusy = true;
            base.OnNavigatedTo(parameters);
            GroupList = parameters?.GetValue<System.Collections.Generic.List<VeldafenGroup>>("GroupList");
            if (GroupList == null)
            {
                await _errorHandler.TrackAndShowPopUpFor(new Exception(AppResources.GroupsPage_CouldNotLoadColorFixtureSelection_Text));
                await TestableGoBackAsync(NavigationService);
                return;
            }

            await GetDefaultColor();

            IsBusy = false;
            ModalBusyText = string.Empty;
        }

        /// <summary>
        /// The selection flags live on the group objects, so they are reset when leaving in case
        /// the same objects are shown again.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (GroupList != null)
            {
                foreach (var group in GroupList)
                {
                    group.IsSelected = false;
                }
            }

            IsBusy = false;
            ModalBusyText = string.Empty;
        }

        /// <summary>
        /// Searches the colors from all controllers for ID "1". If none exists, it builds one from
        /// the unused hue and saturation pair, saves it to all controllers, and uses it as
        /// DefaultColor. Any exception shows an error popup and goes back.
        /// </summary>
        private async Task GetDefaultColor()
        {
            try
            {
                var colors = await _colorData.GetColorsFromAllControllersAsync();
                DefaultColor = colors.FirstOrDefault(c => c.ColorId == "1");

                if (DefaultColor is null)
                {
                    VeldafenColor blankColor = new VeldafenColor
                    {
                        ColorId = "1",
                        HueInt = VeldafenConstants.UnusedColorHueSaturationCombo.Item1,
                        SaturationInt = VeldafenConstants.UnusedColorHueSaturationCombo.Item2
                    };
                    await _colorData.AddOrEditColorForAllControllers(blankColor);
                    DefaultColor = blankColor;
                }
            }
            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);
                await TestableGoBackAsync(NavigationService);
            }
        }

        private void CancelSelectingColorFixtures()
        {
            // The page goes back only when the dialog result's "Leave Without Saving" value is
            // true. Any other answer keeps the current choices on screen.
            _dialogService.ShowDialog("UnsavedChangesDialog", async result =>
            {
                if (result.Parameters.GetValue<bool>("Leave Without Saving"))
                {
                    await TestableGoBackAsync(NavigationService);
                }
            });
        }

        /// <summary>
        /// Removes the color fixture from every group, then copies IsColorGroup into IsSelected so
        /// the flag reflects each group's actual state.
        /// </summary>
        private void DeselectAllGroupsAsColorFixtures()
        {
            foreach (var group in GroupList)
            {
                group.SetToNoColorFixture();
                group.IsSelected = group.IsColorGroup;
            }

            RaisePropertyChanged("AllGroupsSelected");
        }

        /// <summary>
        /// If assigning DefaultColor to any group throws, groups handled before it keep the color,
        /// an error popup is shown, and the page goes back.
        /// </summary>
        private async void SelectAllGroupsAsColorFixtures()
        {
            try
            {
                foreach (var group in GroupList)
                {
                    group.SetColorFixture(DefaultColor);
                    group.IsSelected = group.IsColorGroup;
                }

                RaisePropertyChanged("AllGroupsSelected");
            }
            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);
                await TestableGoBackAsync(NavigationService);
            }
        }

        /// <summary>
        /// Runs for a single tapped group. Copying the recomputed AllGroupsSelected into the
        /// checkbox checks it once the last group is turned on, which runs select-all again. When a
        /// group is turned off, the checkbox is unchecked without clearing the others.
        /// </summary>
        internal void ToggleGroupAsColorFixture(VeldafenGroup group)
        {
            group.ToggleAsColorFixture(DefaultColor);

            group.IsSelected = group.IsColorGroup;

            RaisePropertyChanged("AllGroupsSelected");

            AllGroupsSelectedCheckbox = AllGroupsSelected;
        }

        /// <summary>
        /// Adds every group in GroupList, not only the selected ones, one at a time in list order.
        /// On success, the tabbed page opens on GroupsPage with HighlightedGroups set to the group
        /// numbers. If an add or the navigation throws, earlier groups stay added, later ones are
        /// skipped, and the check-network alert is shown. Busy state is cleared on both paths.
        /// </summary>
        private async void AddGroups()
        {
            ModalBusyText = string.Format(AppResources.AddGroupsPage_ModalBusyAdding_text, GroupList.Count);
            IsBusy = true;

            try
            {
                foreach (var group in GroupList)
                {
                    await _groupCommandHandler.AddGroup(group);
                }

                string destination = $"VeldafenTabbedPage?selectedTab=GroupsPage";

                NavigationParameters parameters = new NavigationParameters
                {
                    { "HighlightedGroups", GroupList.Select(g => g.GroupNumber) }
                };

                await TestableNavigateAsyncByString(NavigationService, destination, parameters, false);
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }

            IsBusy = false;
            ModalBusyText = string.Empty;
        }

        /// <summary>
        /// Uses the same adding loop, error alert and busy handling as AddGroups; only the steps
        /// after a successful add differ.
        /// </summary>
        private async void NewAddGroups()
        {
            ModalBusyText = string.Format(AppResources.AddGroupsPage_ModalBusyAdding_text, GroupList.Count);
            IsBusy = true;

            try
            {
                foreach (var group in GroupList)
                {
                    await _groupCommandHandler.AddGroup(group);
                }

                // Instead of navigating with parameters, this variant announces the added groups
                // and asks for the groups tab through events, and returns to the root page.
                EventAggregator.GetEvent<GroupsAddedEvent>().Publish(GroupList);
                // The first event's payload is GroupList itself, the same list whose groups were
                // just added.
                EventAggregator.GetEvent<NavToTabRequestedEvent>().Publish(nameof(Views.NewGroupsPage));

                await TestableGoBackToRootAsync(NavigationService);
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }

            IsBusy = false;
            ModalBusyText = string.Empty;
        }
    }
}
