/*
 * Describes a favorite tile that, beyond its image, exposes read-only display text, the theme it
 * shows, that theme's index and an icon name.
 */
using Veldafen.Models;
using Veldafen.Site.Images;

namespace Veldafen.Site.Favorites.Tile
{
    public interface IFavoriteTile : IHaveAnImage
    {
        string SpinnerText { get; }
        string Letter { get; }
        string Name { get; }
        string ParentheticalLetter { get; }
        int ThemeIndex { get; }
        VeldafenTheme Theme { get; }

        string IconName { get; }
    }
}
