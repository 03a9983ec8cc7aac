namespace Veldafen.Site.Sync.CloudControllerCommands.ThemeList
{
    // Registered in App; nothing resolves or calls it yet.
    public interface IGetThemeListCommand
    {
    }

    public class GetThemeListCommand : IGetThemeListCommand
    {
    }
}
