/*
 * Loads the page's XAML, hides the navigation bar, and on iOS alone binds the page's busy state to
 * the view model's IsBusy flag.
 */
using Veldafen.ViewModels;
using Veldafen.Views.CustomRenderers;
using Veldafen.Views.UserControls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.Page;

namespace Veldafen.Views
{
    public partial class ScheduleCalendarPage : ContentPage
    {
        public ScheduleCalendarPage()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            // With no explicit source, the binding resolves against the page's BindingContext at
            // runtime.
            if (Device.RuntimePlatform.Equals("iOS"))
                this.SetBinding(Page.IsBusyProperty, nameof(ScheduleCalendarPageViewModel.IsBusy));
        }
    }
}
