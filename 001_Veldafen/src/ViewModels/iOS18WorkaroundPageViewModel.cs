/*
 * Each time the page's appearing command runs, it navigates back, so this page removes itself from
 * the navigation stack as soon as it appears.
 */
using Veldafen.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels
{
    public class iOS18WorkaroundPageViewModel : PageViewModelBase
    {
        public DelegateCommand OnPageAppearingCommand { get; private set; }

        public iOS18WorkaroundPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService)
            : base(eventAggregator, navigationService)
        {
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
        }

        private async void OnPageAppearing() => await NavigationService.GoBackAsync();
    }
}
