using Xamarin.Forms;

namespace Veldafen.Views.Effects
{
    /// <summary>
    /// Shrinks a label's text to fit the label; the platform effect "Veldafen.TextResizeEffect"
    /// does the work.
    /// </summary>
    public class TextResizeEffect : RoutingEffect
    {
        public TextResizeEffect() : base("Veldafen.TextResizeEffect")
        {
        }
    }
}
