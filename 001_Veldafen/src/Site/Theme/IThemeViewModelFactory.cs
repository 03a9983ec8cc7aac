/*
 * Wraps a theme in a ThemeViewModel, either singly or across a whole observable collection of
 * themes.
 */
using System.Collections.ObjectModel;

using Veldafen.Models;

namespace Veldafen.Site.Theme
{
    public interface IThemeViewModelFactory
    {
        ThemeViewModel GetThemeViewModel(VeldafenTheme theme);

        ObservableCollection<ThemeViewModel> GetThemeVmCollection(ObservableCollection<VeldafenTheme> themeCollection);
    }
}
