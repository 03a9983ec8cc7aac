/*
 * Page built from its compiled XAML that hides its navigation bar and, only on iOS, follows its
 * binding context's IsBusy value.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupDetailsPage : ContentPage
    {
        public GroupDetailsPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                // Binds to the BindingContext's "IsBusy" path; on other platforms this constructor
                // leaves the page's IsBusy unbound.
                this.SetBinding(IsBusyProperty, "IsBusy");
            }
        }
    }
}
