/*
 * Marks the theme details page as restricted when any controller has theme restriction enabled,
 * and warns the user unless they turned the warning off. The warning's second button turns it off
 * by storing false in settings.
 */
using System.Threading.Tasks;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Veldafen.Services.Data;
using Plugin.Settings.Abstractions;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels.ThemeDetailsPage.Actions
{
    public class AlertUserToRestrictedControllers : IThemeDetailsPageAction
    {
        private readonly ISessionData            _sessionData;
        private readonly IPageDialogService      _pageDialogService;
        private readonly ISettings _settingsService;

        public AlertUserToRestrictedControllers(ISessionData sessionData,
                                                IPageDialogService pageDialogService,
                                                ISettings settingsService)
        {
            _sessionData        = sessionData;
            _pageDialogService  = pageDialogService;
            _settingsService    = settingsService;
        }

        public async Task Execute(ThemeDetailsPageViewModel themeDetailsPageViewModel, INavigationParameters navParameters)
        {
            // True when at least one entry in the global dictionary is true. An empty dictionary
            // counts as unrestricted.
            if(Globals.ControllerIpThemeRestrictionSettingDict.ContainsValue(true))
            {
                themeDetailsPageViewModel.AreThemesRestricted = true;
                var failureReasonMessage = Utilities.RestrictedThemesErrorMessageBuilder(_sessionData);

                // A missing setting counts as enabled, so the warning shows the first time.
                if(!_settingsService.Contains("ShouldShowRestrictedThemesWarning") || _settingsService.GetValueOrDefault("ShouldShowRestrictedThemesWarning", true))
                {
                    // DisplayAlertAsync returns false when the cancel button is tapped, which here
                    // carries the don't-show-again text. Only then is the setting turned off.
                    if(!await _pageDialogService.DisplayAlertAsync(AppStrings.RESTRICTED_THEMES_ERROR_TITLE, failureReasonMessage, AppStrings.OK_BUTTON_TEXT, AppStrings.DONT_SHOW_AGAIN_BUTTON_TEXT))
                    {
                        _settingsService.AddOrUpdateValue("ShouldShowRestrictedThemesWarning", false);
                    }
                }
            }
            else
            {
                themeDetailsPageViewModel.AreThemesRestricted = false;
            }
        }
    }
}
