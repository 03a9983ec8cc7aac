/*
 * Maps a command string to a site action for the edit site details page.
 */
using Veldafen.ViewModels.Sites.SitesPage.Actions;

namespace Veldafen.ViewModels.Sites.EditSiteDetailsPage.ButtonActions.Factory
{
    public interface IEditSiteDetailsPageActionFactory
    {
        ISiteAction GetAction(string command);
    }
}
