/*
 * Runs an optional chain of yes/no prompts after setup, with the on/off state kept in IAppSettings
 * as the only shared state. Each IfAppropriate method first checks that flag and returns false
 * without a dialog when it is off. Otherwise it asks the user: a yes returns true and leaves the
 * wizard active, so the next step the caller runs will prompt as well. A no switches the wizard
 * off and returns false, so every later step is skipped. The dashboard step is final in any case,
 * because its prompt switches the wizard off before the dialog is shown.
 */
using System.Threading.Tasks;
using Veldafen.Views.Resources.Languages;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.Helpers
{
    public class SetupWizard : ISetupWizard
    {
        readonly IAppSettings _appSettings;
        readonly IPageDialogService _pageDialogService;
        readonly INavigationService _navigationService;

        public SetupWizard(IAppSettings appSettings, 
                           IPageDialogService pageDialogService,
                           INavigationService navigationService)
        {
            _appSettings = appSettings;
            _pageDialogService = pageDialogService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// Only sets the flag in IAppSettings; no dialog appears until a caller invokes one of the
        /// IfAppropriate methods.
        /// </summary>
        public void Activate()
        {
            _appSettings.ActivateSetUpWizard();
        }

        public void Deactivate()
        {
            _appSettings.DeactivateSetUpWizard();
        }

        public async Task<bool> AddGroupsIfAppropriate()
        {
            // When the wizard is inactive, no dialog is shown, and false tells the caller to skip
            // this step.
            if (SetupWizardIsNotActive()) { return false; }

            var userWantsToAddGroups = await AskTheUserIfTheyWantToAddGroups();

            // A yes keeps the wizard active for the following step; a no ends it, so later
            // IfAppropriate calls return false without asking.
            if (userWantsToAddGroups)
            {
                return true;
            }

            _appSettings.DeactivateSetUpWizard();

            return false;
        }

        public async Task<bool> AddThemesIfAppropriate()
        {
            if (SetupWizardIsNotActive()) { return false; }

            var userWantsToAddThemes = await AskTheUserIfTheyWantToAddThemes();

            if (userWantsToAddThemes)
            {
                return true;
            }

            _appSettings.DeactivateSetUpWizard();

            return false;
        }

        public async Task<bool> CreateScheduleIfAppropriate()
        {
            if (SetupWizardIsNotActive()) { return false; }

            var userWantsToAddSchedule = await AskTheUserIfTheyWantToAddSchedule();

            if (userWantsToAddSchedule)
            {
                return true;
            }

            _appSettings.DeactivateSetUpWizard();

            return false;
        }

        public async Task<bool> NavigateBackToDashboardIfAppropriate()
        {
            if (SetupWizardIsNotActive()) { return false; }

            // The ask method has already switched the wizard off, so this is the last prompt
            // whatever the answer; the DeactivateSetUpWizard call below sets it false again with
            // no further effect.
            var userWantsToNavigateBackToDashboard = await AskTheUserIfTheyWantToNavigateBackToDashboard();

            if (userWantsToNavigateBackToDashboard)
            {
                return true;
            }

            _appSettings.DeactivateSetUpWizard();

            return false;
        }

        async Task<bool> AskTheUserIfTheyWantToNavigateBackToDashboard()
        {
            // Switched off before the dialog is awaited, so IsSetUpWizardActivated already reports
            // false while the alert is open.
            Deactivate();

            // A null message means this dialog shows only a title; DisplayAlertAsync returns true
            // for the accept (yes) button and false for cancel (no).
            return await _pageDialogService.DisplayAlertAsync(AppResources.SetupWizardDialog_SetupComplete_Title,
                                                              null,
                                                              AppResources.HandleSiteSharePage_YesOption_Text,
                                                              AppResources.HandleSiteSharePage_NoOption_Text);
        }

        async Task<bool> AskTheUserIfTheyWantToAddSchedule()
        {
            // The yes and no button texts are shared with the site-share page resources, as in the
            // other prompts.
            return await _pageDialogService.DisplayAlertAsync(AppResources.SetupWizardDialog_AddSchedule_Title,
                                                              AppResources.SetupWizardDialog_AddSchedule_Message,
                                                              AppResources.HandleSiteSharePage_YesOption_Text,
                                                              AppResources.HandleSiteSharePage_NoOption_Text);
        }

        async Task<bool> AskTheUserIfTheyWantToAddThemes()
        {
            return await _pageDialogService.DisplayAlertAsync(AppResources.SetupWizardDialog_AddThemes_Title,
                                                              AppResources.SetupWizardDialog_AddThemes_Message,
                                                              AppResources.HandleSiteSharePage_YesOption_Text,
                                                              AppResources.HandleSiteSharePage_NoOption_Text);
        }

        async Task<bool> AskTheUserIfTheyWantToAddGroups()
        {
            return await _pageDialogService.DisplayAlertAsync(AppResources.SetupWizardDialog_AddGroups_Title,
                                                              AppResources.SetupWizardDialog_AddGroups_Message,
                                                              AppResources.HandleSiteSharePage_YesOption_Text,
                                                              AppResources.HandleSiteSharePage_NoOption_Text);
        }

        /// <summary>
        /// The flag is re-read on every call, so an Activate or Deactivate made elsewhere takes
        /// effect at the next step.
        /// </summary>
        bool SetupWizardIsNotActive()
        {
            return !_appSettings.IsSetUpWizardActivated();
        }
    }
}
