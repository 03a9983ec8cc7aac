/*
 * Deletes a controller from the detail page through the PageAction template: the controller is
 * stored, then base Execute runs PerformAction with busy state and error handling. In cloud mode
 * the controller deleter is called with the serial number first; the session data then removes the
 * controller in every mode.
 */
using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Services.Data;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.Services.Errors;
using Veldafen.Site.ControllerDeleter;
using Veldafen.ViewModels.ControllerDetailPage.Actions;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.DeleteController
{
    public class DeleteControllerPageAction : ControllerDetailAction, IDeleteControllerPageAction
    {
        private readonly ISessionData _sessionData;
        private readonly IAuthenticationData _authenticationData;
        private readonly IControllerDeleter _controllerDeleter;
        private VeldafenController _veldafenController;

        public DeleteControllerPageAction(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IErrorHandler errorHandler,
            ISessionData sessionData,
            IAuthenticationData authenticationData,
            IControllerDeleter controllerDeleter)
            : base(eventAggregator, navigationService, errorHandler)
        {
            _sessionData = sessionData;
            _authenticationData = authenticationData;
            _controllerDeleter = controllerDeleter;
        }

        public async Task Execute(VeldafenController veldafenController)
        {
            // Set before base.Execute because PerformAction takes no arguments and reads the
            // controller from this field.
            _veldafenController = veldafenController;
            await base.Execute();
        }

        protected override async Task PerformAction()
        {
            if (_authenticationData.IsVeldafenAppInCloudMode())
            {
                // If this throws, the session deletion below is skipped and the base class shows
                // the error.
                await _controllerDeleter.Execute(_veldafenController.SerialNumber);
            }

            await _sessionData.DeleteControllerAsync(_veldafenController);
        }

        protected override async Task PerformAdditionalErrorCaseActions()
        {
            // Failures need nothing beyond the base class's tracking and pop-up.
            await DoNothingMore();
        }
    }

}
