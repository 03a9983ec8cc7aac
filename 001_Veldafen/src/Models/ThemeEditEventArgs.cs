/*
 * Carries an edited theme together with the name the theme had before the edit, and formats both
 * in ToString.
 */
namespace Veldafen.Models
{
    public class ThemeEditEventArgs
    {
        public VeldafenTheme EditedTheme { get; set; }
        public string OriginalThemeName { get; set; }

        public override string ToString()
        {
            return
                string.Format("[ThemeEditEventArgs: EditedTheme={0}, OriginalThemeName={1}]",
                              EditedTheme, OriginalThemeName);
        }
    }
}
