namespace Veldafen.Site.Sync.CloudControllerCommands.AllControllerCommands.ThemeDeleteCommand
{
    // Registered in App; nothing resolves or calls them yet.
    public interface IThemeDeleteCommand
    {
    }

    public class ThemeDeleteCommand : IThemeDeleteCommand
    {
    }

    public interface IThemeDeleteFactory
    {
    }

    public class ThemeDeleteFactory : IThemeDeleteFactory
    {
    }
}
