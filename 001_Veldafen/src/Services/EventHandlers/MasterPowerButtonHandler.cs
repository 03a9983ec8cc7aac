/*
 * Toggles the lights when the master power button event arrives. If any light is on, it turns off
 * all lights on all controllers; otherwise it turns on whatever the current site's saved power
 * button option names. That option is the no-option text, the literal "All Lights", or a theme
 * name looked up in the synced theme list. Each path logs analytics through the event aggregator.
 * On failure it shows a pop-up and publishes an event for the lights' resulting state.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Services.Constants;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.Data;
using Veldafen.Services.Errors;
using Veldafen.Views.Resources.Languages;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Models;
using Plugin.Settings.Abstractions;
using Prism.Events;
using Prism.Services;
using System.Linq;
using System.Collections.Generic;

namespace Veldafen.Services.EventHandlers {
    public class MasterPowerButtonHandler {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISessionData _sessionData;
        private readonly ISettings _settingsService;
        private readonly IErrorHandler _errorHandler;
        private readonly ITurnOnOffAllLightsCommandHandler _turnOnOffAllLightsCommandHandler;
        private readonly IPageDialogService _pageDialogService;
        private readonly Veldafen.Site.CurrentSite.Interfaces.ICurrentSiteRepo _currentSiteRepo;

        public MasterPowerButtonHandler(IEventAggregator eventAggregator, ISessionData sessionData, ISettings settingsService, IErrorHandler errorHandler, IPageDialogService pageDialogService, ITurnOnOffAllLightsCommandHandler turnOnOffAllLightsCommandHandler, ICurrentSiteRepo currentSiteRepo) {
            _eventAggregator = eventAggregator;
            _sessionData = sessionData;
            _settingsService = settingsService;
            _errorHandler = errorHandler;
            _pageDialogService = pageDialogService;
            _turnOnOffAllLightsCommandHandler = turnOnOffAllLightsCommandHandler;
            _currentSiteRepo = currentSiteRepo;
            // By default Prism keeps only a weak reference to this subscription, so this handler
            // must be kept alive elsewhere to keep reacting.
            _eventAggregator.GetEvent<MasterPowerButtonTappedEvent>().Subscribe(HandleEvent);
        }

        /// <summary>
        /// This is async void, so its exceptions can't reach the publisher; both branches catch
        /// their own errors.
        /// </summary>
        private async void HandleEvent() {
            if (Globals.AtLeastOneLightOn)
                await TurnOffAllLights();
            else
                await TurnOnLights();
        }

        private async Task TurnOffAllLights() {
            try {
                await _turnOnOffAllLightsCommandHandler.TurnOffAllLightsOnAllControllers();
                var azureAnalyticsData = new AzureAnalyticsData("Master Power Toggled Off", null);
                _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(azureAnalyticsData);
            } catch (Exception) {
                // The original exception is replaced, so the pop-up shows the localized turn-off
                // failure text.
                var exception = new Exception(AppResources.PowerButton_TurnOffFailed_text);
                await _errorHandler.TrackAndShowPopUpFor(exception);
                // Marks that at least one light is still on after the failed turn-off.
                _eventAggregator.GetEvent<AtLeastOneLightOnEvent>().Publish();
            }
        }

        private async Task TurnOnLights() {
            try {
                var currentSiteGuid = _currentSiteRepo.GetCurrentSite().Guid;
                var defaultOption = AppResources.SettingsPage_NoPowerButtonOptionSelected_text;
                // The saved option is kept per site, so each site has its own power button choice.
                // The "none selected" text, stored or defaulted as AppSettings does, means nothing was chosen.
                var selectedPowerButtonOption = _settingsService.GetValueOrDefault(Settings.GetPowerButtonOptionKeyWith(currentSiteGuid), defaultOption, null);

                // When nothing is chosen, the user is told, listeners get the all-off event, and
                // the case is logged.
                if (selectedPowerButtonOption == defaultOption) {
                    await NotifyUserWhenNoPowerButtonOptionIsSelected();
                    _eventAggregator.GetEvent<AllLightsAreOffEvent>().Publish();
                    LogMasterPowerToggledOnToAnalytics("No Option Selected");
                    return;
                }

                // This is checked before the theme lookup, so a theme named exactly "All Lights"
                // is never the one turned on.
                if( selectedPowerButtonOption == "All Lights") {
                    await _turnOnOffAllLightsCommandHandler.IlluminateAllLightsOnAllControllers();
                    LogMasterPowerToggledOnToAnalytics(selectedPowerButtonOption);
                    return;
                }

                var themeList = await _sessionData.GetSyncedThemeListFromControllersAsync();
                var selectedTheme = themeList.FirstOrDefault(t => t.Name == selectedPowerButtonOption);

                // The saved theme is gone from the list, so the stale setting is removed and the
                // next tap falls into the no-option path above.
                if (selectedTheme == null) {
                    _settingsService.Remove(Settings.GetPowerButtonOptionKeyWith(currentSiteGuid));
                    await NotifyUserWhenNoPowerButtonOptionIsSelected();
                    _eventAggregator.GetEvent<AllLightsAreOffEvent>().Publish();
                    LogMasterPowerToggledOnToAnalytics("Theme No Longer In Theme List");
                    return;
                }

                // Example: with the option "Evening" saved and a synced theme of that name, that
                // theme is turned on and "Evening" is logged as the option.
                await selectedTheme.TurnOn(_sessionData);
                LogMasterPowerToggledOnToAnalytics(selectedPowerButtonOption);

            } catch (Exception) {
                var exception = new Exception(AppResources.PowerButton_TurnOnFailed_text);
                await _errorHandler.TrackAndShowPopUpFor(exception);
                _eventAggregator.GetEvent<AllLightsAreOffEvent>().Publish();
            }
        }

        private void LogMasterPowerToggledOnToAnalytics(string selectedPowerButtonOption) {
            var azureEventArgument = new Dictionary<string, string> { { "Master Power Option", selectedPowerButtonOption } };
            var azureAnalyticsData = new AzureAnalyticsData("Master Power Toggled On", azureEventArgument);
            _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(azureAnalyticsData);
        }

        private async Task NotifyUserWhenNoPowerButtonOptionIsSelected() {
            await _pageDialogService.DisplayAlertAsync(AppResources.NoPowerButtonOptionSelectedPopUp_Title_text,
                            AppResources.NoPowerButtonOptionSelectedPopUp_Message_text, AppResources.Generic_OK_Button);
        }
    }
}
