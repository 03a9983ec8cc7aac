/*
 * Builds a page from compiled XAML, hides the standard navigation bar, and on iOS only binds the
 * page's busy state to an IsBusy value.
 */
using Veldafen.Models;
using Veldafen.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewThemesPage : ContentPage
    {
        public NewThemesPage()
        {
            InitializeComponent();

            // The XAML draws its own NewVeldafenNavBar, so the standard bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                // The path resolves against the page's BindingContext, so IsBusy stays false until
                // a context supplying IsBusy is set.
                this.SetBinding(IsBusyProperty, "IsBusy");
            };

        }


    }
}
