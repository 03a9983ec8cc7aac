using System;
using Xamarin.Forms;

namespace Veldafen.Views.CustomRenderers
{
    /// <summary>
    /// A slider that tells when the user lets go of it, so a value is sent once per drag instead
    /// of on every step. The platform renderer sets Value and then calls OnSliderReleased.
    /// </summary>
    public class SliderReleasedSlider : Slider
    {
        public event EventHandler SliderReleased;

        public void OnSliderReleased()
        {
            SliderReleased?.Invoke(this, EventArgs.Empty);
        }
    }
}
