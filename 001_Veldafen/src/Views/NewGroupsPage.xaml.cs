/*
 * Loads the page's XAML and, on iOS only, binds IsBusy to a refresh flag.
 */
using Xamarin.Forms;
using Prism.Behaviors;
using Veldafen.Views.UserControls;
using Veldafen.Services;


namespace Veldafen.Views
{
    public partial class NewGroupsPage : ContentPage
    {
        public NewGroupsPage()
        {

            InitializeComponent();

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                // nameof supplies only the path string, which resolves against the page's
                // BindingContext.
                this.SetBinding(IsBusyProperty, nameof(Groups.IsRefreshActive));
            }
        }
    }
}
