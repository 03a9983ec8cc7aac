/*
 * Maps a command string to a page action for handling site shares.
 */
using Veldafen.ViewModels.Actions;

namespace Veldafen.ViewModels.Sites.HandleSiteSharePage.Actions.Factory
{
    public interface IHandleSiteShareActionFactory
    {
        PageAction GetAction(string command);
    }
}
