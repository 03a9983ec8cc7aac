/*
 * A Button subclass with no members of its own.
 */
using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    public class ExpandButton : Button
    {
    }
}
