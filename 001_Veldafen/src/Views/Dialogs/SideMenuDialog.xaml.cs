/*
 * Code-behind for a XAML view, built on AbsoluteLayout, that only loads its markup.
 */
using Veldafen.Views.UserControls;
using Prism.Services.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views.Dialogs
{
    public partial class SideMenuDialog : AbsoluteLayout
    {
        public SideMenuDialog()
        {
            // Creates the elements declared in XAML; must run before those elements are used.
            InitializeComponent();
        }
    }
}
