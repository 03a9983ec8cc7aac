/*
 * Shared base for the page view models. It stores the event aggregator and navigation service,
 * tracks whether the page is active, and publishes a navigation analytics event when a page is
 * navigated to or becomes active. Navigation entry is routed into OnNavigatingTo, which subclasses
 * override. Initialize calls it and sets a flag so that a later OnNavigatedTo skips it, and
 * OnNavigatedFrom clears the flag. NavToRootCommand sends the user to the flyout root with a
 * destination page name.
 */
using Veldafen.Services;
using Veldafen.Services.Constants;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using Veldafen.Models;

namespace Veldafen.ViewModels
{
    public class PageViewModelBase : BindableBase, IActiveAware, INavigationAware, INavigatedAware, IDestructible, IInitialize
    {
        internal IEventAggregator EventAggregator;
        internal INavigationService NavigationService;
        public DelegateCommand<string> NavToRootCommand { get; }

        #region Title
        private string _title;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        #endregion

        #region Initialize Support 
        /// <summary>
        /// Allow proper OnNavigatingTo processing when using OnNavigating 
        /// IInitializeAsync support vs directly call OnNavigatingTo.
        /// </summary>
        private bool _initializeCalled;
        #endregion

        #region IsActive
        private bool _isActive;

        public PageViewModelBase(
            IEventAggregator eventAggregator,
            INavigationService navigationService)
        {
            EventAggregator = eventAggregator;
            NavigationService = navigationService;
            NavToRootCommand = new DelegateCommand<string>(NavToRoot);
        }

        /// <summary>
        /// Unsubscribing comes first, so an override that calls this base method before subscribing
        /// does not register its handlers twice.
        /// </summary>
        public virtual void SubscribeToEvents() => UnsubscribeFromEvents();
        public virtual void UnsubscribeFromEvents() { }

        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                // SetProperty calls RaiseIsActiveChanged only when the value changes.
                // IsActiveChanged therefore fires on activation and deactivation, but not when the
                // same value is set again.
                SetProperty(ref _isActive, value, RaiseIsActiveChanged);

                // Unlike the event, this analytics call runs on every set to true, even when the
                // page was already active.
                if (IsActive) SendAnalyticsNavigationEvent();
            }
        }

        public void RaiseIsActiveChanged() => IsActiveChanged?.Invoke(this, EventArgs.Empty);
        #endregion

        /// <summary>
        /// Provides an alternative to OnNavigatedTo which is not always called with NavigationHandler
        /// </summary>
        /// <param name="parameters"></param>
        public virtual void OnNavigatingTo(INavigationParameters parameters) => SendAnalyticsNavigationEvent();

        /// <summary>
        /// OnNavigatedTo no longer gets called with navigation through NavigationHandler 
        /// Use OnNavigatingTo (above) instead
        /// </summary>
        /// <param name="parameters"></param>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            // This stops OnNavigatingTo, with its analytics and subclass setup, from running twice
            // when Initialize and OnNavigatedTo both run for one navigation.
            if (!_initializeCalled)
                OnNavigatingTo(parameters);
        }

        /// <summary>
        /// After this reset, a later OnNavigatedTo with no Initialize before it will call
        /// OnNavigatingTo again.
        /// </summary>
        public virtual void OnNavigatedFrom(INavigationParameters parameters) => _initializeCalled = false;

        public virtual void Initialize(INavigationParameters parameters)
        {
            _initializeCalled = true;
            OnNavigatingTo(parameters);
        }

        public virtual void Destroy() { }

        private void SendAnalyticsNavigationEvent()
        {
            // The tabbed page view model is skipped by its type name as a string, so renaming that
            // class would start sending its navigation events.
            if (this.GetType().Name.Equals("VeldafenTabbedPageViewModel")) return;

            // The concrete view model's type name, for example LoginPageViewModel, is recorded
            // under Navigating To.
            AzureAnalyticsData analyticsData = new("", null)
            {
                EventType = "Navigation",
                EventArgs = new Dictionary<string, string>
                {
                    { "Navigating To", this.GetType().Name }
                }
            };

            EventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(analyticsData);
        }

        private async void NavToRoot(string pageName) => 
            await Utilities.TestableNavigateAsyncByString.Invoke(
                    NavigationService, 
                    "NewFlyoutPage",
                    new NavigationParameters { { "destinationPage", pageName }},
                    false,
                    true
                );
    }
}
