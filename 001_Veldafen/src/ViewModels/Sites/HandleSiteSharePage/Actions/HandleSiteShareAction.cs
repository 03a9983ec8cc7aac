/*
 * Shared base for the site-share page actions. It holds the invitation repo and turns busy state
 * and prompt text into Prism events for the site-share page to subscribe to, so the actions never
 * touch the page directly.
 */
using Veldafen.Services;
using Veldafen.Services.Errors;
using Veldafen.Site.Sharing;
using Veldafen.ViewModels.Actions;
using Prism.Events;
using Prism.Navigation;

namespace Veldafen.ViewModels.Sites.HandleSiteSharePage.Actions {
	public abstract class HandleSiteShareAction : PageAction {

		protected readonly ISiteShareRepo SiteShareRepo;

		public HandleSiteShareAction(IEventAggregator eventAggregator, INavigationService navigationService,
				IErrorHandler errorHandler, ISiteShareRepo siteShareRepo)
				: base(eventAggregator, navigationService, errorHandler) {
			SiteShareRepo = siteShareRepo;
		}

		protected override void SetPageIsBusyTo(bool isBusy) {
			EventAggregator.GetEvent<ChangeHandleSiteSharePageIsBusyTo>().Publish(isBusy);
		}

		/// <summary>
		/// Publishes an empty prompt so the previous invitation's text is not left in place.
		/// </summary>
		protected void ClearSiteSharePromptTextForNextUse() {
			SetSiteSharePromptTextTo("");
		}

		protected void SetSiteSharePromptTextTo(string updatedSiteSharePromptText) {
			EventAggregator.GetEvent<ChangeHandleSiteSharePagePromptTextTo>().Publish(updatedSiteSharePromptText);
		}
	}
}
