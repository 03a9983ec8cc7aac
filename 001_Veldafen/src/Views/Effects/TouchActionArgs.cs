/*
 * Declares a touch action event handler delegate and an enum of six touch action types.
 */
namespace Veldafen.Views.Effects
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }
}
