/*
 * Reports exceptions to analytics and diagnostics and shows them in alert dialogs through the
 * Prism page dialog service. The pop-up methods track the exception first and then await the
 * alert.
 */
using System;
using Prism.Services;
using System.Threading.Tasks;
using Veldafen.Services.Analytics;
using Veldafen.Views.Resources.Languages;

namespace Veldafen.Services.Errors {
    public class ErrorHandler : IErrorHandler {
        private readonly IPageDialogService _pageDialogService;
        private readonly IDiagnosticsWrapper _diagnosticsWrapper;

        public ErrorHandler(IPageDialogService pageDialogService, IDiagnosticsWrapper diagnosticsWrapper) {
            _pageDialogService = pageDialogService;
            _diagnosticsWrapper = diagnosticsWrapper;
        }

        public void TrackAndPublishToAnalytics(Exception exception) {
            Utilities.PublishExceptionToAnalytics(exception);
            _diagnosticsWrapper.TrackInDiagnostics(exception);
        }

        public async Task TrackAndShowPopUpFor(Exception exception) {
            TrackAndPublishToAnalytics(exception);

            // When the message equals the null dereference constant, the generic fatal title
            // replaces it. The try-again text becomes the dialog title and the chosen text becomes
            // its message.
            var exceptionTitle = exception.Message == Services.Constants.AppStrings.NULL_DEREFERENCE_MESSAGE ? AppResources.Generic_DialogBox_FatalExceptionTitle : exception.Message;
            await ShowAlertPopup(AppResources.Generic_TryAgain_Text, exceptionTitle);
        }

        public async Task TrackAndShowPopUpWithTitleFor(Exception exception, string titleText) {
            // Only analytics is used here; the diagnostics wrapper is not called.
            Utilities.PublishExceptionToAnalytics(exception);
            await ShowAlertPopup(titleText, exception.Message);
        }

        public async Task ShowAlertPopup(string titleText, string exceptionMessage) {
            await _pageDialogService.DisplayAlertAsync(titleText, exceptionMessage, AppResources.Generic_OK_Button);
        }
    }
}
