/*
 * Lets the user edit one color's hue and saturation, either by tapping rectangles on a color
 * canvas or by stepping the values, and can light a chosen group with that color while editing.
 * OnNavigatingTo reads "selectedVeldafenColor" and "userIntent", loads the groups, and remembers
 * the starting hue and saturation so Cancel can restore them. Each change to SelectedColor's hue
 * or saturation raises its PropertyChanged handler, which looks the color up in
 * RectVeldafenColorDict and publishes PlaceTargetByLocationEvent with that rectangle's location.
 * When TestGroupIsOn is set, color changes are pushed to every controller through ISessionData and
 * the selected group is lit with them. Saving, deleting and cancelling all go back, and save and
 * delete pass "colorEditedKey", "navigatedFromPage" and "userIntent".
 */
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.Errors;
using Veldafen.Views.Resources.Languages;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Veldafen.ViewModels
{
    public class ColorDetailsPageViewModel : PageViewModelBase, ICanBeBusy
    {
        private const string PLACEHOLDER_GROUP_NAME = "";

        /// <summary>
        /// Holds the session data that the color, group and test-illumination calls go through to
        /// reach the controllers.
        /// </summary>
        private readonly ISessionData _sessionData;
        private readonly IPageDialogService _pageDialogService;
        private readonly IDeviceService _deviceService;
        private readonly IErrorHandler _errorHandler;
        private readonly IBrowser _browser;
        private readonly IControllerUtilities _controllerUtilities;
        /// <summary>
        /// Hue captured in UpdateColorPicker when the page opens; CancelEditColor writes it back if
        /// the hue was changed.
        /// </summary>
        internal int OriginalHue;
        /// <summary>
        /// Saturation captured alongside OriginalHue and restored with it on cancel.
        /// </summary>
        internal int OriginalSaturation;

        public DelegateCommand OnPageAppearingCommand { get; }
        public DelegateCommand OnPageDisappearingCommand { get; }
        public DelegateCommand CancelEditColorCommand { get; }
        public DelegateCommand TestIlluminateGroupCommand { get; }
        public DelegateCommand IncreaseSatCommand { get; }
        public DelegateCommand DecreaseSatCommand { get; }
        public DelegateCommand IncreaseHueCommand { get; }
        public DelegateCommand DecreaseHueCommand { get; }
        public DelegateCommand DeleteColorCommand { get; }
        public DelegateCommand EntryGotFocusCommand { get; }
        public DelegateCommand EntryLostFocusCommand { get; }
        public DelegateCommand SaveCommand { get; }
        private VeldafenColor _selectedColor = new VeldafenColor();
        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old color to the new one, so
        /// only the current color's hue and saturation changes reposition the target.
        /// </summary>
        public VeldafenColor SelectedColor
        {
            get {
                return _selectedColor;
            }
            set {
                // Unhooking before SetProperty stops a color that is no longer shown from still
                // driving the target.
                if (SelectedColor != null)
                {
                    SelectedColor.PropertyChanged -= SelectedColor_PropertyChanged;
                }

                SetProperty(ref _selectedColor, value);

                if (SelectedColor != null)
                {
                    SelectedColor.PropertyChanged += SelectedColor_PropertyChanged;
                }
            }
        }
        /// <summary>
        /// Maps each canvas rectangle to the color drawn in it, and is filled through
        /// TryToAddToVeldafenColorDictionary. Taps search it by point, and
        /// SetTargetLocationByVeldafenColor searches it by hue and saturation.
        /// </summary>
        public Dictionary<SKRect, VeldafenColor> RectVeldafenColorDict;
        private ObservableCollection<VeldafenGroup> _groups;
        public ObservableCollection<VeldafenGroup> Groups
        {
            get {
                return _groups;
            }
            set {
                SetProperty(ref _groups, value);
            }
        }
        private VeldafenGroup _selectedGroup;
        public VeldafenGroup SelectedGroup
        {
            get {
                return _selectedGroup;
            }
            set {
                // Before switching groups, the previous group is given zero intensity and pushed
                // to the controllers. ResetOriginalGroupAsync is started but not awaited, so the
                // setter goes on at once. A group whose name equals the placeholder constant is
                // not reset.
                if (OriginalGroup != null && OriginalGroup.Name != PLACEHOLDER_GROUP_NAME)
                {
                    OriginalGroup.Intensity = 0;
                    // ResetOriginalGroupAsync reads OriginalGroup and SelectedGroup before its
                    // first await, so it still sees the old group even though the lines below
                    // replace both.
                    ResetOriginalGroupAsync();
                }

                SetProperty(ref _selectedGroup, value);

                if (SelectedGroup == null)
                {
                    return;
                }

                // This group becomes the one to reset on the next switch.
                OriginalGroup = SelectedGroup;

                // The returned task is not awaited. The call does nothing unless the color is
                // valid, the test is on and updates are not blocked.
                UpdateColorAndIlluminateTestGroup(SelectedColor, SelectedGroup);
            }
        }
        private VeldafenGroup _originalGroup = new VeldafenGroup();
        public VeldafenGroup OriginalGroup
        {
            get {
                return _originalGroup;
            }
            set {
                SetProperty(ref _originalGroup, value);
            }
        }
        /// <summary>
        /// True while a text entry has focus, so typed digits are not sent to the controllers one
        /// keystroke at a time. OnEntryLostFocusAsync clears it and sends the final value once.
        /// </summary>
        private bool _shouldBlockUpdateColorCalls;
        public bool ShouldBlockUpdateColorCalls
        {
            get {
                return _shouldBlockUpdateColorCalls;
            }
            set {
                SetProperty(ref _shouldBlockUpdateColorCalls, value);
            }
        }
        private bool _testGroupIsOn;
        /// <summary>
        /// The setter also switches the test button's labels and background, so those bindings
        /// always follow this flag.
        /// </summary>
        public bool TestGroupIsOn
        {
            get {
                return _testGroupIsOn;
            }
            set {
                SetProperty(ref _testGroupIsOn, value);
                TestIlluminateButtonText = TestGroupIsOn ? AppStrings.TEST_ILLUMINATE_GROUP_BUTTON_TEXT_OFF : AppStrings.TEST_ILLUMINATE_GROUP_BUTTON_TEXT_ON;
                StartColorTestButtonText = TestGroupIsOn ? AppStrings.STOP_TEST : AppStrings.START_TEST;
                StartColorTestButtonBackgroundColor = TestGroupIsOn ? "#f9f9f9" : "#ffffff";
            }
        }
        private string _startColorTestButtonBackgroundColor;
        public string StartColorTestButtonBackgroundColor
        {
            get {
                return _startColorTestButtonBackgroundColor;
            }
            set {
                SetProperty(ref _startColorTestButtonBackgroundColor, value);
            }
        }

        private string _startColorTestButtonText;
        public string StartColorTestButtonText
        {
            get {
                return _startColorTestButtonText;
            }
            set {
                SetProperty(ref _startColorTestButtonText, value);
            }
        }
        private bool _isBusy;
        public bool IsBusy
        {
            get {
                return _isBusy;
            }
            set {
                SetProperty(ref _isBusy, value);
            }
        }
        private string _testIlluminateButtonText;
        public string TestIlluminateButtonText
        {
            get {
                return _testIlluminateButtonText;
            }
            set {
                SetProperty(ref _testIlluminateButtonText, value);
            }
        }
        /// <summary>
        /// The four validity flags below are only read in this code, through ColorIsValid. All of
        /// them must be true before a color is sent or saved.
        /// </summary>
        private bool _hueIsValidInteger;
        public bool HueIsValidInteger
        {
            get {
                return _hueIsValidInteger;
            }
            set {
                SetProperty(ref _hueIsValidInteger, value);
            }
        }
        private bool _hueIsWithinValidRange;
        public bool HueIsWithinValidRange
        {
            get {
                return _hueIsWithinValidRange;
            }
            set {
                SetProperty(ref _hueIsWithinValidRange, value);
            }
        }
        private bool _saturationIsValidInteger;
        public bool SaturationIsValidInteger
        {
            get {
                return _saturationIsValidInteger;
            }
            set {
                SetProperty(ref _saturationIsValidInteger, value);
            }
        }
        private bool _saturationIsWithinValidRange;
        public bool SaturationIsWithinValidRange
        {
            get {
                return _saturationIsWithinValidRange;
            }
            set {
                SetProperty(ref _saturationIsWithinValidRange, value);
            }
        }
        /// <summary>
        /// Comes in on the navigation parameters and is sent back unchanged by
        /// GenerateNavigationParameters.
        /// </summary>
        internal string UserIntent = string.Empty;

        public ColorDetailsPageViewModel(ISessionData sessionData, IEventAggregator eventAggregator, INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IErrorHandler errorHandler, IBrowser browser, IControllerUtilities controllerUtilities) :
            base(eventAggregator, navigationService)
        {
            _sessionData = sessionData;
            _pageDialogService = pageDialogService;
            _deviceService = deviceService;
            _errorHandler = errorHandler;
            _browser = browser;
            _controllerUtilities = controllerUtilities;

            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand = new DelegateCommand(OnPageDisappearing);
            SaveCommand = new DelegateCommand(SaveColorDetails);
            TestIlluminateGroupCommand = new DelegateCommand(OnTestIlluminateGroupAsync);
            IncreaseSatCommand = new DelegateCommand(OnIncreaseSat);
            DecreaseSatCommand = new DelegateCommand(OnDecreaseSat);
            IncreaseHueCommand = new DelegateCommand(OnIncreaseHue);
            DecreaseHueCommand = new DelegateCommand(OnDecreaseHue);
            DeleteColorCommand = new DelegateCommand(OnDeleteColorRequested);
            EntryGotFocusCommand = new DelegateCommand(OnEntryGotFocus);
            EntryLostFocusCommand = new DelegateCommand(OnEntryLostFocusAsync);
            RectVeldafenColorDict = new Dictionary<SKRect, VeldafenColor>();
            CancelEditColorCommand = new DelegateCommand(CancelEditColor);
        }

        public override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Lets a lights-off broadcast turn the test flag off, so the button text matches the
            // lights.
            EventAggregator.GetEvent<AllLightsAreOffEvent>().Subscribe(OnAllLightsAreOff);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            EventAggregator.GetEvent<AllLightsAreOffEvent>().Unsubscribe(OnAllLightsAreOff);
        }

        /// <summary>
        /// The first color added for a rectangle is kept, and later adds with an equal key are
        /// ignored rather than throwing.
        /// </summary>
        public void TryToAddToVeldafenColorDictionary(SKRect colorRectKey, VeldafenColor veldafenColorValue)
        {
            if (!RectVeldafenColorDict.ContainsKey(colorRectKey))
            {
                RectVeldafenColorDict.Add(colorRectKey, veldafenColorValue);
            }
        }

        /// <summary>
        /// The order matters. Validate throws before anything is loaded. LoadGroupsAsync runs
        /// before the color is applied, and the SelectedGroup it sets only lights lights if
        /// TestGroupIsOn is already true. Any exception becomes an error popup, and finally always
        /// leaves the page idle with the test off.
        /// </summary>
        public override async void OnNavigatingTo(INavigationParameters navParams)
        {
            try
            {
                IsBusy = true;
                Validate(navParams);

                base.OnNavigatingTo(navParams);

                await LoadGroupsAsync();
                GetUserIntent(navParams);
                UpdateColorPicker(navParams);
            }
            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
            finally
            {
                IsBusy = false;
                TestGroupIsOn = false;
            }
        }

        /// <summary>
        /// Repeats target placement once the page is shown. If no rectangle in the dictionary
        /// matches the color's hue and saturation at that point, nothing is published.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (SelectedColor != null)
            {
                SetTargetLocationByVeldafenColor(SelectedColor);
            }
        }

        private async void CancelEditColor()
        {
            try
            {
                // Controllers are only written to when the hue or saturation differs from the
                // values captured on arrival. Unchanged colors go straight back.
                if (ColorShouldBeReverted())
                {
                    SelectedColor.HueInt = OriginalHue;
                    SelectedColor.SaturationInt = OriginalSaturation;
                    // Sends the restored color, because test illumination may already have pushed
                    // the edited color to the controllers.
                    await _sessionData.AddOrEditColorForAllControllers(SelectedColor);
                }

                await Utilities.TestableGoBackAsync.Invoke(NavigationService);
            }
            catch (Exception ex)
            {
                await _errorHandler.TrackAndShowPopUpFor(ex);
            }
        }

        private bool ColorShouldBeReverted()
        {
            // A null color never counts as changed. For example, opening with hue 120 and stepping
            // it to 121 returns true here.
            return SelectedColor != null && (SelectedColor.HueInt != OriginalHue || SelectedColor.SaturationInt != OriginalSaturation);
        }

        public async Task OnCanvasTappedAsync(ElementTouchedEventArgs eventArgs)
        {
            if (eventArgs == null || !eventArgs.PointTouched.HasValue)
            {
                return;
            }

            // Runs on the calling thread. If several rectangles contain the touch point, each match
            // is applied in turn, and the last one seen decides the final color.
            var colors = RectVeldafenColorDict.Where(kvp => kvp.Key.Contains(eventArgs.PointTouched.Value.X, eventArgs.PointTouched.Value.Y));

            // Each match copies its hue and saturation into SelectedColor, which also moves the
            // target through the PropertyChanged handler. Controllers are only updated on
            // Released, so dragging moves the target without sending a color.
            foreach (var kvp in colors)
            {
                SelectedColor.HueInt = kvp.Value.HueInt;
                SelectedColor.SaturationInt = kvp.Value.SaturationInt;

                if (TestGroupIsOn && eventArgs.TouchType == Views.Effects.TouchActionType.Released)
                {
                    await UpdateColorAndIlluminateTestGroup(SelectedColor, SelectedGroup);
                }
            }
        }

        public override async void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            try
            {
                // Turns the test lighting off for the current group when the page is left. A
                // failure only shows the network-check alert and does not navigate.
                await _sessionData.ClearTestGroupWithColorAsync(SelectedGroup);
            }
            catch (Exception)
            {
                await _controllerUtilities.AlertUserToCheckNetworkWhenNoControllersAreFound();
            }
        }

        internal void SetTargetLocationByVeldafenColor(VeldafenColor veldafenColor)
        {
            // Nothing is placed while any validity flag is false.
            if (!ColorIsValid())
            {
                return;
            }

            // KeyValuePair is a struct, so FirstOrDefault with no match gives a pair whose Value
            // is null. That is what the next check catches.
            var keyValuePair = RectVeldafenColorDict.Where(kvp => veldafenColor.HueInt == kvp.Value.HueInt && veldafenColor.SaturationInt == kvp.Value.SaturationInt).FirstOrDefault();

            if (keyValuePair.Value == null)
            {
                return;
            }

            SelectedColor.HueInt = keyValuePair.Value.HueInt;
            SelectedColor.SaturationInt = keyValuePair.Value.SaturationInt;
            // The rectangle's top-left corner is published, not its center.
            var point = keyValuePair.Key.Location;

            EventAggregator.GetEvent<PlaceTargetByLocationEvent>().Publish(point);
        }

        internal NavigationParameters GenerateNavigationParameters()
        {
            var navigationParams = new NavigationParameters();
            navigationParams.Add("colorEditedKey", SelectedColor);
            navigationParams.Add("navigatedFromPage", "ColorDetailsPage");
            navigationParams.Add("userIntent", UserIntent);

            return navigationParams;
        }

        /// <summary>
        /// Toggles the test lighting. Nothing happens without both a group and a color.
        /// </summary>
        internal async void OnTestIlluminateGroupAsync()
        {
            if (SelectedGroup == null || SelectedColor == null)
            {
                return;
            }

            if (TestGroupIsOn)
            {
                try
                {
                    await _sessionData.ClearTestGroupWithColorAsync(SelectedGroup);
                    // The flag is only cleared after the controllers accept the clear. If the
                    // clear throws, the flag stays true and the no-controller flow runs.
                    TestGroupIsOn = false;
                }
                catch (Exception)
                {
                    await Utilities.AlertUserToNoControllerSituationAndNavigateToControllersAsync(_deviceService, _pageDialogService, NavigationService, _browser);
                }
            }
            else {
                // The flag must be set before the update call, because
                // UpdateColorAndIlluminateTestGroup returns early while it is false.
                TestGroupIsOn = true;
                await UpdateColorAndIlluminateTestGroup(SelectedColor, SelectedGroup);
            }
        }

        internal async Task UpdateColorAndIlluminateTestGroup(VeldafenColor colorToUpdate, VeldafenGroup groupToIlluminate)
        {
            // Returns quietly when the color is invalid, the test is off, or an entry has focus.
            // Callers get a completed task in every case.
            if (!ColorIsValid() || !TestGroupIsOn || ShouldBlockUpdateColorCalls)
            {
                return;
            }

            try
            {
                // The color is saved on the controllers before the group is lit with it.
                await _sessionData.AddOrEditColorForAllControllers(colorToUpdate);
                await _sessionData.IlluminateTestGroupWithColor(colorToUpdate, groupToIlluminate);
            }
            catch (Exception)
            {
                await Utilities.AlertUserToNoControllerSituationAndNavigateToControllersAsync(_deviceService, _pageDialogService, NavigationService, _browser);
            }
        }

        internal async Task ResetOriginalGroupAsync()
        {
            // Captured at the top because the SelectedGroup setter replaces OriginalGroup right
            // after starting this call.
            var groupToReset = OriginalGroup;
            try
            {
                if (TestGroupIsOn)
                {
                    // SelectedGroup is read before the first await, so when this is called from
                    // the setter it still names the group being left.
                    await _sessionData.ClearTestGroupWithColorAsync(SelectedGroup);
                }
                await _sessionData.EditGroupOnAllControllers(groupToReset);
            }
            catch (Exception)
            {
                await Utilities.AlertUserToNoControllerSituationAndNavigateToControllersAsync(_deviceService, _pageDialogService, NavigationService, _browser);
            }
        }

        /// <summary>
        /// Text that int.TryParse rejects comes back unchanged. For example, ("12", 1) gives "13",
        /// ("-3", 5) gives "2", and ("abc", 1) gives "abc".
        /// </summary>
        internal static string AddToStringByInteger(string intString, int valueToAdd)
        {
            if(!int.TryParse(intString, out int intValue))
            {
                return intString;
            }

            intValue += valueToAdd;
            intString = intValue.ToString();

            return intString;
        }

        internal async Task LoadGroupsAsync()
        {
            // A null or empty result clears SelectedGroup. The setter still resets the previous
            // OriginalGroup but leaves OriginalGroup unchanged.
            Groups = await _sessionData.GetGroupsForUseInAppAsync();

            if (Groups == null || Groups.Count == 0)
            {
                SelectedGroup = null;
                return;
            }

            // OriginalGroup is set first, so the SelectedGroup setter then zeroes the intensity of
            // Groups[0] itself and pushes it to the controllers, not whatever group was held
            // before.
            OriginalGroup = Groups[0];
            SelectedGroup = Groups[0];
        }

        internal bool ColorIsValid()
        {
            return HueIsValidInteger && HueIsWithinValidRange && SaturationIsValidInteger && SaturationIsWithinValidRange;
        }

        /// <summary>
        /// Saves the current color to all controllers, then goes back with the edited color and
        /// intent. Any failure runs the no-controller alert flow instead of going back.
        /// </summary>
        internal async Task OnSaveColorRequested()
        {
            try
            {
                await _sessionData.AddOrEditColorForAllControllers(SelectedColor);
                var navigationParameters = GenerateNavigationParameters();
                await Utilities.TestableGoBackAsyncWithParams.Invoke(NavigationService, navigationParameters, false, true);
            }
            catch(Exception)
            {
                await Utilities.AlertUserToNoControllerSituationAndNavigateToControllersAsync(_deviceService, _pageDialogService, NavigationService, _browser);
            }
        }

        internal async void OnDeleteColorRequested()
        {
            // Nothing changes unless the user confirms the dialog.
            if(!await _pageDialogService.DisplayAlertAsync(AppStrings.DELETE_COLOR_CONFIRMATION_TITLE, AppStrings.DELETE_COLOR_CONFIRMATION_MESSAGE, AppResources.Generic_DeletePrompt_Text, AppResources.Generic_DialogBox_Cancel))
            {
                return;
            }

            // Deletion overwrites the color with the constant hue and saturation pair and saves it
            // like any other edit. Both assignments fire PropertyChanged, which also looks up the
            // target.
            SelectedColor.HueInt = VeldafenConstants.UnusedColorHueSaturationCombo.Item1;
            SelectedColor.SaturationInt = VeldafenConstants.UnusedColorHueSaturationCombo.Item2;

            try
            {
                await _sessionData.AddOrEditColorForAllControllers(SelectedColor);
                var navigationParameters = GenerateNavigationParameters();
                await Utilities.TestableGoBackAsyncWithParams.Invoke(NavigationService, navigationParameters, false, true);
            }
            catch(Exception)
            {
                await Utilities.AlertUserToNoControllerSituationAndNavigateToControllersAsync(_deviceService, _pageDialogService, NavigationService, _browser);
            }
        }

        private void OnPageAppearing()
        {
            SubscribeToEvents();
        }

        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }

        private void OnAllLightsAreOff()
        {
            TestGroupIsOn = false;
        }

        private async void SaveColorDetails()
        {
            // OnSaveColorRequested catches its own exceptions, so IsBusy is normally cleared again
            // after both the save and the alert paths.
            IsBusy = true;
            if (ColorIsValid())
            {
                await OnSaveColorRequested();
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(AppStrings.COLOR_DETAILS_SAVE_ERROR_TITLE, AppStrings.COLOR_DETAILS_SAVE_ERROR_MESSAGE, AppStrings.OK_BUTTON_TEXT);
            }
            IsBusy = false;
        }

        private void SelectedColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the color are ignored. Only hue and saturation can move
            // the target.
            if (e.PropertyName == nameof(SelectedColor.HueInt) || e.PropertyName == nameof(SelectedColor.SaturationInt))
            {
                SetTargetLocationByVeldafenColor(SelectedColor);
            }
        } 

        private async void OnDecreaseHue()
        {
            // Hue steps are kept within 0 to 359. At 0 this returns, and at 1 it goes to 0 and is
            // sent.
            if (SelectedColor.HueInt <= 0)
            {
                return;
            }

            SelectedColor.HueInt -= 1;

            await UpdateColorAndIlluminateTestGroup(SelectedColor, SelectedGroup);
        }

        private async void OnIncreaseHue() 
        { 
            // Stops at 359. At 358 the hue becomes 359 and is sent, and pressing again at 359 does
            // nothing.
            if (SelectedColor.HueInt >= 359)
            {
                return;
            }

            SelectedColor.HueInt += 1;

            await UpdateColorAndIlluminateTestGroup(SelectedColor, SelectedGroup);
        }

        private async void OnDecreaseSat() 
        {
            // Saturation steps stay within 0 to 100. At 0 the decrease is ignored.
            if (SelectedColor.SaturationInt <= 0)
            {
                return;
            }

            SelectedColor.SaturationInt -= 1;

            await UpdateColorAndIlluminateTestGroup(SelectedColor, SelectedGroup);
        }

        private async void OnIncreaseSat() 
        {
            // Stops at 100. At 99 the saturation becomes 100 and is sent.
            if (SelectedColor.SaturationInt >= 100)
            {
                return;
            }

            SelectedColor.SaturationInt += 1;

            await UpdateColorAndIlluminateTestGroup(SelectedColor, SelectedGroup);
        }

        private async void OnEntryLostFocusAsync()
        {
            // Unblocking first matters, because UpdateColorAndIlluminateTestGroup returns early
            // while the block is set.
            ShouldBlockUpdateColorCalls = false;
            await UpdateColorAndIlluminateTestGroup(SelectedColor, SelectedGroup);
        }

        private void OnEntryGotFocus() {
            ShouldBlockUpdateColorCalls = true;
        }

        private static void Validate(INavigationParameters navParams)
        {
            // Throws only when the parameters are missing, or when the color key is present but
            // holds null. A missing key is allowed, and the page then keeps the default
            // VeldafenColor.
            if (navParams == null || SelectedColorIsNull(navParams))
            {
                throw new Exception(AppResources.ColorDetailsPage_ColorNotFoundErrorDialogBox_Text);
            }
        }

        private static bool SelectedColorIsNull(INavigationParameters navParams)
        {
            // True only when the key is present and its value is null. A missing key is not
            // reported here.
            return navParams.ContainsKey("selectedVeldafenColor")
                    && GetSelectedColorFrom(navParams) == null;
        }

        private void GetUserIntent(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("userIntent"))
            {
                // The value is converted with ToString, so a null value throws, and
                // OnNavigatingTo's catch turns that into the error popup.
                UserIntent = parameters["userIntent"].ToString();
            }
        }

        private void UpdateColorPicker(INavigationParameters navParams)
        {
            if (!navParams.ContainsKey("selectedVeldafenColor"))
            {
                return;
            }

            // Goes through the property setter, so this color's PropertyChanged subscription is
            // set up before the originals are read.
            SelectedColor = GetSelectedColorFrom(navParams);

            // This snapshot is what ColorShouldBeReverted compares against and what
            // CancelEditColor restores.
            OriginalHue = SelectedColor.HueInt;
            OriginalSaturation = SelectedColor.SaturationInt;

            SetTargetLocationByVeldafenColor(SelectedColor);
        }

        /// <summary>
        /// A direct cast, so a value that is not a VeldafenColor throws InvalidCastException, which
        /// OnNavigatingTo catches.
        /// </summary>
        private static VeldafenColor GetSelectedColorFrom(INavigationParameters navParams) => (VeldafenColor)navParams["selectedVeldafenColor"];
    }
}
