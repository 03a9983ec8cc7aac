/*
 * Xamarin.Forms page whose layout is compiled from its XAML, with empty handlers for appearing and
 * disappearing.
 */
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModalBusyPage : ContentPage
    {
        public ModalBusyPage()
        {
            // Builds the elements declared in the XAML, so the markup's elements exist only after
            // this call.
            InitializeComponent();
        }
        private void OnPageAppearing(object sender, EventArgs e)
        {
        }

        private void OnPageDisappearing(object sender, EventArgs e)
        {

        }
    }
}
