namespace Veldafen.Site.Sync.CloudControllerCommands.ThemeList.Factory
{
    // Registered in App; nothing resolves or calls it yet.
    public interface IThemeListFactory
    {
    }

    public class ThemeListFactory : IThemeListFactory
    {
    }
}
