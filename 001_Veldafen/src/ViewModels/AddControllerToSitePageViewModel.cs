/*
 * Turns the page's button taps into navigation through the shared Utilities helpers. Four handlers
 * go to fixed page names, one publishes a logout event and then goes back, and one opens a quick
 * start document in the browser service. All tap handlers are async void methods bound to Prism
 * DelegateCommands, so each command returns before its navigation finishes.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Veldafen.Services;
using System.Threading.Tasks;
using Veldafen.Services.Browser;
using static Veldafen.Services.Utilities;

namespace Veldafen.ViewModels
{
    /// <summary>
    /// This class has no base class, so it raises no property change notifications and keeps its
    /// services only in the fields below.
    /// </summary>
    public class AddControllerToSitePageViewModel
    {
        #region Variables

        /// <summary>
        /// Set once in the constructor and used by the back handler and by NavigateToPageAsync.
        /// </summary>
        private INavigationService _navigationService;
        /// <summary>
        /// Used only to publish the logout event in the back handler.
        /// </summary>
        private IEventAggregator _eventAggregator;
        private readonly IBrowserService _browserService;
        #endregion

        #region Button Properties

        /// <summary>
        /// Create and add each have two commands, and the New variants route to different page
        /// names; the public setters allow the commands to be replaced after construction.
        /// </summary>
        public DelegateCommand CreateSiteButtonTappedCommand { get; set; }
        public DelegateCommand NewCreateSiteButtonTappedCommand { get; set; }
        public DelegateCommand AddToSiteButtonTappedCommand { get; set; }
        public DelegateCommand NewAddToSiteButtonTappedCommand { get; set; }
        public DelegateCommand BackButtonTappedCommand { get; set; }
        public DelegateCommand OpenCloudQuickStartGuideCommand { get; set; }

        #endregion

        #region Constructor

        public AddControllerToSitePageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IBrowserService browserService)
        {
            // The commands are built before the service fields are assigned; this works because a
            // command's handler runs only when it is invoked after construction.
            CreateSiteButtonTappedCommand = new DelegateCommand(OnCreateSiteButtonTapped);
            NewCreateSiteButtonTappedCommand = new DelegateCommand(NewOnCreateSiteButtonTapped);
            AddToSiteButtonTappedCommand = new DelegateCommand(OnAddToSiteButtonTapped);
            NewAddToSiteButtonTappedCommand = new DelegateCommand(NewOnAddToSiteButtonTapped);
            BackButtonTappedCommand = new DelegateCommand(OnBackButtonTapped);
            OpenCloudQuickStartGuideCommand = new DelegateCommand(OnOpenCloudQuickStartGuide);

            _navigationService = navigationService;
            _eventAggregator = eventAggregator;
            _browserService = browserService;
        }

        #endregion

        #region Functions

        /// <summary>
        /// The logout event is published before the back navigation is awaited, so subscribers are
        /// notified even if that navigation fails.
        /// </summary>
        private async void OnBackButtonTapped()
        {
            _eventAggregator.GetEvent<LogoutFromAwsRequestedEvent>().Publish();
            await TestableGoBackAsync.Invoke(_navigationService);
        }

        private async void OnAddToSiteButtonTapped()
        {
            await NavigateToPageAsync("SitesPage");
        }

        private async void NewOnAddToSiteButtonTapped()
        {
            await NavigateToPageAsync("MySites");
        }

        private async void OnCreateSiteButtonTapped()
        {
            await NavigateToPageAsync("AddSiteDetailsPage");
        }

        private async void NewOnCreateSiteButtonTapped()
        {
            await NavigateToPageAsync("AddNewSitePage");
        }

        /// <summary>
        /// All four navigation handlers share this method and it always passes null parameters and
        /// the same two flags, so only the target page name differs between them.
        /// </summary>
        private async Task NavigateToPageAsync(string pageName)
        {
            INavigationParameters navParams = null;
            await TestableNavigateAsyncByString.Invoke(_navigationService, pageName, navParams, false, true);
        }

        private void OnOpenCloudQuickStartGuide()
        {
            // Hands a fixed document address and a title to the browser service; no page
            // navigation happens here.
            _browserService.OpenWebpage("https://www.veldalia.example/sites/veldalia.example/files/fx-244-qg-veldafen_cloud-en-press.pdf", "Open Cloud Quick Start Guide");
        }
        #endregion
    }
}
