/*
 * Maps a command string to either a navigation action or a page action.
 */
namespace Veldafen.ViewModels.Sites.SitesPage.Actions.Factory
{
    public interface ISitesPageActionFactory
    {
        ISiteAction GetNavAction(string command);

        SitesPageAction GetAction(string command);
    }
}
