/*
 * Renames a controller from the detail page. The controller and new custom name are stored in
 * fields, then base Execute runs PerformAction with busy state and error handling, and
 * PerformAction passes both to the controller setter.
 */
using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Services.Errors;
using Veldafen.Site.ControllerSetter;
using Veldafen.ViewModels.ControllerDetailPage.Actions;
using Veldafen.Views.Resources.Languages;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.SetController
{
    public class SetControllerPageAction : ControllerDetailAction, ISetControllerPageAction
    {
        private readonly IControllerSetter _controllerSetter;
        private VeldafenController _veldafenController;
        private string _newCustomControllerName;

        public SetControllerPageAction(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IErrorHandler errorHandler,
            IControllerSetter conrollerSetter)
            : base(eventAggregator, navigationService, errorHandler)
        {
            _controllerSetter = conrollerSetter;
        }

        public async Task Execute(
            VeldafenController veldafenController,
            string newCustomControllerName)
        {
            // Both fields are set before base.Execute, since PerformAction takes no arguments.
            _veldafenController = veldafenController;
            _newCustomControllerName = newCustomControllerName;
            await base.Execute();
        }

        protected override async Task PerformAction()
        {
            // A null name becomes an exception carrying the localized custom-name error text,
            // which the base class catches and shows as a pop-up; an empty string is not rejected
            // here and reaches the setter.
            if (_newCustomControllerName == null)
                throw new System.Exception(AppResources.ControllerDetailPage_CustomNameErrorDialogBox_Text);

            await _controllerSetter.Execute(_veldafenController, _newCustomControllerName);
        }

        protected override async Task PerformAdditionalErrorCaseActions()
        {
            await DoNothingMore();
        }
    }

}
