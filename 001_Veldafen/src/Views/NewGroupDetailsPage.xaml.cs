using System;
using Veldafen.ViewModels;
using Veldafen.Views.UserControls;
using Xamarin.Forms;

namespace Veldafen.Views
{
    public partial class NewGroupDetailsPage : ContentPage
    {
        /// <summary>
        /// Code-behind only sets up the page; all state and commands come from the view model that
        /// Prism autowires from the XAML.
        /// </summary>
        public NewGroupDetailsPage()
        {
            InitializeComponent();
            // The page draws its own header with back and delete buttons, so the navigation bar is
            // hidden.
            NavigationPage.SetHasNavigationBar(this, false);
            
            // Issue with Plugin.Permissions on iOS security check stalls UI thread.
            // Upon return from the security check, the UIActivityIndicator remains on-screen
            // and continues to spin because Prism.Forms.Views.iOS.PageContainer.UpdateBusy()
            // executes again on the UI thread when the polling time has expired. Bind
            // the page's IsBusy to ViewModel.IsBusy to prevent this.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.SetBinding(IsBusyProperty, "IsBusy");
            }
        }
    }
}
