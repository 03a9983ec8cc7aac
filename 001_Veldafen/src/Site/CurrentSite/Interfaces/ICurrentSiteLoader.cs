/*
 * Loads the current site and checks whether a name matches the placeholder GUID.
 */
namespace Veldafen.Site.CurrentSite.Interfaces
{
    public interface ICurrentSiteLoader
    {
        Models.Sites.Site Execute();

        bool MatchesPlaceholderGuid(string currentSiteName);
    }
}
