/*
 * Keeps the schedule button's visibility in step with the system type: read from Globals on
 * demand, or taken from the system-type-changed event while subscribed.
 */
using Veldafen.Models;
using Veldafen.Services;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.MainPage
{
    /// <summary>
    /// Schedule tile view model. Shows the schedule button only when the system type is VeldafenTwo.
    /// </summary>
    public class ScheduleTile : PageViewModelBase
    {
        private bool _scheduleButtonIsVisible;

        public ScheduleTile(IEventAggregator eventAggregator, INavigationService navigationService) : base(eventAggregator, navigationService)
        {
        }
        
        public bool ScheduleButtonIsVisible 
        {
            get => _scheduleButtonIsVisible;
            set => SetProperty(ref _scheduleButtonIsVisible, value);
        }

        public void RefreshScheduleButtonVisibility()
        {
            // Pulls the current value from the global setting, for use when no change event has
            // arrived yet, such as on first display.
            ScheduleButtonIsVisible = Globals.VeldafenSystemType == VeldafenSystemType.VeldafenTwo;
        }

        public override void SubscribeToEvents()
        {
            // Removing first keeps repeated calls from registering OnVeldafenSystemTypeChanged twice.
            UnsubscribeFromEvents();
            base.SubscribeToEvents();
            EventAggregator.GetEvent<VeldafenSystemTypeChangedEvent>().Subscribe(OnVeldafenSystemTypeChanged);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            // The base unsubscribe runs first, then the handler is removed; the event is only
            // received between these two calls.
            EventAggregator.GetEvent<VeldafenSystemTypeChangedEvent>().Unsubscribe(OnVeldafenSystemTypeChanged);
        }
        
        internal void OnVeldafenSystemTypeChanged(VeldafenSystemType systemType)
        {
            // Uses the event payload rather than re-reading Globals, so the button follows the
            // newly announced type.
            ScheduleButtonIsVisible = systemType == VeldafenSystemType.VeldafenTwo;
        }
    }
}
