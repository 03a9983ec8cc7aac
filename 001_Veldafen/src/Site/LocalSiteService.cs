namespace Veldafen.Site
{
    // Registered in App; nothing resolves or calls it yet.
    public interface ILocalSiteService
    {
    }

    public class LocalSiteService : ILocalSiteService
    {
    }
}
