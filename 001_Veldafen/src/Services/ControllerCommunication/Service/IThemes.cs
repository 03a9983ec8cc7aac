/*
 * Declares theme operations on one controller: listing, adding, renaming, deleting, editing,
 * clearing all themes or one, turning a theme on or off, reading and setting its groups, and
 * reordering. Depending on the method, a single theme is named either by a VeldafenTheme object or
 * by an int index.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;

namespace Veldafen.Services.ControllerCommunication.Service;

public interface IThemes
{
	Task<ObservableCollection<VeldafenTheme>> GetThemesListAsync(VeldafenController controller);
	Task<string> AddThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme);
	Task RenameThemeAsync(VeldafenController controller, ThemeEditEventArgs themeEditEventArgs);
	Task DeleteThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme);
	Task EditThemeAsync(VeldafenController controller, VeldafenTheme veldafenTheme);
	Task ClearThemesAsync(VeldafenController controller);
	Task ClearAThemeAsync(VeldafenController controller, int themeIndex);
	Task TurnThemeOnOrOffAsync(VeldafenController controller, int themeIndex, bool turnThemeOn);
	Task<ObservableCollection<VeldafenGroup>> GetThemeGroupsAsync(VeldafenController controller, int themeIndex);
	Task SetThemeGroupsAsync(VeldafenController controller, VeldafenTheme theme);
	Task ReorderThemesListAsync(VeldafenController controller, ObservableCollection<VeldafenTheme> veldafenThemeList);
}
