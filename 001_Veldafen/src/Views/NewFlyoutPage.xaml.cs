/*
 * A Xamarin.Forms page that hides the navigation bar and forwards four button clicks to navigation
 * commands on its binding context. Each handler casts BindingContext to FlyoutPageViewModel, so
 * that view model must be assigned before any button is tapped, or the cast throws.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewFlyoutPage : ContentPage {
        
        public NewFlyoutPage() {
            this.InitializeComponent();
            // Hides the bar only when this page sits inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
        
        /// <summary>
        /// Execute is called with no argument and no CanExecute check.
        /// </summary>
        void OnSitesButtonClicked(object sender, EventArgs args)
        {
            ((Veldafen.ViewModels.FlyoutPageViewModel)BindingContext).NavToNewSitesPageCommand.Execute();
        }
        
        void OnWhatsNewButtonClicked(object sender, EventArgs args)
        {
            ((Veldafen.ViewModels.FlyoutPageViewModel)BindingContext).NavToWhatsNewPageCommand.Execute();
        }
        
        void OnControllerListButtonClicked(object sender, EventArgs args)
        {
            ((Veldafen.ViewModels.FlyoutPageViewModel)BindingContext).NavToNewControllersListPageCommand.Execute();
        }
        
        void OnAssignLightsButtonClicked(object sender, EventArgs args)
        {
            ((Veldafen.ViewModels.FlyoutPageViewModel)BindingContext).NavToAssignLightsCommand.Execute();
        }
    }
}
