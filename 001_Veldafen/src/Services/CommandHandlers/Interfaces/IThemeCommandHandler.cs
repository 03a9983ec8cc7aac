/*
 * Applies a theme edit described by its event args.
 */
using System.Threading.Tasks;
using Veldafen.Models;

namespace Veldafen.Services.CommandHandlers.Interfaces
{
    public interface IThemeCommandHandler
    {
        Task EditTheme(ThemeEditEventArgs eventArgs);
    }
}
