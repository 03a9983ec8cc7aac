/*
 * Starts the app on Prism with the Unity container for Xamarin.Forms. Prism first calls
 * RegisterTypes, which fills the container with navigable pages, their view models and dialogs,
 * and then calls OnInitialized, which loads the XAML resources and navigates to a start page. A
 * persisted setting chooses the start page: when it is on, the user lands in a navigation stack
 * rooted at the new tabbed dashboard, and otherwise in one rooted at the legacy MainPage. Pages
 * and dialogs are registered through an IContainerRegistryWrapper in public static methods, while
 * singletons and instances go on the raw Prism registry. Many legacy pages have a redesigned
 * counterpart bound to the same view model.
 */
using System.Threading.Tasks;

using Veldafen.DependencyInjection;
using Veldafen.DependencyInjection.Interfaces;
using Veldafen.Helpers;
using Veldafen.ViewModels.Controller.ControllerPage;
using Veldafen.ViewModels.MainPage.WhatsNew;
using Veldafen.ViewModels.Sites.SitesPage;
using Veldafen.Views;
using Veldafen.Views.Dialogs;

using Prism;
using Prism.Ioc;
using Prism.Unity;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Chains to the initializer overload with null, so no platform-specific registrations are
        /// added before RegisterTypes runs.
        /// </summary>
        public App() : this(null)
        {
        }

        /// <summary>
        /// Platform projects can pass an initializer here, and Prism applies its registrations
        /// alongside the ones made in RegisterTypes, so platform-only services can reach the shared
        /// view models.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }


        /// <summary>
        /// Prism invokes this after RegisterTypes, so every page named in the navigation strings
        /// below is already registered when navigation starts. Prism declares the override as void,
        /// so it is async void and awaits the navigation itself instead of returning a task.
        /// </summary>
        protected override async void OnInitialized()
        {
            // Loads App.xaml first, so resources declared there are in place before any page
            // created by navigation looks them up.
            InitializeComponent();

            await NavigateToCorrectStartupPage();
        }

        private async Task NavigateToCorrectStartupPage()
        {
            // The flag is read once per OnInitialized call, so changing the setting while the app
            // runs does not move the user to the other start page.
            bool isNewDashboardEnabled = IsNewDashboardEnabled();

            if (isNewDashboardEnabled)
            {
                await NavigateToVeldafenDashboard();
                // Returning here stops the legacy navigation below from also running, which would
                // start a second navigation to MainPage right after the dashboard.
                return;
            }

            // else default to old main page
            await NavigateToMainPage();
        }

        /// <summary>
        ///     Checks settings to determine whether the new dashboard/main page should be enabled.
        /// </summary>
        private static bool IsNewDashboardEnabled()
        {
            // Reads from the persistent Plugin.Settings store, so the choice of start page
            // survives app restarts.
            AppSettings appSettings = new(Plugin.Settings.CrossSettings.Current);
            return appSettings.IsNewDashboardEnabled();
        }

        /// <summary>
        /// NewVeldafenTabbedPage is registered with the same VeldafenTabbedPageViewModel as the
        /// legacy VeldafenTabbedPage, so both dashboards share one view model and only the view
        /// differs.
        /// </summary>
        private async Task NavigateToVeldafenDashboard()
        {
            // The absolute-style path builds a NavigationPage with NewVeldafenTabbedPage as its
            // root, so both names must be registered in RegisterViews or navigation fails at
            // runtime.
            await NavigationService.NavigateAsync("NavigationPage/NewVeldafenTabbedPage");
        }

        /// <summary>
        /// Fallback start page when the dashboard flag is off. The NavigationPage segment gives
        /// MainPage a navigation stack, so later pages can be pushed on top of it.
        /// </summary>
        private async Task NavigateToMainPage()
        {
            await NavigationService.NavigateAsync("NavigationPage/MainPage");
        }

        /// <summary>
        ///     Registers Services/Pages/ViewModels in the container with the default
        ///     implementation type depending on the ContainerRegistryWrapper.
        /// </summary>
        /// <param name="containerRegistry">
        ///     The sum of the types/services/dependencies to register from the application.
        /// </param>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Only views and dialogs go through the wrapper. Because RegisterViews and
            // RegisterDialogs are public static and take the IContainerRegistryWrapper interface,
            // any implementation of that interface can drive them without a running App.
            ContainerRegistryWrapper containerRegistryWrapper = new(containerRegistry);

            RegisterViews(containerRegistryWrapper);
            RegisterDialogs(containerRegistryWrapper);
            // Singletons and instances are registered on the raw Prism registry rather than
            // through the wrapper.
            RegisterSingletons(containerRegistry);
            RegisterInstances(containerRegistry);

            // Runs last, after every registration made in this method.
            InitializeVeldafenApplication();
        }

        /// <summary>
        ///     Registers all views in the Veldafen application.
        /// </summary>
        /// <param name="containerRegistryWrapper">
        ///     The wrapper for the container setup to register the views with.
        /// </param>
        public static void RegisterViews(IContainerRegistryWrapper containerRegistryWrapper)
        {
            // Each call pairs a view with its view model, and every call here names the view model
            // class twice, once as a generic argument and once as a Type. Old and New pages sit
            // side by side and usually bind to one view model, so a change to that view model
            // affects both designs.
            containerRegistryWrapper.RegisterForNavigation<ControllersPage, ControllersPageViewModel>(typeof(ControllersPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<ColorsPage, ViewModels.ColorsPageViewModel>(typeof(ViewModels.ColorsPageViewModel));
            // NewColorsPage reuses ColorsPageViewModel, the pattern that the later New
            // registrations follow.
            containerRegistryWrapper.RegisterForNavigation<NewColorsPage, ViewModels.ColorsPageViewModel>(typeof(ViewModels.ColorsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<VeldafenTabbedPage, ViewModels.VeldafenTabbedPageViewModel>(typeof(ViewModels.VeldafenTabbedPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<Views.Pages.NewVeldafenTabbedPage, ViewModels.VeldafenTabbedPageViewModel>(typeof(ViewModels.VeldafenTabbedPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewAssignLightsPage, ViewModels.AssignLightsPageViewModel>(typeof(ViewModels.AssignLightsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<MainPage, ViewModels.MainPage.MainPageViewModel>(typeof(ViewModels.MainPage.MainPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewMainPage, ViewModels.MainPage.MainPageViewModel>(typeof(ViewModels.MainPage.MainPageViewModel));
            // This is the same ControllersPageViewModel used by ControllersPage above, written
            // fully qualified, so the controller list has two views on one view model.
            containerRegistryWrapper.RegisterForNavigation<NewControllerListPage, ViewModels.Controller.ControllerPage.ControllersPageViewModel>(typeof(ViewModels.Controller.ControllerPage.ControllersPageViewModel));
            // ControllerDetailPageViewModel also backs ControllerDetailPage further down, so both
            // detail views share it.
            containerRegistryWrapper.RegisterForNavigation<ControllerListDetailPage, ViewModels.Controller.ControllerDetailPage.ControllerDetailPageViewModel>(typeof(ViewModels.Controller.ControllerDetailPage.ControllerDetailPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<WhatsNewPage, WhatsNewPageViewModel>(typeof(WhatsNewPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewFlyoutPage, ViewModels.FlyoutPageViewModel>(typeof(ViewModels.FlyoutPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<SupportVideosPage, ViewModels.SupportVideosViewModel>(typeof(ViewModels.SupportVideosViewModel));
            containerRegistryWrapper.RegisterForNavigation<AddControllerPage, ViewModels.AddControllerPageViewModel>(typeof(ViewModels.AddControllerPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<ModalBusyPage, ViewModels.ModalBusyPageViewModel>(typeof(ViewModels.ModalBusyPageViewModel));
            // NavigationPage is registered without a view model. Both startup navigation strings
            // name it as their first segment, and they could not resolve it without this line.
            containerRegistryWrapper.RegisterForNavigation<NavigationPage>();
            containerRegistryWrapper.RegisterForNavigation<ControllerDetailPage, ViewModels.Controller.ControllerDetailPage.ControllerDetailPageViewModel>(typeof(ViewModels.Controller.ControllerDetailPage.ControllerDetailPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<AssignLightsPage, ViewModels.AssignLightsPageViewModel>(typeof(ViewModels.AssignLightsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<HomePage, ViewModels.HomePageViewModel>(typeof(ViewModels.HomePageViewModel));
            containerRegistryWrapper.RegisterForNavigation<SelectColorPage, ViewModels.SelectColorPageViewModel>(typeof(ViewModels.SelectColorPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewSelectColorPage, ViewModels.SelectColorPageViewModel>(typeof(ViewModels.SelectColorPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<ColorDetailsPage, ViewModels.ColorDetailsPageViewModel>(typeof(ViewModels.ColorDetailsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewColorDetailsPage, ViewModels.ColorDetailsPageViewModel>(typeof(ViewModels.ColorDetailsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<SettingsPage, ViewModels.SettingsPageViewModel>(typeof(ViewModels.SettingsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<SchedulesPage, ViewModels.SchedulesPageViewModel>(typeof(ViewModels.SchedulesPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewSchedulesPage, ViewModels.SchedulesPageViewModel>(typeof(ViewModels.SchedulesPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<ScheduleDetailsPage, ViewModels.ScheduleDetailsPageViewModel>(typeof(ViewModels.ScheduleDetailsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewScheduleDetailsPage, ViewModels.ScheduleDetailsPageViewModel>(typeof(ViewModels.ScheduleDetailsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<AddEditScheduleEventPage, ViewModels.AddEditScheduleEventPageViewModel>(typeof(ViewModels.AddEditScheduleEventPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewAddEditScheduleEventPage, ViewModels.AddEditScheduleEventPageViewModel>(typeof(ViewModels.AddEditScheduleEventPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewLightingEffectsOptionsPage, ViewModels.NewLightingEffectsOptionsPageViewModel>(typeof(ViewModels.NewLightingEffectsOptionsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<AddEditScheduleEventOccursAtPage, ViewModels.AddEditScheduleEventOccursAtPageViewModel>(typeof(ViewModels.AddEditScheduleEventOccursAtPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<SelectGroupForScheduleEventPage, ViewModels.SelectGroupForScheduleEventPageViewModel>(typeof(ViewModels.SelectGroupForScheduleEventPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewSelectGroupForScheduleEventPage, ViewModels.SelectGroupForScheduleEventPageViewModel>(typeof(ViewModels.SelectGroupForScheduleEventPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<ScheduleCalendarPage, ViewModels.ScheduleCalendarPageViewModel>(typeof(ViewModels.ScheduleCalendarPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewScheduleCalendarPage, ViewModels.ScheduleCalendarPageViewModel>(typeof(ViewModels.ScheduleCalendarPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<FirmwareUpdatePage, ViewModels.FirmwareUpdatePageViewModel>(typeof(ViewModels.FirmwareUpdatePageViewModel));
            containerRegistryWrapper.RegisterForNavigation<LoginPage, ViewModels.LoginPageViewModel>(typeof(ViewModels.LoginPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewLoginPage, ViewModels.LoginPageViewModel>(typeof(ViewModels.LoginPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<AddAwsControllerPage, ViewModels.AddAwsControllerPageViewModel>(typeof(ViewModels.AddAwsControllerPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewAddAwsControllerPage, ViewModels.AddAwsControllerPageViewModel>(typeof(ViewModels.AddAwsControllerPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<VerifyAwsControllerPage, ViewModels.VerifyAwsControllerPageViewModel>(typeof(ViewModels.VerifyAwsControllerPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewVerifyAwsControllerPage, ViewModels.VerifyAwsControllerPageViewModel>(typeof(ViewModels.VerifyAwsControllerPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewControllerVerifiedPage, ViewModels.ControllerVerifiedViewModel>(typeof(ViewModels.ControllerVerifiedViewModel));
            // The chassis status view model sits in a nested namespace under the controller detail
            // page, and both the old and the new chassis pages bind to it.
            containerRegistryWrapper.RegisterForNavigation<ChassisStatusPage, ViewModels.Controller.ControllerDetailPage.ChassisStatus.ChassisStatusPageViewModel>(typeof(ViewModels.Controller.ControllerDetailPage.ChassisStatus.ChassisStatusPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewChassisStatusPage, ViewModels.Controller.ControllerDetailPage.ChassisStatus.ChassisStatusPageViewModel>(typeof(ViewModels.Controller.ControllerDetailPage.ChassisStatus.ChassisStatusPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<GroupsPage, ViewModels.GroupsPageViewModel>(typeof(ViewModels.GroupsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewGroupsPage, ViewModels.GroupsPageViewModel>(typeof(ViewModels.GroupsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<GroupDetailsPage, ViewModels.GroupDetailsPageViewModel>(typeof(ViewModels.GroupDetailsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewGroupDetailsPage, ViewModels.GroupDetailsPageViewModel>(typeof(ViewModels.GroupDetailsPageViewModel));
            // These views live in Views.Pages, not in the Views namespace imported above, so they
            // are written fully qualified, as are their view models in ViewModels.Pages.
            containerRegistryWrapper.RegisterForNavigation<Views.Pages.AddGroupsPage, ViewModels.Pages.AddGroupsPageViewModel>(typeof(ViewModels.Pages.AddGroupsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<Views.Pages.NewAddGroupsPage, ViewModels.Pages.AddGroupsPageViewModel>(typeof(ViewModels.Pages.AddGroupsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<Views.Pages.SelectColorFixtureGroupsPage, ViewModels.Pages.SelectColorFixtureGroupsPageViewModel>(typeof(ViewModels.Pages.SelectColorFixtureGroupsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<Views.Pages.NewSelectColorFixtureGroupsPage, ViewModels.Pages.SelectColorFixtureGroupsPageViewModel>(typeof(ViewModels.Pages.SelectColorFixtureGroupsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<ThemesPage, ViewModels.ThemesPageViewModel>(typeof(ViewModels.ThemesPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewThemesPage, ViewModels.ThemesPageViewModel>(typeof(ViewModels.ThemesPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<ThemeDetailsPage, ViewModels.ThemeDetailsPage.ThemeDetailsPageViewModel>(typeof(ViewModels.ThemeDetailsPage.ThemeDetailsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewThemeDetailsPage, ViewModels.ThemeDetailsPage.ThemeDetailsPageViewModel>(typeof(ViewModels.ThemeDetailsPage.ThemeDetailsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<SelectGroupsForThemePage, ViewModels.SelectGroupsForThemePageViewModel>(typeof(ViewModels.SelectGroupsForThemePageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewSelectGroupsForThemePage, ViewModels.SelectGroupsForThemePageViewModel>(typeof(ViewModels.SelectGroupsForThemePageViewModel));
            containerRegistryWrapper.RegisterForNavigation<SelectThemeForScheduleEventPage, ViewModels.SelectThemeForScheduleEventPageViewModel>(typeof(ViewModels.SelectThemeForScheduleEventPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewSelectThemeForScheduleEventPage, ViewModels.SelectThemeForScheduleEventPageViewModel>(typeof(ViewModels.SelectThemeForScheduleEventPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<AddControllerToSitePage, ViewModels.AddControllerToSitePageViewModel>(typeof(ViewModels.AddControllerToSitePageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewAddControllerToSitePage, ViewModels.AddControllerToSitePageViewModel>(typeof(ViewModels.AddControllerToSitePageViewModel));
            // Adding a site uses AddSiteDetailsPageViewModel for both AddSiteDetailsPage and
            // AddNewSitePage, while editing uses EditSiteDetailsPageViewModel for both
            // NewEditSiteDetailsPage and EditSiteDetailsPage.
            containerRegistryWrapper.RegisterForNavigation<AddSiteDetailsPage, ViewModels.Sites.AddSiteDetailsPageViewModel>(typeof(ViewModels.Sites.AddSiteDetailsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewEditSiteDetailsPage, ViewModels.Sites.EditSiteDetailsPage.EditSiteDetailsPageViewModel>(typeof(ViewModels.Sites.EditSiteDetailsPage.EditSiteDetailsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<AddNewSitePage, ViewModels.Sites.AddSiteDetailsPageViewModel>(typeof(ViewModels.Sites.AddSiteDetailsPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<EditSiteDetailsPage, ViewModels.Sites.EditSiteDetailsPage.EditSiteDetailsPageViewModel>(typeof(ViewModels.Sites.EditSiteDetailsPage.EditSiteDetailsPageViewModel));
            // Three views, SitesPage, NewSitesListPage and MySites, share SitesPageViewModel, so
            // the sites list behaviour lives in one view model.
            containerRegistryWrapper.RegisterForNavigation<SitesPage, ViewModels.Sites.SitesPage.SitesPageViewModel>(typeof(ViewModels.Sites.SitesPage.SitesPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewSitesListPage, ViewModels.Sites.SitesPage.SitesPageViewModel>(typeof(ViewModels.Sites.SitesPage.SitesPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<MySites, ViewModels.Sites.SitesPage.SitesPageViewModel>(typeof(ViewModels.Sites.SitesPage.SitesPageViewModel));
            containerRegistryWrapper.RegisterForNavigation<ShareSitePage, ViewModels.Sites.ShareSitePageViewModel>(typeof(ViewModels.Sites.ShareSitePageViewModel));
            containerRegistryWrapper.RegisterForNavigation<NewShareSitePage, ViewModels.Sites.ShareSitePageViewModel>(typeof(ViewModels.Sites.ShareSitePageViewModel));
            containerRegistryWrapper.RegisterForNavigation<SiteSharedVerifiedPage, ViewModels.SiteSharedVerifiedViewModel>(typeof(ViewModels.SiteSharedVerifiedViewModel));
            // The pages that handle site sharing come from Views.SiteViews and share
            // HandleSiteSharePageViewModel.
            containerRegistryWrapper.RegisterForNavigation<Views.SiteViews.HandleSiteSharePage, ViewModels.Sites.HandleSiteSharePageViewModel>(typeof(ViewModels.Sites.HandleSiteSharePageViewModel));
            containerRegistryWrapper.RegisterForNavigation<Views.SiteViews.NewHandleSiteSharePage, ViewModels.Sites.HandleSiteSharePageViewModel>(typeof(ViewModels.Sites.HandleSiteSharePageViewModel));

            // temporary Xamarin font picker issue
            // NOTE: This is a meaningless throwaway page to force the application to load the
            // specific page which prevents the bug. This page should be deleted once the internal
            // issue with Xamarin Forms has been fixed.
            containerRegistryWrapper.RegisterForNavigation<iOS18Workaround, ViewModels.iOS18WorkaroundPageViewModel>(typeof(ViewModels.iOS18WorkaroundPageViewModel));
        }

        /// <summary>
        ///     Registers the dialogs in the Veldafen application.
        /// </summary>
        public static void RegisterDialogs(IContainerRegistryWrapper containerRegistryWrapper)
        {
            // Dialogs go through RegisterDialog rather than RegisterForNavigation, which keeps
            // them apart from the pages above. Each dialog has its own view model, and none of
            // them comes in an old and new pair.
            containerRegistryWrapper.RegisterDialog<UnsavedChangesDialog, ViewModels.Dialogs.UnsavedChangesDialogViewModel>(typeof(ViewModels.Dialogs.UnsavedChangesDialogViewModel));
            containerRegistryWrapper.RegisterDialog<IsControllerReadyDialog, ViewModels.Dialogs.IsControllerReadyDialogViewModel>(typeof(ViewModels.Dialogs.IsControllerReadyDialogViewModel));
            containerRegistryWrapper.RegisterDialog<ChangeSiteDialog, ViewModels.Dialogs.ChangeSiteDialogViewModel>(typeof(ViewModels.Dialogs.ChangeSiteDialogViewModel));
            containerRegistryWrapper.RegisterDialog<SideMenuDialog, ViewModels.Dialogs.SideMenuDialogViewModel>(typeof(ViewModels.Dialogs.SideMenuDialogViewModel));
        }
    }
}
