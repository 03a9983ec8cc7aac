/*
 * Base for controller detail page actions that reports busy state by publishing
 * ChangeControllerDetailPageIsBusyTo, so the page is never referenced directly; subclasses still
 * supply PerformAction and the error step.
 */
using Veldafen.Services;
using Veldafen.Services.Errors;
using Veldafen.ViewModels.Actions;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.ControllerDetailPage.Actions
{
    public abstract class ControllerDetailAction : PageAction
    {
        public ControllerDetailAction(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IErrorHandler errorHandler)
            : base(eventAggregator, navigationService, errorHandler)
        {
        }

        protected override void SetPageIsBusyTo(bool isBusy)
        {
            EventAggregator.GetEvent<ChangeControllerDetailPageIsBusyTo>().Publish(isBusy);
        }
    }
}
