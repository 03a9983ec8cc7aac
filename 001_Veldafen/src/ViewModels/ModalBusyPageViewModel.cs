/*
 * Adds nothing to the base class, so the modal busy page gets only the shared title, activity,
 * navigation and analytics behaviour.
 */
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels
{
    public class ModalBusyPageViewModel : PageViewModelBase
    {
        public ModalBusyPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService)
            : base(eventAggregator, navigationService)
        {
        }
    }
}
