/*
 * Exposes an optional Xamarin.Forms image, with a flag saying whether one is present.
 */
using Xamarin.Forms;

namespace Veldafen.Site.Images
{
    public interface IHaveAnImage
    {
        ImageSource Image { get; }

        bool HasImage { get; }
    }
}
