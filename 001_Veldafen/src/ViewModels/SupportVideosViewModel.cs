/*
 * Controls which of 18 support video players is visible, so that after any tap at most one is
 * shown. Each video has a backing flag, a bindable IsXVisible property, a command and a toggle
 * method. Every toggle first clears all flags through AllVideosVisibilityFalse and then flips its
 * own flag. Because the reset has just made that flag false, the flip always makes it true, so a
 * tap shows the chosen video and hides any other. The constructor wires all commands and then
 * clears every flag.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels
{
    public class SupportVideosViewModel : PageViewModelBase
    {
        /// <summary>
        /// One flag per video, all false by default; each is written only through its matching
        /// property below so that bindings are notified.
        /// </summary>
        private bool _isControllerVideoVisible;
        private bool _isAddingGroupsVisible;
        private bool _isGroupDetailsVideoVisible;
        private bool _isEditGroupsVideoVisible;
        private bool _isDashboardImageVideoVisible;
        private bool _isBetaAppVideoVisible;
        private bool _isNamingControllersVideoVisible;
        private bool _isCreatingColorVisible;
        private bool _isDashboardFavoritesVideoVisible;
        private bool _isAddSiteVideoVisible;
        private bool _isChangeSiteVideoVisible;
        private bool _isShareSiteVideoVisible;
        private bool _isCreateThemeVideoVisible;
        private bool _isAddThemeVideoVisible;
        private bool _isCopyThemeVideoVisible;
        private bool _isDeleteThemeVideoVisible;
        private bool _isCreateProgramVideoVisible;
        private bool _isExclusiveProgramVideoVisible;

        #region DelegateCommands
        /// <summary>
        /// Each command runs one toggle method and has no CanExecute condition, so every command is
        /// always enabled.
        /// </summary>
        public DelegateCommand ToggleAddingControllerVideoPlayerCommand { get; set; }
        public DelegateCommand ToggleAddingGroupsVideoPlayerCommand { get; set; }
        public DelegateCommand ToggleGroupDetailsVideoPlayerCommand { get; set; }
        public DelegateCommand ToggleEditGroupsVideoPlayerCommand { get; set; }
        public DelegateCommand ToggleDashboardImageVideoPlayerCommand { get; set; }
        public DelegateCommand ToggleBetaAppVideoPlayerCommand { get; set; }
        public DelegateCommand ToggleNamingControllersVideoPlayerCommand { get; set; }
        public DelegateCommand ToggleCreatingColorVideoPlayerCommand { get; set; }
        public DelegateCommand ToggleDashboardFavoritesVideoCommand { get; set; }
        public DelegateCommand ToggleAddSiteVideoCommand { get; set; }
        public DelegateCommand ToggleChangeSiteVideoCommand { get; set; }
        public DelegateCommand ToggleShareSiteVideoCommand { get; set; }
        public DelegateCommand ToggleCreateThemeVideoCommand { get; set; }
        public DelegateCommand ToggleAddThemeVideoCommand { get; set; }
        public DelegateCommand ToggleCopyThemeVideoCommand { get; set; }
        public DelegateCommand ToggleDeleteThemeVideoCommand { get; set; }
        public DelegateCommand ToggleCreateProgramVideoCommand { get; set; }
        public DelegateCommand ToggleExclusiveProgramVideoCommand { get; set; }

        #endregion

        #region Bindable Properties

        #region video windows visibility

        /// <summary>
        /// Every property below follows this pattern: the base class's SetProperty stores the value
        /// and notifies bindings. A new video needs a field, a property, a command, a toggle method
        /// and a line in AllVideosVisibilityFalse; without that line its player would stay open
        /// when another one is chosen.
        /// </summary>
        public bool IsControllerVideoVisible
        {
            get => _isControllerVideoVisible;
            set => SetProperty(ref _isControllerVideoVisible, value);
        }

        /// <summary>
        /// Unlike most of the other properties, this name has no Video suffix, and neither does
        /// IsCreatingColorVisible; renaming either means changing every binding to it.
        /// </summary>
        public bool IsAddingGroupsVisible
        {
            get => _isAddingGroupsVisible;
            set => SetProperty(ref _isAddingGroupsVisible, value);
        }

        public bool IsGroupDetailsVideoVisible
        {
            get => _isGroupDetailsVideoVisible;
            set => SetProperty(ref _isGroupDetailsVideoVisible, value);
        }

        public bool IsEditGroupsVideoVisible
        {
            get => _isEditGroupsVideoVisible;
            set => SetProperty(ref _isEditGroupsVideoVisible, value);
        }

        public bool IsDashboardImageVideoVisible
        {
            get => _isDashboardImageVideoVisible;
            set => SetProperty(ref _isDashboardImageVideoVisible, value);
        }

        public bool IsBetaAppVideoVisible
        {
            get => _isBetaAppVideoVisible;
            set => SetProperty(ref _isBetaAppVideoVisible, value);
        }

        public bool IsNamingControllersVideoVisible
        {
            get => _isNamingControllersVideoVisible;
            set => SetProperty(ref _isNamingControllersVideoVisible, value);
        }

        public bool IsCreatingColorVisible
        {
            get => _isCreatingColorVisible;
            set => SetProperty(ref _isCreatingColorVisible, value);
        }

        public bool IsDashboardFavoritesVideoVisible
        {
            get => _isDashboardFavoritesVideoVisible;
            set => SetProperty(ref _isDashboardFavoritesVideoVisible, value);
        }

        public bool IsAddSiteVideoVisible
        {
            get => _isAddSiteVideoVisible;
            set => SetProperty(ref _isAddSiteVideoVisible, value);
        }

        public bool IsChangeSiteVideoVisible
        {
            get => _isChangeSiteVideoVisible;
            set => SetProperty(ref _isChangeSiteVideoVisible, value);
        }

        public bool IsShareSiteVideoVisible
        {
            get => _isShareSiteVideoVisible;
            set => SetProperty(ref _isShareSiteVideoVisible, value);
        }

        public bool IsCreateThemeVideoVisible
        {
            get => _isCreateThemeVideoVisible;
            set => SetProperty(ref _isCreateThemeVideoVisible, value);
        }

        public bool IsAddThemeVideoVisible
        {
            get => _isAddThemeVideoVisible;
            set => SetProperty(ref _isAddThemeVideoVisible, value);
        }

        public bool IsCopyThemeVideoVisible
        {
            get => _isCopyThemeVideoVisible;
            set => SetProperty(ref _isCopyThemeVideoVisible, value);
        }

        public bool IsDeleteThemeVideoVisible
        {
            get => _isDeleteThemeVideoVisible;
            set => SetProperty(ref _isDeleteThemeVideoVisible, value);
        }
        
        public bool IsCreateProgramVideoVisible
        {
            get => _isCreateProgramVideoVisible;
            set => SetProperty(ref _isCreateProgramVideoVisible, value);
        }

        public bool IsExclusiveProgramVideoVisible
        {
            get => _isExclusiveProgramVideoVisible;
            set => SetProperty(ref _isExclusiveProgramVideoVisible, value);
        }
        #endregion

        #endregion

        #region CTOR
        /// <summary>
        /// Passes the services to the base class and then creates one command per toggle method;
        /// the order of creation does not matter because no command runs during construction.
        /// </summary>
        public SupportVideosViewModel(IEventAggregator eventAggregator, INavigationService navigationService) : base(eventAggregator, navigationService)
        {
            ToggleAddingControllerVideoPlayerCommand = new DelegateCommand (ToggleAddingControllerVideo);
            ToggleAddingGroupsVideoPlayerCommand = new DelegateCommand(ToggleAddingGroupsVideo);
            ToggleGroupDetailsVideoPlayerCommand = new DelegateCommand(ToggleGroupDetailsVideo);
            ToggleEditGroupsVideoPlayerCommand = new DelegateCommand(ToggleEditGroupsVideo);
            ToggleDashboardImageVideoPlayerCommand = new DelegateCommand(ToggleDashboardImageVideo);
            ToggleBetaAppVideoPlayerCommand = new DelegateCommand(ToggleBetaAppVideo);
            ToggleNamingControllersVideoPlayerCommand = new DelegateCommand(ToggleNamingControllersVideo);
            ToggleCreatingColorVideoPlayerCommand = new DelegateCommand(ToggleCreatingColorVideo);
            ToggleDashboardFavoritesVideoCommand = new DelegateCommand(ToggleDashboardFavoritesVideo);
            ToggleAddSiteVideoCommand = new DelegateCommand(ToggleAddSiteVideo);
            ToggleChangeSiteVideoCommand = new DelegateCommand(ToggleChangeSiteVideo);
            ToggleShareSiteVideoCommand = new DelegateCommand(ToggleShareSiteVideo);
            ToggleCreateThemeVideoCommand = new DelegateCommand(ToggleCreateThemeVideo);
            ToggleAddThemeVideoCommand = new DelegateCommand(ToggleAddThemeVideo);
            ToggleCopyThemeVideoCommand = new DelegateCommand(ToggleCopyThemeVideo);
            ToggleDeleteThemeVideoCommand = new DelegateCommand(ToggleDeleteThemeVideo);
            ToggleCreateProgramVideoCommand = new DelegateCommand(ToggleCreateProgramVideo);
            ToggleExclusiveProgramVideoCommand = new DelegateCommand(ToggleExclusiveProgramVideo);
            // The flags already default to false, so this call leaves every value unchanged and
            // only confirms the starting state, in which no player is visible.
            AllVideosVisibilityFalse();
        }
        #endregion

        #region Video Toggles

        /// <summary>
        /// Sets all 18 flags to false through their properties. Each toggle calls it first, which
        /// keeps at most one player visible. The assignments do not follow the field order, which
        /// has no effect because they are independent.
        /// </summary>
        private void AllVideosVisibilityFalse()
        {
            IsControllerVideoVisible = false;
            IsAddingGroupsVisible = false;
            IsDashboardImageVideoVisible = false;
            IsBetaAppVideoVisible = false;
            IsCreatingColorVisible = false;
            IsDashboardFavoritesVideoVisible = false;
            IsAddSiteVideoVisible = false;
            IsChangeSiteVideoVisible = false;
            IsShareSiteVideoVisible = false;
            IsGroupDetailsVideoVisible = false;
            IsEditGroupsVideoVisible = false;
            IsCreateThemeVideoVisible = false;
            IsAddThemeVideoVisible = false;
            IsCopyThemeVideoVisible = false;
            IsDeleteThemeVideoVisible = false;
            IsCreateProgramVideoVisible = false;
            IsExclusiveProgramVideoVisible = false;
            IsNamingControllersVideoVisible = false;
        }

        /// <summary>
        /// Example: with the adding groups player open, this clears it and opens the controller
        /// player; a second tap clears and reopens this one, so it stays visible.
        /// </summary>
        private void ToggleAddingControllerVideo()
        {
            AllVideosVisibilityFalse();
            IsControllerVideoVisible = !IsControllerVideoVisible;
        }

        /// <summary>
        /// Shows only the creating color player; the property flipped here is the one without the
        /// Video suffix.
        /// </summary>
        private void ToggleCreatingColorVideo()
        {
            AllVideosVisibilityFalse();
            IsCreatingColorVisible = !IsCreatingColorVisible;
        }

        /// <summary>
        /// The reset also clears IsAddingGroupsVisible, so the negation here always yields true.
        /// </summary>
        private void ToggleAddingGroupsVideo()
        {
            AllVideosVisibilityFalse();
            IsAddingGroupsVisible = !IsAddingGroupsVisible;
        }

        /// <summary>
        /// Leaves the group details player as the only visible one; a repeated tap does not close
        /// it.
        /// </summary>
        private void ToggleGroupDetailsVideo()
        {
            AllVideosVisibilityFalse();
            IsGroupDetailsVideoVisible = !IsGroupDetailsVideoVisible;
        }

        /// <summary>
        /// Without the reset first, two players could be open at the same time.
        /// </summary>
        private void ToggleEditGroupsVideo()
        {
            AllVideosVisibilityFalse();
            IsEditGroupsVideoVisible = !IsEditGroupsVideoVisible;
        }

        /// <summary>
        /// Opens the create theme player and closes any other, including the other three theme
        /// videos.
        /// </summary>
        private void ToggleCreateThemeVideo()
        {
            AllVideosVisibilityFalse();
            IsCreateThemeVideoVisible = !IsCreateThemeVideoVisible;
        }

        /// <summary>
        /// Afterwards IsAddThemeVideoVisible is true and all other flags are false.
        /// </summary>
        private void ToggleAddThemeVideo()
        {
            AllVideosVisibilityFalse();
            IsAddThemeVideoVisible = !IsAddThemeVideoVisible;
        }

        /// <summary>
        /// After this runs, exactly one flag is true: IsCopyThemeVideoVisible.
        /// </summary>
        private void ToggleCopyThemeVideo()
        {
            AllVideosVisibilityFalse();
            IsCopyThemeVideoVisible = !IsCopyThemeVideoVisible;
        }

        /// <summary>
        /// Closes whichever player was open before it shows the delete theme one.
        /// </summary>
        private void ToggleDeleteThemeVideo()
        {
            AllVideosVisibilityFalse();
            IsDeleteThemeVideoVisible = !IsDeleteThemeVideoVisible;
        }

        /// <summary>
        /// Calling this twice in a row ends in the same state as calling it once.
        /// </summary>
        private void ToggleDashboardImageVideo()
        {
            AllVideosVisibilityFalse();
            IsDashboardImageVideoVisible = !IsDashboardImageVideoVisible;
        }

        /// <summary>
        /// The order matters: flipping before the reset would let the reset hide the player that
        /// was just shown.
        /// </summary>
        private void ToggleBetaAppVideo()
        {
            AllVideosVisibilityFalse();
            IsBetaAppVideoVisible = !IsBetaAppVideoVisible;
        }

        /// <summary>
        /// The naming controllers flag is cleared last in the reset, but that position does not
        /// change the outcome.
        /// </summary>
        private void ToggleNamingControllersVideo()
        {
            AllVideosVisibilityFalse();
            IsNamingControllersVideoVisible = !IsNamingControllersVideoVisible;
        }

        /// <summary>
        /// Shows the dashboard favorites player on its own.
        /// </summary>
        private void ToggleDashboardFavoritesVideo()
        {
            AllVideosVisibilityFalse();
            IsDashboardFavoritesVideoVisible = !IsDashboardFavoritesVideoVisible;
        }

        /// <summary>
        /// The change site and share site players are hidden by the reset like any other.
        /// </summary>
        private void ToggleAddSiteVideo()
        {
            AllVideosVisibilityFalse();
            IsAddSiteVideoVisible = !IsAddSiteVideoVisible;
        }

        /// <summary>
        /// Switching straight from add site to change site hides one and shows the other in a
        /// single tap.
        /// </summary>
        private void ToggleChangeSiteVideo()
        {
            AllVideosVisibilityFalse();
            IsChangeSiteVideoVisible = !IsChangeSiteVideoVisible;
        }

        /// <summary>
        /// Same reset-then-flip outcome, applied to the share site flag.
        /// </summary>
        private void ToggleShareSiteVideo()
        {
            AllVideosVisibilityFalse();
            IsShareSiteVideoVisible = !IsShareSiteVideoVisible;
        }

        /// <summary>
        /// Opens the create program player and hides the exclusive program one if it was open.
        /// </summary>
        private void ToggleCreateProgramVideo()
        {
            AllVideosVisibilityFalse();
            IsCreateProgramVideoVisible = !IsCreateProgramVideoVisible;
        }

        /// <summary>
        /// Like the others, this toggle cannot hide its own player, because its flag is already
        /// false when it is negated.
        /// </summary>
        private void ToggleExclusiveProgramVideo()
        {
            AllVideosVisibilityFalse();
            IsExclusiveProgramVideoVisible = !IsExclusiveProgramVideoVisible;
        }

        #endregion
    }
}
