/*
 * Sends a theme list add request, given as string content, to the listed controllers and returns
 * their responses as a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Veldafen.Models.Controller;
using Veldafen.Site.Sync.Theme;

namespace Veldafen.Site.Sync.CloudControllerCommands
{
    public interface IThemeListAddCommand
    {
        Task<List<ThemeListAddResponse>> ThemeListAddAsync(List<VeldafenController> controllers, string content);
    }
}
