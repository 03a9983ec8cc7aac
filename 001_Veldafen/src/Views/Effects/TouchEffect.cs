using Xamarin.Forms;

namespace Veldafen.Views.Effects
{
    /// <summary>
    /// Reports every touch on the element it is attached to through TouchAction. With Capture,
    /// the element keeps getting a touch that has moved outside it. The platform effect calls
    /// OnTouchAction.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("Veldafen.TouchEffect")
        {
        }

        public bool Capture { get; set; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
