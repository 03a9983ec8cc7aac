using Xamarin.Forms;

namespace Veldafen.Views.CustomRenderers
{
    /// <summary>
    /// A Label whose platform renderer shrinks the text to fit the label.
    /// </summary>
    public class CustomFontFittingLabel : Label
    {
    }
}
