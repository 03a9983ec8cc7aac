/*
 * Lets the user share a site by entering an email address, and offers two share flows and a back
 * action. When the page is opened with a site under "siteVMToEdit", it keeps both that view model
 * and its Site. The original share command calls the sharer with the email only, shows a
 * confirmation popup and returns to the sites list. The new share command also passes the site
 * when one was received, then opens a verification page. In both flows a failure is only sent to
 * analytics, and the busy flag and the email are reset whatever the outcome.
 */
using System;
using Veldafen.Models.Sites;
using Veldafen.Site.Sharer;
using Veldafen.Services;
using Veldafen.Services.Constants;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace Veldafen.ViewModels.Sites
{
    public class ShareSitePageViewModel : PageViewModelBase, ICanBeBusy
    {
        private bool _isBusy;
        private string _userEmail;
        private bool _emailAddressIsValid;
        private Models.Sites.Site _siteToShare;
        private SiteViewModel _siteVm;

        public DelegateCommand BackButtonTappedCommand { get; set; }
        public DelegateCommand ShareButtonTappedCommand { get; set;}
        public DelegateCommand NewShareButtonTappedCommand { get; }
        private readonly ISiteSharer _siteSharer;
        private readonly IPageDialogService _pageDialogService;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string UserEmail
        {
            get => _userEmail;
            set => SetProperty(ref _userEmail, value);
        }

        public bool EmailAddressIsValid
        {
            get => _emailAddressIsValid;
            set => SetProperty(ref _emailAddressIsValid, value);
        }

        public Models.Sites.Site SiteToShare
        {
            get => _siteToShare;
            set => SetProperty(ref _siteToShare, value);
        }

        public SiteViewModel SiteVm
        {
            get => _siteVm;
            set => SetProperty(ref _siteVm, value);
        }

        public ShareSitePageViewModel(IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISiteSharer siteSharer,
            IPageDialogService pageDialogService) : 
                base(eventAggregator, navigationService)
        {
            _siteSharer = siteSharer;
            _pageDialogService = pageDialogService;
            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
            ShareButtonTappedCommand = new DelegateCommand(OnShareButtonTapped);
            NewShareButtonTappedCommand = new DelegateCommand(OnNewShareButtonTapped);
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("siteVMToEdit"))
            {
                // When the key is present, its value must be a non-null SiteViewModel, because its
                // Site is read at once. Without the key, both properties keep their previous
                // values.
                SiteVm = parameters.GetValue<SiteViewModel>("siteVMToEdit");
                SiteToShare = SiteVm.Site;
            }

            base.OnNavigatingTo(parameters);
        }

        private async void OnShareButtonTapped()
        {
            IsBusy = true;
            // Set only after the sharer returns without throwing. The finally block uses it to
            // decide whether to confirm and navigate.
            var shared = false;
            try
            {
                try
                {
                    await _siteSharer.Execute(UserEmail);
                    shared = true;
                    
                }
                catch (Exception e)
                {
                    // The exception is swallowed after being published, so the user sees no
                    // message and stays on the page with the email cleared.
                    Utilities.PublishExceptionToAnalytics(e);
                }
            }
            finally
            {
                // The popup is awaited before navigating, so the sites list opens only after the
                // user dismisses it.
                if (shared)
                {
                    await ShowSiteSharedPopUp();
                    await Utilities.BasicNavigateTo("SitesPage", NavigationService);
                }
                IsBusy = false;
                // Cleared on success and on failure, so after a failed attempt the user must enter
                // the address again.
                UserEmail = "";
            }
        }
        
        private async void OnNewShareButtonTapped()
        {
            IsBusy = true;
            var shared = false;
            try
            {
                try
                {
                    // Example: arriving from a site's edit page sets SiteToShare, so the
                    // two-argument overload shares that site. When the page is opened without
                    // "siteVMToEdit", only the email is passed.
                    if (SiteToShare != null) 
                        await _siteSharer.Execute(UserEmail, SiteToShare);
                    else
                        await _siteSharer.Execute(UserEmail);
                    shared = true;
                }
                catch (Exception e)
                {
                    Utilities.PublishExceptionToAnalytics(e);
                }
            }
            finally
            {
                if (shared)
                    await Utilities.BasicNavigateTo("SiteSharedVerifiedPage", NavigationService);
                IsBusy = false;
                UserEmail = "";
            }
        }

        private async System.Threading.Tasks.Task ShowSiteSharedPopUp()
        {
            await _pageDialogService.DisplayAlertAsync(AppStrings.SITE_SHARED_POP_UP_TITLE,
                                                   AppStrings.SITE_SHARED_POP_UP_MESSAGE, 
                                                   AppStrings.OK_BUTTON_TEXT);
        }

        private async void OnBackButtonTapped()
        {
            // Returning to an edit page sends back the same SiteVm, under the key that
            // OnNavigatingTo reads, so the previous page gets back the site it passed here.
            if (SiteToShare != null)
            {
                var parameters = new NavigationParameters {
                    { "siteVMToEdit", SiteVm }
                };
                await Utilities.TestableGoBackAsyncWithParams(NavigationService, parameters, false, true);
            }
            else
              await Utilities.TestableGoBackAsync(NavigationService);
        }
    }
}
