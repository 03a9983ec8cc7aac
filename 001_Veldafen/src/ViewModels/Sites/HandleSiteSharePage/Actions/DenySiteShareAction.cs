/*
 * Declines the first pending site-share invitation, returns to the previous page and then clears
 * the shared prompt text; it adds nothing to the error case.
 */
using System.Threading.Tasks;
using Veldafen.Services.Errors;
using Veldafen.Site.Sharing;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.Sites.HandleSiteSharePage.Actions {
	public class DenySiteShareAction : HandleSiteShareAction {
		public DenySiteShareAction(IEventAggregator eventAggregator, INavigationService navigationService,
				IErrorHandler errorHandler, ISiteShareRepo siteShareRepo)
				: base(eventAggregator, navigationService, errorHandler, siteShareRepo) {	
		}

		protected override async Task PerformAction() {
			await SiteShareRepo.DenyFirstSiteShareInvitation();
			await Services.Utilities.TestableGoBackAsync(NavigationService);
			// The prompt is cleared only after the back navigation has completed.
			ClearSiteSharePromptTextForNextUse();
		}

		protected override Task PerformAdditionalErrorCaseActions() {
			return DoNothingMore();
		}
	}
}
