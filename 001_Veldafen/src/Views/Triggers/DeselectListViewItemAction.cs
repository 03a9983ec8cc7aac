/*
 * Trigger action that clears a ListView's selected item whenever its trigger fires.
 */
using Xamarin.Forms;

namespace Veldafen.Views.Triggers
{
    public class DeselectListViewItemAction : TriggerAction<ListView>
    {
        protected override void Invoke(ListView sender)
        {
            if (sender == null) { return; }
            // Clearing the selection lets tapping the same row select it again.
            sender.SelectedItem = null;
        }
    }
}
