using Xamarin.Forms;

namespace Veldafen.Views.Dialogs
{
    /// <summary>
    /// Asks whether to leave a page without saving its edits; the buttons run the view model's
    /// CancelCommand and DiscardChangesCommand.
    /// </summary>
    public partial class UnsavedChangesDialog : StackLayout
    {
        public UnsavedChangesDialog()
        {
            InitializeComponent();
        }
    }
}
