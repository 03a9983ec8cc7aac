using Xamarin.Forms;

namespace Veldafen.Views.CustomRenderers
{
    /// <summary>
    /// A button that reports finger down and finger up apart: the platform renderer calls
    /// OnPressed and OnReleased, which raise the button's Pressed and Released events (the
    /// page's behaviours turn them into commands).
    /// </summary>
    public class TouchUpDownButton : Button
    {
        public void OnPressed()
        {
            SendPressed();
        }

        public void OnReleased()
        {
            SendReleased();
        }
    }
}
