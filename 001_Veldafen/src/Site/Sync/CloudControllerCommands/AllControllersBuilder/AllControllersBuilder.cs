namespace Veldafen.Site.Sync.CloudControllerCommands.AllControllersBuilder
{
    // Registered in App; nothing resolves or calls it yet.
    public interface IAllControllersBuilder
    {
    }

    public class AllControllersBuilder : IAllControllersBuilder
    {
    }
}
