/*
 * Drives the page that asks the user whether to accept a shared site, handing all the real work to
 * actions that a factory returns by string key. Each command looks up its action with a key equal
 * to the handler's name and awaits it. The busy flag and prompt text change only through two
 * event-aggregator events that the constructor subscribes to. Whatever publishes those events can
 * therefore update the page without holding a reference to this object.
 */
using System;
using Veldafen.Models.Sites;
using Veldafen.Services;
using Veldafen.ViewModels.Sites.HandleSiteSharePage.Actions.Factory;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.Sites
{
    public class HandleSiteSharePageViewModel : PageViewModelBase, ICanBeBusy
    {
        private readonly IHandleSiteShareActionFactory _handleSiteShareActionFactory;

        private bool _isBusy;
        private string _siteSharePromptText;

        public DelegateCommand YesButtonTappedCommand { get; set; }
        public DelegateCommand NoButtonTappedCommand { get; set; }
        public DelegateCommand OnPageAppearingCommand { get; set; }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string SiteShareInvitationPromptText
        {
            get => _siteSharePromptText;
            set => SetProperty(ref _siteSharePromptText, value);
        }

        public HandleSiteSharePageViewModel(IEventAggregator eventAggregator,
                                                INavigationService navigationService,
                                                IHandleSiteShareActionFactory handleSiteShareActionFactory)
            : base(eventAggregator, navigationService)
        {
            _handleSiteShareActionFactory = handleSiteShareActionFactory;

            // Subscriptions are made once per instance here, so each new view model adds its own
            // handlers to the aggregator it was given.
            SetupCommandActions();
            SetupEventSubscriptions(eventAggregator);
        }

        private void SetupCommandActions()
        {
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
            YesButtonTappedCommand = new DelegateCommand(OnYesButtonTappedCommand);
            NoButtonTappedCommand = new DelegateCommand(OnNoButtonTappedCommand);
        }

        private void SetupEventSubscriptions(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<ChangeHandleSiteSharePageIsBusyTo>().Subscribe(OnChangeHandleSiteSharePageIsBusyTo);
            eventAggregator.GetEvent<ChangeHandleSiteSharePagePromptTextTo>().Subscribe(OnChangeHandleSiteSharePagePromptTextTo);
        }

        /// <summary>
        /// These string keys are the only link to the factory's actions, so renaming a handler
        /// method does not change the key it sends.
        /// </summary>
        private async void OnPageAppearing() => await _handleSiteShareActionFactory.GetAction("OnPageAppearing")
                                                                                   .Execute();

        private async void OnYesButtonTappedCommand() => await _handleSiteShareActionFactory.GetAction("OnYesButtonTappedCommand")
                                                                                            .Execute();

        private async void OnNoButtonTappedCommand() => await _handleSiteShareActionFactory.GetAction("OnNoButtonTappedCommand")
                                                                                           .Execute();

        /// <summary>
        /// Both event handlers only copy the published value into the bound property, and
        /// SetProperty raises the change notification.
        /// </summary>
        private void OnChangeHandleSiteSharePageIsBusyTo(bool isBusy) => IsBusy = isBusy;

        private void OnChangeHandleSiteSharePagePromptTextTo(string siteSharePromptText) => SiteShareInvitationPromptText = siteSharePromptText;
    }
}
