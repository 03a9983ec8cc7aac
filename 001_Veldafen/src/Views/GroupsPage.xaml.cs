/*
 * Builds the page from its XAML and, on iOS only, drives the page's busy indicator from the
 * binding context's refresh flag.
 */
using System;
using Veldafen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsPage : ContentPage
    {
        public GroupsPage()
        {
            InitializeComponent();

            if(Device.RuntimePlatform.Equals("iOS"))
            {
                // The path is resolved against whatever BindingContext gets set, so IsBusy follows
                // IsRefreshActive only once that context provides it.
                this.SetBinding(IsBusyProperty, nameof(GroupsPageViewModel.IsRefreshActive), BindingMode.Default);
            }
        }

    }
}
