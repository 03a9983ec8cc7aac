/*
 * Resolves Sites page command names to actions. Commands that act on a chosen site map to
 * ISiteAction instances that take the site, looked up with GetNavAction. The page-appearing
 * command maps to a parameterless SitesPageAction, looked up with GetAction. Both maps are filled
 * once in the constructor, so every lookup of a name returns the same instance.
 */
using System.Collections.Generic;

namespace Veldafen.ViewModels.Sites.SitesPage.Actions.Factory {
	public class SitesPageActionFactory : ISitesPageActionFactory {
		/// <summary>
		/// Public so that callers can use the same key; the view model passes an equal literal.
		/// </summary>
		public const string ON_PAGE_APPEARING_ACTION_KEY = "OnPageAppearing";

		private readonly Dictionary<string, ISiteAction> _navActionByCommand;
		private readonly Dictionary<string, SitesPageAction> _actionByCommand;

		public SitesPageActionFactory(SaveCurrentSiteAndNavToShareSitePage saveCurrentSiteAndNavToShareSitePage,
									  SaveCurrentSiteAndNavBasedOnControllerCount saveCurrentSiteAndNavBasedOnControllerCount,
									  SaveCurrentSiteAndNavToEditSiteName saveCurrentSiteAndNavToEditSiteName,
									  OnSitesPageAppearing onSitesPageAppearing, 
									  SaveCurrentSiteAndSetAsActive saveCurrentSiteAndSetAsActive) {
			_navActionByCommand = new Dictionary<string, ISiteAction>() {
				{ "OnShareSiteButtonTapped", saveCurrentSiteAndNavToShareSitePage},
				{ "OnContinueButtonTapped", saveCurrentSiteAndNavBasedOnControllerCount},
				{ "OnEditButtonTapped", saveCurrentSiteAndNavToEditSiteName},	
				{ "OnSelectSite", saveCurrentSiteAndSetAsActive}
			};
			_actionByCommand = new Dictionary<string, SitesPageAction>() {
				{ ON_PAGE_APPEARING_ACTION_KEY, onSitesPageAppearing }
			};
		}

		/// <summary>
		/// Unknown names throw KeyNotFoundException from the dictionary indexer, here and in
		/// GetAction.
		/// </summary>
		public ISiteAction GetNavAction(string command) {
			return _navActionByCommand[command];
		}

		public SitesPageAction GetAction(string command) {
			return _actionByCommand[command];
		}
	}
}
