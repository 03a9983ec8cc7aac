/*
 * Backs the page for creating, viewing, editing, copying and deleting a theme, meaning its name,
 * index letter, image and member groups. On navigation, the action factory picks actions from the
 * view model and the navigation parameters, and each runs in turn against this instance; then the
 * image is refreshed and event handlers are subscribed. Changing SelectedThemeLetter sets
 * Theme.ThemeIndex, and that change can make OnThemePropertyChanged replace the theme's groups
 * with those stored on the controllers. Saving runs CanSaveTheme, then SaveTheme, which either
 * adds the theme or edits it through the command handler, depending on IsEditMode. The theme image
 * lives in the image repository, keyed by the selected letter rather than by the theme object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Veldafen.Services.Errors;
using Veldafen.Site.Favorites;
using Veldafen.Site.Images;
using Veldafen.Views.Resources.Languages;
using Xamarin.Essentials;
using Prism.Navigation;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Events;
using Prism.Services;
using Prism.Unity;
using Veldafen.Models;
using Veldafen.Services;
using Veldafen.Services.Media;
using Veldafen.ViewModels.ThemeDetailsPage.ActionFactory;
using Veldafen.ViewModels.ThemeDetailsPage.Actions;

namespace Veldafen.ViewModels.ThemeDetailsPage
{
    /// <summary>
    /// Meets IHaveAnImage through Image and HasImage, and both read the image repository under the
    /// current SelectedThemeLetter.
    /// </summary>
    public class ThemeDetailsPageViewModel : PageViewModelBase , Site.Images.IHaveAnImage
    {
        /// <summary>
        /// Holds the group last passed to a color or group-details page; each edit and color
        /// command sets it just before navigating.
        /// </summary>
        internal VeldafenGroup 					SelectedGroup;
        internal string                         CurrentThemeLetter;
        /// <summary>
        /// Reused across saves. SaveTheme sets EditedTheme before an edit, and after a successful
        /// add or edit it stores the saved name in OriginalThemeName, which IsThemeNameUnique
        /// treats as the theme's own name.
        /// </summary>
        internal readonly ThemeEditEventArgs    EditThemeEventArgs = new ThemeEditEventArgs();
        /// <summary>
        /// OnThemePropertyChanged compares this value, and the values "createNewThemeFromGroups"
        /// and "copyTheme" stop an index change from replacing the groups. It starts empty rather
        /// than null because Equals is called on it.
        /// </summary>
        internal string                         UserIntent = string.Empty;
        
        private readonly 	IPageDialogService              			_pageDialogService;
        private readonly 	ISessionData                    			_sessionData;
        private readonly 	IThemeDetailsActionFactory      			_themeDetailsActionFactory;
        private readonly 	IImageDataRepo                  			_imageDataRepo;
        private readonly 	IPhotoPickerService             			_photoPickerService;
        private readonly 	IFavoritesRepo                  			_favoritesRepo;
        private readonly 	IErrorHandler                   			_errorHandler;
        private readonly 	IThemeCommandHandler            			_themeCommandHandler;
        
        private 			bool                            			_moveOrDeleteGroupsMode;
        private 			string 											_moveOrDeleteButtonText;
        private 			string                          			_headerLabel;
        private 			bool                            			_isEditMode;
        private 			string                          			_selectedThemeLetter;
        private 			bool 											_isThemeNameValid;
        private 			VeldafenTheme                      			_theme;
        private 			bool                            			_isEditPictureIconVisible;
        private 			bool                            			_isBusy;
        private 			string 											_modalBusyText;
        private 			bool                            			_showModalBusyView;
        private 			bool                            			_areThemesRestricted;
        private 			bool                            			_isDeleteThemesButtonVisible;
        private 			bool                            			_isFavoritesEnabled;
        /// <summary>
        /// Set when the page opens with no navigation parameters; in that case CancelNewTheme
        /// removes the image stored under the theme's letter.
        /// </summary>
        private 			bool                            			_shouldDeleteImage;
        private 			bool                            			_shouldShowModalBusyView;
        private 			ObservableCollection<string>    			_availableThemeLetters = new ObservableCollection<string>();
        private 			string                          			_editImageText = string.Empty;
        public ThemeDetailsPageViewModel(
            INavigationService           navigationService
            ,ISessionData                sessionData
            ,IEventAggregator            eventAggregator
            ,IPageDialogService          pageDialogService
            ,IPhotoPickerService         photoPickerService
            ,IFavoritesRepo              favoritesRepo
            ,IErrorHandler               errorHandler
            ,IThemeDetailsActionFactory  themeDetailsActionFactory
            ,IImageDataRepo              imageDataRepo
            ,IThemeCommandHandler        themeCommandHandler)
            : base(eventAggregator, navigationService)
        {
            // The overlay starts visible with loading text and stays up until OnNavigatedToAsync
            // clears it in its finally block.
            ShowModalBusyView       = true;
            ModalBusyText           = AppStrings.LOADING_TEXT;
            _sessionData            = sessionData;
            _pageDialogService      = pageDialogService;
            _photoPickerService     = photoPickerService;
            _favoritesRepo          = favoritesRepo;
            _errorHandler           = errorHandler;
            _themeDetailsActionFactory = themeDetailsActionFactory;
            _imageDataRepo          = imageDataRepo;
            _themeCommandHandler    = themeCommandHandler;
            // This is the starting label only; MoveOrDeleteGroupsToggle replaces it with the
            // localized Done or Edit text.
            MoveOrDeleteButtonText  = "Edit";

            // Most commands come in a plain and a "New" pair. The pairs differ in the page names
            // they navigate to, in the parameters they send, and, for saving, in whether they go
            // back one page or to the navigation root.
            EditGroupCommand        = new DelegateCommand<VeldafenGroup>(EditGroup);
            NewEditGroupCommand     = new DelegateCommand<VeldafenGroup>(NewEditGroup);
            MoveOrDeleteGroupsToggleCommand = new DelegateCommand(MoveOrDeleteGroupsToggle);

            DeleteGroupFromThemeCommand     = new DelegateCommand<VeldafenGroup>(DeleteGroupFromTheme);
            DeleteThemeCommand              = new DelegateCommand(DeleteTheme);
            NavigateToSelectGroupsCommand   = new DelegateCommand(NavigateToSelectGroups);
            NewNavigateToSelectGroupsCommand = new DelegateCommand(NewNavigateToSelectGroups);
            SaveCommand                     = new DelegateCommand(SaveThemeDetails);
            NewSaveCommand                  = new DelegateCommand(NewSaveThemeDetails);
            EditColorOfGroupCommand         = new DelegateCommand<VeldafenGroup>(EditColorOfGroup);
            NewEditColorOfGroupCommand      = new DelegateCommand<VeldafenGroup>(NewEditColorOfGroup);
            CancelNewThemeCommand           = new DelegateCommand(CancelNewTheme);
            ShowRestrictedThemesWarningCommand  = new DelegateCommand(ShowRestrictedThemesWarning);
            OnPageAppearingCommand              = new DelegateCommand(OnPageAppearing);
            OnPageDisappearingCommand           = new DelegateCommand(OnPageDisappearing);
            GroupIntensityChangedCommand        = new DelegateCommand<VeldafenGroup>(OnGroupIntensityChanged);

            // The picker command checks CanAddOrEditImage first; the action sheet command offers
            // delete, choose and cancel without that check.
            SelectThemePictureCommand           = new DelegateCommand(OnSelectThemePictureCommand);
            OpenThemePictureActionSheetCommand  = new DelegateCommand(OpenThemePictureActionSheet);

            // Assigning through the Theme setter hooks OnThemePropertyChanged to this empty
            // starting theme.
            Theme = new VeldafenTheme();
        }
        
        public DelegateCommand<VeldafenGroup>  EditGroupCommand { get; }
        public DelegateCommand<VeldafenGroup>  NewEditGroupCommand { get; }
        
        public DelegateCommand MoveOrDeleteGroupsToggleCommand { get; }
        
        public DelegateCommand<VeldafenGroup> DeleteGroupFromThemeCommand { get; }
        
        public DelegateCommand                  NavigateToSelectGroupsCommand { get; }
        public DelegateCommand                  NewNavigateToSelectGroupsCommand { get; }
        public DelegateCommand                  SaveCommand { get; }
        public DelegateCommand                  NewSaveCommand { get; }
        public DelegateCommand<VeldafenGroup>      EditColorOfGroupCommand { get; }
        public DelegateCommand<VeldafenGroup>      NewEditColorOfGroupCommand { get; }
        public DelegateCommand                  CancelNewThemeCommand { get; }
        public DelegateCommand                  ShowRestrictedThemesWarningCommand { get; }
        public DelegateCommand                  OnPageAppearingCommand { get; }
        public DelegateCommand                  OnPageDisappearingCommand { get; }
        public DelegateCommand<VeldafenGroup>      GroupIntensityChangedCommand { get; }
        public DelegateCommand                  SelectThemePictureCommand { get; }
        public DelegateCommand                  DeleteThemeCommand { get; }
        public DelegateCommand                  OpenThemePictureActionSheetCommand { get; private set; }
        public ObservableCollection<string>     AvailableThemeLetters
        {
            get => _availableThemeLetters;
            set => SetProperty(ref _availableThemeLetters, value);
        }
        public bool                     MoveOrDeleteGroupsMode
        {
            get => _moveOrDeleteGroupsMode;
            set => SetProperty(ref _moveOrDeleteGroupsMode, value);
        }
        public string MoveOrDeleteButtonText
        {
            get => _moveOrDeleteButtonText;
            private set => SetProperty(ref _moveOrDeleteButtonText, value);
        }
        public string                   HeaderLabel 
        {
            get => _headerLabel;
            set => SetProperty(ref _headerLabel, value);
        }
        public bool IsEditMode 
        {
            get => _isEditMode;
            set => SetProperty(ref _isEditMode, value);
        }
        public string SelectedThemeLetter 
        {
            get => _selectedThemeLetter;
            set
            {
                // The field is stored before ThemeIndex is derived from it. Setting ThemeIndex can
                // raise the theme's PropertyChanged and reload its groups. RefreshImage then
                // clears the repository cache so Image is read again for the new letter.
                SetProperty(ref _selectedThemeLetter, value);
                Theme.ThemeIndex = _selectedThemeLetter.ConvertLetterToIndex();
                RefreshImage();
            } 
        }
        public bool IsThemeNameValid 
        {
            get => _isThemeNameValid;
            set => SetProperty(ref _isThemeNameValid, value);
        }

        public string                   EditImageText
        {
            get => _editImageText;
            private set => SetProperty(ref _editImageText, value);
        }

        public ImageSource              Image
        {
            // Every read asks the repository, so HasImage and CanAddOrEditImage also query it on
            // each call.
            get => _imageDataRepo.GetImage(SelectedThemeLetter);
            set
            {
                // The new image is stored under the current letter, and bindings for Image,
                // HasImage and the edit icon and text are then refreshed.
                _imageDataRepo.SetImage(value, SelectedThemeLetter);
                UpdateViewModelWhenImageUpdated();
            }
        }
        /// <summary>
        /// Built on each read from the localized text with a "+ " prefix.
        /// </summary>
        public string                   AddGroupText => "+ " + AppResources.ThemeDetailsPage_AddGroup_Text;
        public bool                     HasImage => Image != null;
        public VeldafenTheme               Theme
        {
            get => _theme;
            set
            {
                // The handler is detached from the old theme before the swap and attached to the
                // new one, so only the current theme's ThemeIndex changes trigger group reloads,
                // and a replaced theme no longer calls into this view model.
                if (_theme != null) Theme.PropertyChanged -= OnThemePropertyChanged;
                SetProperty(ref _theme, value);
                if (_theme != null) Theme.PropertyChanged += OnThemePropertyChanged;
            }
        }
        public bool IsEditPictureIconVisible
        {
            get => _isEditPictureIconVisible;
            private set => SetProperty(ref _isEditPictureIconVisible, value);
        }
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }
        public string ModalBusyText
        {
            get => _modalBusyText;
            private set => SetProperty(ref _modalBusyText, value);
        }
        public bool ShowModalBusyView
        {
            get => _showModalBusyView;
            set => SetProperty(ref _showModalBusyView, value);
        }
        public bool AreThemesRestricted
        {
            get => _areThemesRestricted;
            set => SetProperty(ref _areThemesRestricted, value);
        }
        public bool IsDeleteThemesButtonVisible
        {
            get => _isDeleteThemesButtonVisible;
            set => SetProperty(ref _isDeleteThemesButtonVisible, value);
        }
        public bool ShouldDeleteImage
        {
            get => _shouldDeleteImage;
            set => SetProperty(ref _shouldDeleteImage, value);
        }
        public bool IsFavoritesEnabled
        {
            get => _isFavoritesEnabled;
            set => SetProperty(ref _isFavoritesEnabled, value);
        }
        public bool ShouldShowModalBusyView   
        {
            get => _shouldShowModalBusyView;
            set => SetProperty(ref _shouldShowModalBusyView, value);
        }
        /// <summary>
        /// Removes colons from the shared resource text; for example, a text such as "Theme Name:"
        /// becomes "Theme Name".
        /// </summary>
        public string ThemeNameLabel => AppResources.ThemeDetailsPage_ThemeNameLabel_Text.Replace(":","");
        public string ThemeLetterLabel => AppResources.ThemeDetailsPage_ThemeLetterLabel_Text.Replace(":","");
        
        /// <summary>
        /// An async void wrapper so the parameterless DelegateCommand can start the awaitable
        /// DeleteThemeAsync.
        /// </summary>
        private async void DeleteTheme()
        {
            await DeleteThemeAsync();
        }
        /// <summary>
        /// Does nothing unless the user accepts the confirmation. Inside the try, the theme is
        /// checked for null, deleted from all controllers, and its image is removed, in that order,
        /// so the image goes only if the controller delete succeeded. Errors are shown by the error
        /// handler, and the finally block always hides the overlay and navigates back.
        /// </summary>
        internal async Task DeleteThemeAsync()
        {
            if(await _pageDialogService.DisplayAlertAsync(
                title              : AppStrings.DELETE_THEME_CONFIRMATION_TITLE
                ,message            : AppStrings.DELETE_THEME_CONFIRMATION_MESSAGE
                ,acceptButton       : AppResources.Generic_DeletePrompt_Text
                ,cancelButton       : AppResources.Generic_DialogBox_Cancel))
            {
                ShowModalBusyView   = true;
                ModalBusyText       = AppResources.ThemesPage_DeleteThemeBusyModal_Text;
                try
                {
                    Validate(Theme);

                    await _sessionData.DeleteThemeFromAllControllers(Theme);
                    
                    // Images are keyed by the theme's index letter, so deleting the theme removes
                    // the image for that letter.
                    _imageDataRepo.RemoveImage(Theme.ThemeIndexLetter);
                }
                catch (Exception e)
                {
                    await _errorHandler.TrackAndShowPopUpFor(e);
                }
                finally
                {
                    ShowModalBusyView   = false;
                    // Navigation back sits in finally, so the page closes after a failed delete
                    // too, once the error popup has been awaited.
                    await Utilities.TestableGoBackAsync(NavigationService);
                }
            }
        }

        /// <summary>
        /// Throws a plain exception with a localized message for a null theme, so the caller's
        /// catch reports it through the error handler.
        /// </summary>
        private static void Validate(VeldafenTheme theme)
        {
            if (theme == null)
            {
                throw new Exception(AppResources.ThemesPage_NullThemeErrorDialogBox_Text);
            }
        }
        
        /// <summary>
        /// Returns at once when themes are restricted, leaving the busy flags and Theme untouched.
        /// It does not run CanSaveTheme itself, so callers validate first, as SaveThemeDetails and
        /// OnGroupIntensityChangedAsync do. Errors are reported here and not rethrown.
        /// </summary>
        public async Task SaveTheme()
        {
            if (AreThemesRestricted)
                return;
            IsBusy                  = true;
            ShowModalBusyView       = true;

            // ThemeIndex is derived again from the selected letter so the saved theme matches the
            // letter picker. This assignment can raise the theme's PropertyChanged like any other
            // index change.
            Theme.ThemeIndex = _selectedThemeLetter.ConvertLetterToIndex();

            try
            {
                // A new theme is added to the session directly; an edited one goes through the
                // command handler, with args that still carry the name it had before this save.
                if (!IsEditMode)
                {
                    await _sessionData.AddThemeAsync(Theme);
                }
                else
                {
                    EditThemeEventArgs.EditedTheme = Theme;
                    await _themeCommandHandler.EditTheme(EditThemeEventArgs);
                }
                
                // After a successful add or edit, the current name becomes the original name.
                // Later saves of this theme, such as the automatic save in
                // OnGroupIntensityChangedAsync, therefore treat the name as its own and skip the
                // duplicate search.
                EditThemeEventArgs.OriginalThemeName    = Theme.Name;
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
            
            // Runs after the catch as well, so the overlay clears whether the save succeeded or an
            // error was reported.
            IsBusy                  = false;
            ShowModalBusyView       = false;
        }
        
        public override void SubscribeToEvents()
        {
            // Unsubscribing first keeps repeated calls from OnPageAppearing and OnNavigatedToAsync
            // from registering the same handlers twice on the Prism events.
            UnsubscribeFromEvents();
            base.SubscribeToEvents();
            EventAggregator.GetEvent<DisplayInfoAlertEvent>().Subscribe(OnDisplayInfoAlert);
            // An illumination request is routed to the same handler as a group intensity change,
            // so in edit mode it also saves the theme.
            EventAggregator.GetEvent<IlluminateGroupRequestedEvent>().Subscribe(OnGroupIntensityChanged);
        }
        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            EventAggregator.GetEvent<DisplayInfoAlertEvent>().Unsubscribe(OnDisplayInfoAlert);
            EventAggregator.GetEvent<IlluminateGroupRequestedEvent>().Unsubscribe(OnGroupIntensityChanged);
        }
        /// <summary>
        /// An async void override because Prism calls OnNavigatedTo synchronously; the real work is
        /// in the awaitable OnNavigatedToAsync.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            await OnNavigatedToAsync(parameters);
        }
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Leaving the page drops the event subscriptions so alerts and intensity saves stop
            // reaching this view model.
            TearDownThemeDetailsPage();
        }
        
        /// <summary>
        /// Checks run in order, and only the first failure is shown. First comes a valid name with
        /// at least one group, then a name unique regardless of case, then a name of letters,
        /// digits and whitespace only. For example, "Movie Night" passes the last check and
        /// "Movie-Night" fails on '-'. Each alert is awaited before false is returned.
        /// </summary>
        internal async Task<bool> CanSaveTheme()
        {
            var canSave = true;
            if (!IsThemeNameValid || Theme.GroupsInTheme == null || Theme.GroupsInTheme.Count <= 0)
            {
                canSave = false;
                await _pageDialogService.DisplayAlertAsync(AppStrings.SAVE_THEME_ERROR_TITLE
                    ,AppStrings.SAVE_THEME_ERROR_MESSAGE
                    ,AppStrings.OK_BUTTON_TEXT);
            }
            else if (!IsThemeNameUnique())
            {
                canSave = false;
                await _pageDialogService.DisplayAlertAsync(AppStrings.SAVE_THEME_ERROR_TITLE
                    , AppStrings.THEME_HAS_INVALID_NAME_ERROR_MESSAGE
                    , AppStrings.OK_BUTTON_TEXT);
            }
            else if (Theme.Name.Any(thisChar => !char.IsLetterOrDigit(thisChar) && !char.IsWhiteSpace(thisChar)))
            {
                canSave = false;
                await _pageDialogService.DisplayAlertAsync(AppStrings.SAVE_THEME_ERROR_TITLE
                    , AppStrings.THEME_HAS_INVALID_CHARACTERS_ERROR_MESSAGE
                    , AppStrings.OK_BUTTON_TEXT);
            }
            return canSave;
        }
        /// <summary>
        /// A name equal to the original name, ignoring case, counts as unique, so renaming "Relax"
        /// to "relax" while editing passes. Otherwise, the first controller theme whose name
        /// matches ignoring case makes it fail; for example, a new "Party" against an existing
        /// "PARTY" returns false.
        /// </summary>
        internal bool IsThemeNameUnique()
        {
            if (string.Equals(Theme.Name, EditThemeEventArgs.OriginalThemeName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            var result = true;
            foreach (var theme in _sessionData.ControllerThemes)
            {
                if (string.Equals(theme.Name, Theme.Name, StringComparison.OrdinalIgnoreCase))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Saves at once only in edit mode. A new theme is saved only through the save commands. If
        /// validation fails, its dialog is shown and nothing is saved.
        /// </summary>
        internal async Task OnGroupIntensityChangedAsync()
        {
            if (!IsEditMode)
                return;
            try
            {
                if (await CanSaveTheme())
                    await SaveTheme();
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
        }
        /// <summary>
        /// An empty parameter set marks the image to be deleted on cancel. The factory's actions
        /// run one at a time in the order returned, each awaited, so a later action sees state set
        /// by an earlier one. Errors here go only to analytics, without a popup, and the finally
        /// block subscribes to events and clears the busy flags even when an action fails.
        /// </summary>
        internal async Task OnNavigatedToAsync(INavigationParameters navParams)
        {
            IsBusy              = true;
            ShowModalBusyView   = true;
            // Sets a global flag read elsewhere so group cards show their intensity.
            Globals.ShouldShowIntensityOnGroupCard = true;
            if (navParams.Count == 0)
            {
                ShouldDeleteImage = true;
            }
            try
            {
                var actions = _themeDetailsActionFactory.GetActions(this, navParams);
                foreach (var action in actions)
                {
                    await action.Execute(this, navParams);
                }
                RefreshImage();
            }
            catch (Exception e)
            {
                e.PublishExceptionToAnalytics();
            }
            finally
            {
                SubscribeToEvents();
                IsBusy              = false;
                ShowModalBusyView   = false;
            }
        }

        /// <summary>
        /// Groups are matched by GroupNumberInt. An added group whose number is already in the
        /// theme is skipped, and removal takes out the theme's own instance with that number, which
        /// may be a different object from the one passed. Both parameters may be null, but
        /// Theme.GroupsInTheme must not be.
        /// </summary>
        internal void UpdateGroupsInTheme(ObservableCollection<VeldafenGroup> groupsToAdd, VeldafenGroup  groupToRemove)
        {
            if (groupsToAdd != null)
            {
                foreach (var group in groupsToAdd)
                {
                    var existingGroupInTheme = Theme.GroupsInTheme.FirstOrDefault(g => g.GroupNumberInt == group.GroupNumberInt);
                    if (existingGroupInTheme == null)
                        Theme.GroupsInTheme.Add(group);
                }
            }

            if (groupToRemove != null)
            {
                var groupToRemoveFromTheme = Theme.GroupsInTheme.FirstOrDefault(g => g.GroupNumberInt == groupToRemove.GroupNumberInt);
                if (groupToRemoveFromTheme != null)
                    Theme.GroupsInTheme.Remove(groupToRemoveFromTheme);
            }

            // The list is replaced with a new collection sorted by number, not sorted in place, so
            // bindings receive a new collection. For example, groups 5 and 2 plus an added 3
            // become 2, 3, 5.
            Theme.GroupsInTheme = new ObservableCollection<VeldafenGroup>(Theme.GroupsInTheme.OrderBy(g => g.GroupNumberInt));
        }
        
        /// <summary>
        /// Removes the image only for a page opened with no parameters, then goes back; a failure
        /// in either step is shown by the error handler.
        /// </summary>
        private async void CancelNewTheme()
        {
            try
            {
                if (ShouldDeleteImage)
                {
                    _imageDataRepo.RemoveImage(Theme.ThemeIndexLetter);
                }
                await Utilities.TestableGoBackAsync(NavigationService);
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
        }
        /// <summary>
        /// The warning is published as an event rather than shown directly; OnDisplayInfoAlert
        /// shows it while this view model is subscribed.
        /// </summary>
        private void ShowRestrictedThemesWarning()
        {
            var infoAlertArgs = new InfoAlertArgs
            {
                Title       = AppStrings.RESTRICTED_THEMES_ERROR_TITLE
                ,Message    = _sessionData.RestrictedThemesErrorMessageBuilder()
            };
            EventAggregator.GetEvent<DisplayInfoAlertEvent>().Publish(infoAlertArgs);
        }
        
        private async void OnSelectThemePictureCommand()
        {
            // The picker opens only in move or delete mode, or when no image is stored for the
            // current letter.
            if (!CanAddOrEditImage())
                return;

            SelectThemePicture();
        }
        private async void SelectThemePicture()
        {
            try
            {
                var response = await _photoPickerService.GetImageStreamAsync();
                if (response != null)
                {
                    // The picked stream is captured in the lambda and handed to
                    // ImageSource.FromStream. The Image setter then stores the result under the
                    // current letter and refreshes the bindings.
                    Image = ImageSource.FromStream(() => response); 
                }
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
            }
        }
        /// <summary>
        /// Removes the stored image for the theme's letter, and the two notifications make bindings
        /// read Image and HasImage again from the repository.
        /// </summary>
        private async void DeleteThemePicture()
        {
            _imageDataRepo.RemoveImage(Theme.ThemeIndexLetter);
            RaisePropertyChanged(nameof(Image));
            RaisePropertyChanged(nameof(HasImage));
        }
        private async void OpenThemePictureActionSheet()
        {
            // Each button carries its own callback, so choosing delete or choose calls
            // DeleteThemePicture or SelectThemePicture directly, and cancel runs an empty action.
            IActionSheetButton deleteButton = ActionSheetButton.CreateButton(AppStrings.DELETE_PHOTO_TEXT, DeleteThemePicture);
            IActionSheetButton chooseButton = ActionSheetButton.CreateButton(AppStrings.CHOOSE_PHOTO_TEXT, SelectThemePicture);
            IActionSheetButton cancelButton = ActionSheetButton.CreateButton(AppResources.Generic_DialogBox_Cancel, () => {});

            await _pageDialogService.DisplayActionSheetAsync(AppStrings.PHOTO_SELECTION_ACTION_SHEET_TITLE
                , deleteButton, chooseButton, cancelButton);
        }
        /// <summary>
        /// True in move or delete mode, or when no image exists. The same value decides whether the
        /// edit picture icon is visible.
        /// </summary>
        private bool CanAddOrEditImage()
        {
            return MoveOrDeleteGroupsMode || Image == null;
        }
        private void OnPageAppearing()
        {
            SubscribeToEvents();
            // Read again on each appearance, so a change to the favorites setting shows up when
            // the user returns to the page.
            IsFavoritesEnabled                      = _favoritesRepo.IsFavoritesFeatureEnabled();
        }
        private void OnPageDisappearing()
        {
            UnsubscribeFromEvents();
        }
        /// <summary>
        /// Only a ThemeIndex change to a non-negative index triggers this. The theme's groups are
        /// then replaced by those stored for that index across all controllers, unless the page was
        /// opened to create a theme from selected groups or to copy one; in those cases the groups
        /// already brought in are kept. Any failure shows a generic edit-error dialog.
        /// </summary>
        private async void OnThemePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (string.Equals(e.PropertyName, nameof(Theme.ThemeIndex)) && 
                    Theme.ThemeIndex >= 0 && 
                    !UserIntent.Equals("createNewThemeFromGroups") && 
                    !UserIntent.Equals("copyTheme"))
                {
                    Theme.GroupsInTheme = await _sessionData.GetGroupsForThemeFromAllControllersAsync(Theme.ThemeIndex);
                }
            }
            catch
            {
                await _pageDialogService.DisplayAlertAsync(AppResources.ThemeDetailPage_EditThemeErrorDialogBox_Title
                    , AppResources.ThemeDetailPage_EditThemeErrorDialogBox_Text
                    , AppResources.Generic_OK_Button);
            }
        }
        private void EditColorOfGroup(VeldafenGroup groupToEdit)
        {
            SelectedGroup = groupToEdit;
            var navParams = GetNavParamsForGroupEdit(groupToEdit);
            Utilities.TestableNavigateAsyncByString(NavigationService, "SelectColorPage", navParams, false, true);
        }
        private void NewEditColorOfGroup(VeldafenGroup groupToEdit)
        {
            SelectedGroup = groupToEdit;
            var navParams = GetNavParamsForGroupEdit(groupToEdit);
            Utilities.TestableNavigateAsyncByString(NavigationService, "NewSelectColorPage", navParams, false, true);
        }
        /// <summary>
        /// A name that is null, empty or whitespace selects the intent for an unnamed group. The
        /// group's current color is sent along with the group itself.
        /// </summary>
        private static NavigationParameters GetNavParamsForGroupEdit(VeldafenGroup groupToEdit)
        {
            var navParams = new NavigationParameters
            {
                {"navigatedFromPage", "ThemeDetailsPage" },
                {"group", groupToEdit },
                {"selectedVeldafenColor", groupToEdit.GroupColor }
            };
            var userIntent = string.IsNullOrWhiteSpace(groupToEdit.Name)
                ? "selectingColorForUnnamedGroupInTheme"
                : "selectingColorForExistingGroupInTheme";
            navParams.Add("userIntent", userIntent);
            return navParams;
        }
        /// <summary>
        /// Differs from GetNavParamsForGroupEdit in naming the new page as the source and in not
        /// sending the group color.
        /// </summary>
        private 	static 	NavigationParameters GetNewNavParamsForGroupEdit(VeldafenGroup groupToEdit)
        {
            var navParams = new NavigationParameters
            {
                {"navigatedFromPage", "NewThemeDetailsPage" },
                {"group", groupToEdit }
            };
            var userIntent = string.IsNullOrWhiteSpace(groupToEdit.Name)
                ? "selectingColorForUnnamedGroupInTheme"
                : "selectingColorForExistingGroupInTheme";
            navParams.Add("userIntent", userIntent);
            return navParams;
        }
        /// <summary>
        /// Validation dialogs stop the flow before the overlay appears. SaveTheme reports its own
        /// errors and does not rethrow, so navigation back happens whether or not the save
        /// succeeded.
        /// </summary>
        private async void SaveThemeDetails()
        {
            if (!await CanSaveTheme())
                return;
            ModalBusyText       = string.Format(AppResources.AppStrings_SAVING_TEXT, Theme.Name);
            ShowModalBusyView   = true;

            await SaveTheme();

            ShowModalBusyView = false;
            await Utilities.TestableGoBackAsync(NavigationService);
        }
        /// <summary>
        /// Same flow as SaveThemeDetails, but it returns to the navigation root instead of going
        /// back one page.
        /// </summary>
        private async void NewSaveThemeDetails()
        {
            if (!await CanSaveTheme())
                return;
            ModalBusyText       = string.Format(AppResources.AppStrings_SAVING_TEXT, Theme.Name);
            ShowModalBusyView   = true;

            await SaveTheme();
            ShowModalBusyView   = false;

            await Utilities.TestableGoBackToRootAsync(NavigationService, null);
        }
        private 	async void 	NavigateToSelectGroups()
        {
            try
            {
                // New groups can be added only while the theme is below
                // VeldafenConstants.MaxNumberOfGroupsInTheme; at the limit an alert is shown instead
                // of the picker.
                if (Theme.GroupsInTheme.Count < VeldafenConstants.MaxNumberOfGroupsInTheme)
                {
                    // The theme itself is passed, so the group picker works on the same instance
                    // this page shows.
                    var navParams = new NavigationParameters {{"theme", Theme}};
                    await Utilities.TestableNavigateAsyncByString(NavigationService, "SelectGroupsForThemePage", navParams, false, true);
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync(AppStrings.TOO_MANY_GROUPS_IN_THEME_DIALOG_TITLE,
                        AppStrings.TOO_MANY_GROUPS_IN_THEME_DIALOG_MESSAGE,
                        AppStrings.OK_BUTTON_TEXT);
                }
            }
            catch (Exception e)
            {
                // After the error is shown, the page is left.
                await _errorHandler.TrackAndShowPopUpFor(e);
                await Utilities.TestableGoBackAsync(NavigationService);
            }
        }
        private 	async void 	NewNavigateToSelectGroups()
        {
            // The new flow requires a theme name before groups can be picked; the alert is shown
            // with an empty title.
            if (string.IsNullOrEmpty(Theme.Name))
            {
                await _pageDialogService.DisplayAlertAsync("",
                    AppStrings.THEME_NAME_REQUIRED,
                    AppStrings.OK_BUTTON_TEXT);
                
                return;
            }
            try
            {
                if (Theme.GroupsInTheme.Count < VeldafenConstants.MaxNumberOfGroupsInTheme)
                {
                    var navParams = new NavigationParameters {{"theme", Theme}};
                    await Utilities.TestableNavigateAsyncByString(NavigationService, "NewSelectGroupsForThemePage", navParams, false, true);
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync(AppStrings.TOO_MANY_GROUPS_IN_THEME_DIALOG_TITLE,
                        AppStrings.TOO_MANY_GROUPS_IN_THEME_DIALOG_MESSAGE,
                        AppStrings.OK_BUTTON_TEXT);
                }
            }
            catch (Exception e)
            {
                await _errorHandler.TrackAndShowPopUpFor(e);
                await Utilities.TestableGoBackAsync(NavigationService);
            }
        }
        /// <summary>
        /// Finds the theme's group by GroupNumber and then removes it through UpdateGroupsInTheme,
        /// which matches by GroupNumberInt and re-sorts. The event carries the instance that was
        /// passed in, not the one found in the theme.
        /// </summary>
        private	void DeleteGroupFromTheme(VeldafenGroup groupToDelete)
        {
            if (groupToDelete == null)
                return;
            var grpToDelete = Theme.GroupsInTheme.FirstOrDefault(g => g.GroupNumber == groupToDelete.GroupNumber);
            if (grpToDelete == null)
                return;
            UpdateGroupsInTheme(null, grpToDelete);
            EventAggregator.GetEvent<GroupRemovedFromThemeUiEvent>().Publish(groupToDelete);
        }
        private 	void 	MoveOrDeleteGroupsToggle()
        {
            // Each call flips the mode and swaps the label between the localized Done and Edit
            // texts. Because CanAddOrEditImage depends on the mode, the image icon and text are
            // updated too.
            MoveOrDeleteGroupsMode = !MoveOrDeleteGroupsMode;
            MoveOrDeleteButtonText = MoveOrDeleteGroupsMode ? AppResources.Generic_DonePrompt_Text : AppResources.Generic_Edit_Button;
            UpdateAddOrEditImageElement();
        }
        private 	async void 	EditGroup(VeldafenGroup groupToEdit)
        {
            SelectedGroup = groupToEdit;
            var navParams = GetNavParamsForGroupEdit(groupToEdit);
            await Utilities.TestableNavigateAsyncByString(NavigationService, "GroupDetailsPage", navParams, false, true);
        }
        private 	async void 	NewEditGroup(VeldafenGroup groupToEdit)
        {
            SelectedGroup = groupToEdit;
            var navParams = GetNewNavParamsForGroupEdit(groupToEdit);
            // Unlike EditGroup, the new group page also receives a remove flag and the whole
            // theme.
            navParams.Add("removeGroup", "Remove");
            navParams.Add("theme", Theme);
            
            await Utilities.TestableNavigateAsyncByString(NavigationService, "NewGroupDetailsPage", navParams, false, true);
        }
        private void TearDownThemeDetailsPage()
        {
            UnsubscribeFromEvents();
        }
        private void OnDisplayInfoAlert(InfoAlertArgs infoAlertArgs)
        {
            // The dialog task is not awaited, so the event handler returns as soon as the alert
            // has been requested.
            _pageDialogService.DisplayAlertAsync(
                infoAlertArgs.Title
                ,infoAlertArgs.Message
                ,AppStrings.OK_BUTTON_TEXT);
        }
        /// <summary>
        /// The group argument is ignored; any intensity change validates and saves the whole theme.
        /// </summary>
        private 	async void 	OnGroupIntensityChanged(VeldafenGroup group)
        {
            await OnGroupIntensityChangedAsync();
        }
        private 	void 	RefreshImage()
        {
            // The cache is cleared before notifying, so the Image getter reads fresh data from the
            // repository, for example after the letter changes or once the navigation actions have
            // run.
            _imageDataRepo.ClearCache();
            UpdateViewModelWhenImageUpdated();
        }
        private 	void 	UpdateAddOrEditImageElement()
        {
            // Shows the add text when no image exists and the edit text otherwise, and recomputes
            // icon visibility from the current mode and image.
            IsEditPictureIconVisible    = CanAddOrEditImage();
            EditImageText               = HasImage ? AppResources.ThemeDetailsPage_EditThemeImage_Text : AppResources.ThemeDetailsPage_AddThemeImage_Text;
        }
        private 	void 	UpdateViewModelWhenImageUpdated()
        {
            // Shared by the Image setter and RefreshImage, so every image change refreshes Image,
            // HasImage and the edit icon and text together.
            RaisePropertyChanged(nameof(Image));
            RaisePropertyChanged(nameof(HasImage));
            
			UpdateAddOrEditImageElement();
        }
    }
}
