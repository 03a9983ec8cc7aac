/*
 * A StackLayout whose content is declared in its paired XAML and loaded on construction.
 */
using Veldafen.Views.Resources.Languages;

using Prism.Mvvm;
using Prism.Services.Dialogs;

using Xamarin.Forms;

namespace Veldafen.Views.Dialogs
{
    public partial class IsControllerReadyDialog : StackLayout
    {
        public IsControllerReadyDialog()
        {
            // Builds the children declared in XAML; without this call the layout stays empty.
            InitializeComponent();
        }
    }
}
