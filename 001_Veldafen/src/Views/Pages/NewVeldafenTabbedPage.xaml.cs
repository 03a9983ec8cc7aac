using System.Linq;
using Veldafen.Services;
using Veldafen.Services.ViewHelpers;
using Veldafen.Views.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Veldafen.Views.Pages
{
    /// <summary>
    /// The new dashboard, the start page when the new dashboard setting is on: home, groups and
    /// themes tabs, and the schedule tab where the lighting system has schedules. A tab is picked
    /// by navigating here with "selectedTab" set to the tab page's name.
    /// </summary>
    public partial class NewVeldafenTabbedPage : CustomTabbedPage
    {
        public NewVeldafenTabbedPage()
        {
            InitializeComponent();

            // As on VeldafenTabbedPage: tabs change only through the bottom bar.
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom)
                          .SetIsSwipePagingEnabled(false);

            NavigationPage.SetHasNavigationBar(this, false);

            VeldafenTabbedPageHelperService.SetScheduleTabVisibility(Children, new NewSchedulesPage());

            // A page that finishes on a tab's behalf asks for it by the tab page's type name.
            Globals.GlobalEventAggregator.GetEvent<NavToTabRequestedEvent>().Subscribe(tab => CurrentPage = Children.FirstOrDefault(page => page.GetType().Name == tab) ?? CurrentPage);
        }
    }
}
