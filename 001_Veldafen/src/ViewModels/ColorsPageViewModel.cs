/*
 * Backs the colors list page. It keeps an observable collection of colors and fills it from the
 * session cache when the page appears with an empty list. Pull-to-refresh replaces that collection
 * with a fresh fetch from all controllers, and a tapped color opens one of two detail pages. Every
 * change to the collection, and every swap of the collection itself, re-raises ColorListIsEmpty so
 * the empty-state view stays in step. SubscribeToEvents and UnsubscribeFromEvents are paired with
 * the page appearing and disappearing.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using static Veldafen.Services.Utilities;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Prism.Unity;
using Xamarin.Essentials.Interfaces;
using Veldafen.Views.Resources.Languages;
using Xamarin.Essentials;

namespace Veldafen.ViewModels
{
    public class ColorsPageViewModel : PageViewModelBase
    {
        private readonly ISessionData _sessionData;
        private readonly IPageDialogService _pageDialogService;
        private readonly IDeviceService _deviceService;
        private readonly IBrowser _browser;
        private string _headerLabel;
        private bool _isRefreshActive;
        private string _noColorsAvailableText;
        private readonly IControllerUtilities _controllerUtilities;

        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand<VeldafenColor> NavToColorDetailsCommand { get; }
        public DelegateCommand<VeldafenColor> NewNavToNewColorDetailsCommand { get; }
        public DelegateCommand PullToRefreshCommand { get; }
        /// <summary>
        /// Created eagerly so the list is not null before the first refresh; this initializer
        /// bypasses the setter, so the constructor hooks its CollectionChanged itself.
        /// </summary>
        private ObservableCollection<VeldafenColor> _colorsList = new ObservableCollection<VeldafenColor>();

        public ObservableCollection<VeldafenColor> ColorList
        {
            get => _colorsList;
            // Moves the CollectionChanged handler from the old collection to the new one, so only
            // the current collection drives ColorListIsEmpty; a null value is stored but left
            // unhooked. ColorListIsEmpty is raised explicitly because swapping in a collection
            // that already holds items fires no CollectionChanged.
            set
            {
                if (_colorsList != null)
                {
                    _colorsList.CollectionChanged -= HandleNotifyCollectionChangedEventHandler;
                }

                SetProperty(ref _colorsList, value);

                if (_colorsList != null)
                {
                    _colorsList.CollectionChanged += HandleNotifyCollectionChangedEventHandler;
                }

                RaisePropertyChanged(nameof(ColorListIsEmpty));
            }
        }

        public string HeaderLabel
        {
            get => _headerLabel;
            private set => SetProperty(ref _headerLabel, value);
        }

        public bool IsRefreshActive
        {
            get => _isRefreshActive;
            set => SetProperty(ref _isRefreshActive, value);
        }

        public string NoColorsAvailableText
        {
            get => _noColorsAvailableText;
            set => SetProperty(ref _noColorsAvailableText, value);
        }
        
        /// <summary>
        /// True for a null list as well as an empty one.
        /// </summary>
        public bool ColorListIsEmpty => ColorList == null || ColorList.Count == 0;

        /// <summary>
        /// Fixed at false on this page, as is SelectEllipseVisible.
        /// </summary>
        public bool SaveButtonVisible
        {
            get { return false; }
        }

        public bool SelectEllipseVisible
        {
            get { return false; }
        }

        public ColorsPageViewModel(IEventAggregator eventAggregator, INavigationService navigationService,
            ISessionData sessionData, IPageDialogService pageDialogService, IDeviceService deviceService, IBrowser browser,
            IControllerUtilities controllerUtilities)
            : base(eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;
            _deviceService = deviceService;
            _browser = browser;
            _controllerUtilities = controllerUtilities;
            
            HeaderLabel = AppStrings.COLORS;

            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            NavToColorDetailsCommand = new DelegateCommand<VeldafenColor>(NavToColorDetails);
            NewNavToNewColorDetailsCommand = new DelegateCommand<VeldafenColor>(NewNavToNewColorDetails);
            PullToRefreshCommand = new DelegateCommand(PullToRefresh);
            _colorsList.CollectionChanged += HandleNotifyCollectionChangedEventHandler;
            
        }

        /// <summary>
        /// Awaits the session's pre-cache step, then appends each cached controller color to the
        /// current list, so each Add re-raises ColorListIsEmpty. Being async void, it cannot be
        /// awaited by its caller.
        /// </summary>
        private async void PopulateColorListUsingCache()
        {
            await _sessionData.PreCacheColors();

            foreach (var color in _sessionData.ControllerColors)
            {
                ColorList.Add(color);
            }
        }

        /// <summary>
        /// Clears the message and swaps in an empty list first, so no stale colors show while
        /// IsRefreshActive is on. An exception from the fetch leads to a network alert and is not
        /// rethrown, so the list stays empty. Example: a fetch that returns zero colors, or one
        /// that throws, ends with NoColorsAvailableText set to NO_COLORS_AVAILABLE.
        /// </summary>
        internal async Task RefreshColorListFromControllersAsync()
        {
            NoColorsAvailableText = String.Empty;
            ColorList = new ObservableCollection<VeldafenColor>();
            IsRefreshActive = true;
            try
            {
                ColorList = await _sessionData.GetColorsFromAllControllersAsync();
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
            IsRefreshActive = false;
            if (ColorListIsEmpty)
            {
                NoColorsAvailableText = AppStrings.NO_COLORS_AVAILABLE;
            }
        }

        private async void OnPageAppearing()
        {
            SubscribeToEvents();
            // Only an empty list is filled from the cache, so returning to the page keeps the
            // existing items; the fill is not awaited, so items may be added after this method has
            // moved on.
            if (ColorListIsEmpty)
            {
                PopulateColorListUsingCache();
            }

            // Clears the first item still marked IsSelected, if any, so the list appears with no
            // selection.
            var colorPreviouslySelected = ColorList.FirstOrDefault(cl => cl.IsSelected);

            if (colorPreviouslySelected != null)
            {
                colorPreviouslySelected.IsSelected = false;
            }
        }

        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        private async void PullToRefresh()
        {
            await RefreshColorListFromControllersAsync();
        }

        /// <summary>
        /// A null selection is ignored, and a color wheel entry shows an alert instead of
        /// navigating. Any other color goes to ColorDetailsPage under the key
        /// selectedVeldafenColor.
        /// </summary>
        private async void NavToColorDetails(VeldafenColor selectedVeldafenColor)
        {
            if (selectedVeldafenColor == null) return;

            if (selectedVeldafenColor.IsColorWheel)
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.COLOR_WHEEL_EDIT_DIALOG_TITLE,
                    AppStrings.COLOR_WHEEL_EDIT_DIALOG_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return;
            }

            var navigationParams = new NavigationParameters();
            navigationParams.Add("selectedVeldafenColor", selectedVeldafenColor);

            await NavigationService.TestableNavigateAsyncByString("ColorDetailsPage", navigationParams);
        }
        
        /// <summary>
        /// Same guards and parameter key as NavToColorDetails; only the target page,
        /// NewColorDetailsPage, differs.
        /// </summary>
        private async void NewNavToNewColorDetails(VeldafenColor selectedVeldafenColor)
        {
            if (selectedVeldafenColor == null) return;

            if (selectedVeldafenColor.IsColorWheel)
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.COLOR_WHEEL_EDIT_DIALOG_TITLE,
                    AppStrings.COLOR_WHEEL_EDIT_DIALOG_MESSAGE, AppStrings.OK_BUTTON_TEXT);
                return;
            }

            var navigationParams = new NavigationParameters();
            navigationParams.Add("selectedVeldafenColor", selectedVeldafenColor);

            await NavigationService.TestableNavigateAsyncByString("NewColorDetailsPage", navigationParams);
        }

        /// <summary>
        /// Any add, remove, move, replace or reset on the current list re-evaluates the empty
        /// state.
        /// </summary>
        private void HandleNotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ColorListIsEmpty));
        }
    }
}
