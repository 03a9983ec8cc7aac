namespace Veldafen.Site.Sync.CloudControllerCommands.AllControllerCommands
{
    // Registered in App; nothing resolves or calls them yet.
    public interface IAllControllersCommand
    {
    }

    public class AllControllersCommand : IAllControllersCommand
    {
    }

    public interface IEradicateRemoteCommand
    {
    }

    public class EradicateRemoteCommand : IEradicateRemoteCommand
    {
    }
}
