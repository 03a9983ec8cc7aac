/*
 * Maps the site-share page's command names to action instances that are built once in the
 * constructor, so each lookup of a name returns the same object.
 */
using System.Collections.Generic;

namespace Veldafen.ViewModels.Sites.HandleSiteSharePage.Actions {
	public class HandleSiteShareActionFactory : Factory.IHandleSiteShareActionFactory {
		private readonly Dictionary<string, HandleSiteShareAction> _actionByCommand;

		public HandleSiteShareActionFactory(LoadSiteShareDataAction loadSiteShareDataAction,
											AcceptSiteShareAction acceptSiteShareAction,
											DenySiteShareAction denySiteShareAction) {
			_actionByCommand = new Dictionary<string, HandleSiteShareAction>() {
				{ "OnPageAppearing", loadSiteShareDataAction},
				{ "OnYesButtonTappedCommand", acceptSiteShareAction},
				{ "OnNoButtonTappedCommand", denySiteShareAction},
			};
			
		}

		/// <summary>
		/// An unknown command name makes the dictionary indexer throw KeyNotFoundException.
		/// </summary>
		public ViewModels.Actions.PageAction GetAction(string command) {
			return _actionByCommand[command];
		}
	}
}
