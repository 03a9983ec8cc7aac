/*
 * Maps the command names passed in by the edit-site page to the rename and delete action instances
 * this factory was built with; GetAction returns the same instance on every call and throws
 * KeyNotFoundException for any other name.
 */
using System.Collections.Generic;
using Veldafen.ViewModels.Sites.SitesPage.Actions;

namespace Veldafen.ViewModels.Sites.EditSiteDetailsPage.ButtonActions.Factory
{
	public class EditSiteDetailsPageActionFactory : IEditSiteDetailsPageActionFactory
	{
		private readonly Dictionary<string, ISiteAction> _actionByCommand;
		
		public EditSiteDetailsPageActionFactory(RenameAndGoBack renameAndGoBack, DeleteAndGoBack deleteAndGoBack)
		{
			_actionByCommand = new Dictionary<string, ISiteAction>
			{
				{"OnContinueSiteDetailsButtonTapped", renameAndGoBack},
				{"OnDeleteButtonTapped", deleteAndGoBack}
			};
		}

		public ISiteAction GetAction(string command)
		{
			return _actionByCommand[command];
		}
	}
}
