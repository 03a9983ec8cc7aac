using System.Collections.ObjectModel;

namespace Veldafen.Models
{
    /// <summary>
    /// Reply of ThemeListGet. Restricted is true when the controller does not allow theme changes.
    /// </summary>
    public class GetThemeListResultBase
    {
        public ObservableCollection<VeldafenTheme> ThemeList { get; set; }
        public bool Restricted { get; set; }
    }
}
