using System;


using DLToolkit.Forms.Controls;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Veldafen.ViewModels;
using Veldafen.Views.UserControls;
namespace Veldafen.Views {
    public partial class ColorsPage : global::Xamarin.Forms.ContentPage {

        /// <summary>
        /// Hides the Forms navigation bar because the XAML draws its own VeldafenNavBar at the top of
        /// the stack.
        /// </summary>
        public ColorsPage() {
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // If this is iOS do not use IsRefreshing for the Binding, otherwise the page will not reload!
            if (Device.RuntimePlatform.Equals("iOS")) {
                // Binds to the IsBusy property of the page's view model so iOS shows a busy state
                // while a refresh runs.
                this.SetBinding(ContentPage.IsBusyProperty, "IsRefreshActive");
            }
        }
    }
}
