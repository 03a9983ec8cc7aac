/*
 * Declares a parameterless synchronous delete of the current site that returns nothing.
 */
namespace Veldafen.Site.CurrentSite.Interfaces
{
    public interface ICurrentSiteDeleter
    {
        void Execute();
    }
}
