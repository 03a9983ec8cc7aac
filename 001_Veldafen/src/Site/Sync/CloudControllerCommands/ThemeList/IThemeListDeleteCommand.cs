/*
 * Sends a theme list delete request, given as string content, to the listed controllers and
 * returns their delete responses as a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Veldafen.Models.Controller;
using Veldafen.Site.Sync.Theme;

namespace Veldafen.Site.Sync.CloudControllerCommands.ThemeList
{
    public interface IThemeListDeleteCommand
    {
        Task<List<ThemeListDeleteResponse>> ThemeListDeleteAsync(List<VeldafenController> controllers, string content);
    }
}
