/*
 * Sends the user on to MainPage. When the page becomes active, the IsActiveChanged handler
 * navigates there. The event also fires on deactivation, so that case returns early.
 */
using Prism.Events;
using Prism.Navigation;
using System;
namespace Veldafen.ViewModels
{
    public class HomePageViewModel : PageViewModelBase
    {
        public HomePageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService)
            : base(eventAggregator, navigationService)
        {
            IsActiveChanged += OnIsActiveChanged;
        }

        private async void OnIsActiveChanged(object sender, EventArgs e)
        {
            if (!IsActive)
            { return; }

            await NavigationService.NavigateAsync("MainPage");
        }
    }
}
