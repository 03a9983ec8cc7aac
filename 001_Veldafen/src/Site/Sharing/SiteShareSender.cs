namespace Veldafen.Site.Sharing
{
    // Registered in App; nothing resolves or calls it yet.
    public interface ISiteShareSender
    {
    }

    public class SiteShareSender : ISiteShareSender
    {
    }
}
