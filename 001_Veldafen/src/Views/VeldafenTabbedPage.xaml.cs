/*
 * Sets up the tabbed page: Android tabs sit at the bottom with swiping off, the navigation bar is
 * hidden, and a helper gets the children to set schedule tab visibility.
 */
using Veldafen.Services.ViewHelpers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Veldafen.Views.CustomRenderers;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class VeldafenTabbedPage : CustomTabbedPage
    {        

        public VeldafenTabbedPage()
        {            
            InitializeComponent();
            
            // These settings are Android-specific, so other platforms ignore them.
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom)
                          .SetIsSwipePagingEnabled(false);
                
            NavigationPage.SetHasNavigationBar(this, false);

            // This runs after InitializeComponent, so any tabs declared in XAML are already in
            // Children.
            VeldafenTabbedPageHelperService.SetScheduleTabVisibility(this.Children, new SchedulesPage());
        }
    }
}
