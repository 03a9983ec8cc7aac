/*
 * Sets up the app's dependency-injection container and starts crash and analytics reporting.
 * RegisterSingletons maps interfaces to implementations with one of two lifetimes: one shared
 * instance for the whole container, or a new instance on every resolve. RegisterInstances adds
 * objects that already exist, mostly the static `Current` instances of the cross-platform plugins.
 * InitializeDependenciesRequiredOnAppInit must run after registration; it resolves selected
 * singletons up front so they exist before anything else asks for them. OnStart starts App Center
 * analytics and crash reporting once the base Prism start-up has run.
 */
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Xamarin.Forms.Xaml;
using Veldafen.Services;
using Veldafen.Services.ControllerCommunication;
using Veldafen.Services.Data;
using Veldafen.Services.Data.Color;
using Veldafen.Services.Connectivity;
using Veldafen.Services.Discovery;
using Veldafen.Services.Database;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Veldafen.Services.HunterSso;
using Veldafen.Services.Email;
using Veldafen.Services.Errors;
using Veldafen.Helpers;
using Veldafen.Services.Browser;
using Veldafen.Services.Factories.Interfaces;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Veldafen.Services.Factories;
using Veldafen.Services.Analytics;
using Veldafen.Site.Theme;
using Veldafen.ViewModels.ThemeDetailsPage.ActionFactory;
using Veldafen.Services.Schedule;
using Veldafen.Services.FirmwareUpdate;
using Amazon.S3;
using Veldafen.Services.Data.Controller;
using Plugin.Messaging;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Connectivity.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Veldafen.Site.Sync;
using Veldafen.Site.Saver;
using Veldafen.Site.Loader;
using Veldafen.Services.EventHandlers;
using Amazon;
using Veldafen.Services.CommandHandlers;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.State;
using Veldafen.Services.State.Interfaces;
using Veldafen.Site.Sharing.Handler;
using Veldafen.Site.Sharing.Loader;
using Veldafen.Site.Sharing.Detector;
using Veldafen.Site.Sharer;
using Veldafen.Site.Sync.CloudControllerCommands.Checksum;
using Veldafen.ViewModels.Sites.SitesPage.Actions.Factory;
using Veldafen.Site.Sync.SyncAnalytics;
using Veldafen.Site.Sync.CloudControllerCommands.ThemeContent;
using Veldafen.Services.Aws.WebSocket;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Aws.Lambdas.SecureMqttPublish;
using Veldafen.Services.Aws;
using Veldafen.Site.Sync.CloudControllerCommands.ThemeList;
using Amazon.Runtime;
using Veldafen.Services.Data.AuthenticationData;
using Veldafen.ViewModels.Controller.ControllerPage.Discovery;
using Veldafen.ViewModels.Controller.ControllerPage.Cloud;
using Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.SetController;
using Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.DeleteController;
using Veldafen.ViewModels.Controller.ControllerDetailPage.Actions.SetupControllerDetailPage;
using Prism.Events;
using Veldafen.Services.Aws.Lambdas.GetFeatureFlags;
using Veldafen.Site;
using Veldafen.Site.ControllerCommunication.Common.SendExpectRecCommand;
using Veldafen.Site.Sync.CloudControllerCommands;
using Veldafen.Site.ControllerCommunications.Cloud;
using Veldafen.Site.ControllerCommunication;
using Veldafen.Site.Sync.CloudControllerCommands.AllControllerCommands;
using Veldafen.Site.Sync.CloudControllerCommands.AllControllersBuilder;
using Veldafen.Site.Sync.CloudControllerCommands.ThemeList.Factory;
using Veldafen.Site.CurrentSite;
using Veldafen.Site.CurrentSite.Interfaces;
using Veldafen.Site.Favorites.FavoritesFromPhoneLoader;
using Veldafen.Site.Favorites;
using Veldafen.Site.Favorites.FavoritesSettingsSaver;
using Veldafen.Site.Deleter;
using Veldafen.Site.SiteControllersLoader;
using Veldafen.Site.ControllerDeleter;
using Veldafen.Site.ControllerSetter;
using Veldafen.Site.Address;
using Veldafen.Site.Sharing;
using Veldafen.Site.Images;
using Veldafen.Site.Renamer;
using Veldafen.ViewModels.Sites.EditSiteDetailsPage.ButtonActions;
using Veldafen.ViewModels.Sites.EditSiteDetailsPage.ButtonActions.Factory;
using Veldafen.ViewModels.Sites.SitesPage.Actions;
using Veldafen.ViewModels.ThemeDetailsPage;
using Veldafen.ViewModels.Sites.HandleSiteSharePage.Actions;
using Veldafen.ViewModels.Sites.HandleSiteSharePage.Actions.Factory;
using Veldafen.Site.Sync.CloudControllerCommands.AllControllerCommands.ThemeDeleteCommand;
using Veldafen.ViewModels.Sites.HandleSiteSharePage;
using Veldafen.Services.WrappedServices.Interfaces;
using Veldafen.Services.WrappedServices;
using Veldafen.Services.Firmware.SoftwareUpdate;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace Veldafen
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// `RegisterSingleton` makes the container build one instance, lazily on its first resolve,
        /// and return that same object on every later resolve. `Register` makes the container build
        /// a new instance on every resolve. Because creation is lazy, the order of these lines does
        /// not set the order in which objects are built. A singleton that depends on a transient
        /// service gets one transient instance when the singleton is built and keeps it for the
        /// singleton's whole life.
        /// </summary>
        public static void RegisterSingletons(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IEmailService, EmailService>();
            containerRegistry.RegisterSingleton<IVeldafenHttpUtilities, VeldafenHttpUtilities>();
			// Both types are written with their full names because the
			// `Veldafen.Services.ControllerCommunication.Service` namespace is not among this
			// file's `using` directives.
			containerRegistry.RegisterSingleton<Veldafen.Services.ControllerCommunication.Service.IControllerCommunicationService, Veldafen.Services.ControllerCommunication.Service.ControllerCommunicationService>();
			// Session data is a singleton, so every consumer that asks for `ISessionData` receives
			// the same object and sees the same values.
			containerRegistry.RegisterSingleton<ISessionData, SessionData>();
            containerRegistry.RegisterSingleton<IColorData, ColorData>();
			containerRegistry.RegisterSingleton<IVeldafenConnectivityService, VeldafenConnectivityService>();
            containerRegistry.RegisterSingleton<IPermissionUtils, PermissionUtils>();
            containerRegistry.RegisterSingleton<IZeroConfInstanceService, ZeroConfInstanceService>();
			containerRegistry.RegisterSingleton<IZeroConfService, ZeroConfService>();
			// The repository and the SQLite connection wrapper on the next line are singletons, so
			// every consumer works through one shared connection wrapper.
			containerRegistry.RegisterSingleton<IVeldafenRepository, VeldafenRepository>();
			containerRegistry.RegisterSingleton<ISQLiteAsyncConnectionWrapper, SQLiteAsyncConnectionWrapper>();
			containerRegistry.RegisterSingleton<IVeldafenSystemTypeService, VeldafenSystemTypeService>();
			containerRegistry.RegisterSingleton<IHunterSsoService, HunterSsoService>();
			containerRegistry.RegisterSingleton<IClientFactory, ClientFactory>();
            // The secure-storage abstraction from Xamarin.Essentials is satisfied by
            // `SecureStorageNonStaticWrapper`, which lets consumers take it as a constructor
            // dependency.
            containerRegistry.RegisterSingleton<ISecureStorage, SecureStorageNonStaticWrapper>();
            // The error handler and the browser service on the next line are transient, so each
            // consumer gets its own instance. The `IBrowser` they may depend on is a singleton, so
            // all of those instances share one browser implementation.
            containerRegistry.Register<IErrorHandler, ErrorHandler>();
            containerRegistry.Register<IBrowserService, BrowserService>();
            containerRegistry.RegisterSingleton<IBrowser, BrowserImplementation>();
            containerRegistry.RegisterSingleton<IAppSettings, AppSettings>();
            containerRegistry.RegisterSingleton<ISetupWizard, SetupWizard>();
            containerRegistry.RegisterSingleton<IControllerUtilities, ControllerUtilities>();
            containerRegistry.RegisterSingleton<IDeviceInfoService, DeviceInfoService>();
            containerRegistry.RegisterSingleton<ILoadingSpinnerFactory, LoadingSpinnerFactory>();
            containerRegistry.RegisterSingleton<IControllerLoadingStrategyFactory, ControllerLoadingStrategyFactory>();
            // These two handlers are registered by their concrete class rather than by an
            // interface, so consumers must ask for the class itself.
            // InitializeDependenciesRequiredOnAppInit resolves both of them this way.
            containerRegistry.RegisterSingleton<MasterPowerButtonHandler>();
            containerRegistry.RegisterSingleton<DuplicateControllerHandler>();
            containerRegistry.RegisterSingleton<ICommandHandlerUtilities, CommandHandlerUtilities>();
            containerRegistry.RegisterSingleton<ITurnOnOffAllLightsCommandHandler, TurnOnOffAllLightsCommandHandler>();
            containerRegistry.RegisterSingleton<IThemeCommandHandler, ThemeCommandHandler>();
            containerRegistry.RegisterSingleton<IGroupCommandHandler, GroupCommandHandler>();
            containerRegistry.RegisterSingleton<IWiFiConnectionStateService, WiFiConnectionStateService>();
            containerRegistry.RegisterSingleton<IAzureAnalyticsWrapper, AzureAnalyticsWrapper>();
			containerRegistry.RegisterSingleton<IAnalyticsService, AnalyticsService>();
            // The diagnostics wrapper and the theme factories and schedule helper that follow are
            // transient, so each resolve returns a fresh object with no state carried over from
            // earlier uses.
            containerRegistry.Register<IDiagnosticsWrapper, DiagnosticsWrapper>();
            containerRegistry.Register<IThemeViewModelFactory, ThemeViewModelFactory>();
            containerRegistry.Register<IThemeDetailsActionFactory, ThemeDetailsActionFactory>();
            containerRegistry.Register<IPopulateUnusedSchedules, PopulateUnusedSchedules>();
            containerRegistry.RegisterSingleton<IVeldafenFirmwareUpdateService, VeldafenFirmwareUpdateService>();
            // `IFirmware` is named in full for the same reason as the communication service above:
            // its `Service` namespace is not imported. It is transient, so each consumer gets its
            // own instance.
            containerRegistry.Register<Veldafen.Services.ControllerCommunication.Service.IFirmware, Veldafen.Services.ControllerCommunication.Service.Firmware>();
			containerRegistry.RegisterSingleton<IControllerCommAndData, ControllerCommAndData>();
            // The controller-detail page actions and the two discovery services that follow are
            // transient, so each resolve starts from a newly built object.
            containerRegistry.Register<ISetupControllerDetailPageData, SetupControllerDetailPageData>();
            containerRegistry.Register<ISetControllerPageAction, SetControllerPageAction>();
            containerRegistry.Register<IDeleteControllerPageAction, DeleteControllerPageAction>();
            containerRegistry.Register<IControllerDiscovery, ControllerDiscovery>();
            containerRegistry.Register<ICloudControllerDiscovery, CloudControllerDiscovery>();
			// Authentication data and the AWS wrappers, services and factories down to the
			// feature-flag service are singletons, so all consumers share one client wrapper of
			// each kind.
			containerRegistry.RegisterSingleton<IAuthenticationData, AuthenticationData>();
            containerRegistry.RegisterSingleton<IMqttWebSocketClientWrapper, MqttWebSocketClientWrapper>();
            containerRegistry.RegisterSingleton<IMqttClientWrapper, MqttClientWrapper>();
            containerRegistry.RegisterSingleton<IAmazonCognitoIdentityClientWrapper, AmazonCognitoIdentityClientWrapper>();
            containerRegistry.RegisterSingleton<IAmazonLambdaClientWrapper, AmazonLambdaClientWrapper>();
            containerRegistry.RegisterSingleton<IAwsCognitoService, AwsCognitoService>();
            containerRegistry.RegisterSingleton<IAwsLambdaService, AwsLambdaService>();
			containerRegistry.RegisterSingleton<IAwsLogoutOrchestrator, AwsLogoutOrchestrator>();
            containerRegistry.RegisterSingleton<IAmazonLambdaClientFactory, AmazonLambdaClientFactory>();
            containerRegistry.RegisterSingleton<ISecureMqttPublish, SecureMqttPublish>();
            containerRegistry.RegisterSingleton<IGetFeatureFlags, GetFeatureFlags>();
            // `ILocalSiteSyncCacheService` is served by `LocalSiteSyncCacheSettings`. It and the
            // checksum, theme and communication commands that follow are transient.
            containerRegistry.Register<ILocalSiteSyncCacheService, LocalSiteSyncCacheSettings>();
            containerRegistry.Register<IGetThemeChecksumsCommand, GetThemeChecksumsCommand>();
            containerRegistry.Register<IChecksumCommandHandler, ChecksumCommandHandler>();
            containerRegistry.Register<IGetAllChecksumsCommand, GetAllChecksumsCommand>();
            containerRegistry.Register<ICloudControllerCommunication, CloudControllerCommunication>();
            containerRegistry.Register<IPublishControllersSyncedStatusToAnalytics, PublishControllersSyncedStatusToAnalytics>();
            containerRegistry.Register<IThemeSetCommand, ThemeSetCommand>();
            containerRegistry.Register<IThemeListAddCommand, ThemeListAddCommand>();
            containerRegistry.Register<IThemeClearCommand, ThemeClearCommand>();
            containerRegistry.Register<IThemeListDeleteCommand, ThemeListDeleteCommand>();
            // The site saver, loader, sharer, renamer, deleter and controller loaders and setters
            // are transient; each resolve builds a new one.
            containerRegistry.Register<ISiteSaver, SiteSaver>();
            containerRegistry.Register<ISitesLoader, SitesLoader>();
            containerRegistry.Register<ISiteSharer, SiteSharer>();
            containerRegistry.Register<ISiteRenamer, SiteRenamer>();
            containerRegistry.Register<ISiteDeleter, SiteDeleter>();
            containerRegistry.Register<ISiteControllersLoader, SiteControllersLoader>();
            containerRegistry.Register<IControllerDeleter, ControllerDeleter>();
            containerRegistry.Register<IControllerSetter, ControllerSetter>();
            containerRegistry.Register<IImageDataRepo, ImageDataRepo>();
            // `FavoritesRepo` is a singleton while the favorites loader and settings saver below
            // it are transient. Each new loader or saver therefore works against the same shared
            // repository. The current-site and site-share groups below follow the same split
            // between a shared repo and transient helpers.
            containerRegistry.RegisterSingleton<IFavoritesRepo, FavoritesRepo>();
            containerRegistry.Register<IFavoritesFromPhoneLoader, FavoritesFromPhoneLoader>();
            containerRegistry.Register<IFavoritesSettingsSaver, FavoritesSettingsSaver>();
            containerRegistry.RegisterSingleton<ICurrentSiteRepo, CurrentSiteRepo>();
            containerRegistry.Register<ICurrentSiteSettingSaver, CurrentSiteSettingSaver>();
            containerRegistry.Register<ICurrentSiteCloudSaver, CurrentSiteCloudSaver>();
            containerRegistry.Register<ICurrentSiteLoader, CurrentSiteLoader>();
            containerRegistry.Register<ICurrentSiteDeleter, CurrentSiteDeleter>();
            containerRegistry.Register<ISitesPageActionFactory, SitesPageActionFactory>();
            // The action classes here are registered by concrete type with a transient lifetime,
            // so every resolve of, say, `SaveCurrentSiteAndSetAsActive` returns a new action
            // object.
            containerRegistry.Register<SaveCurrentSiteAndNavToShareSitePage>();
            containerRegistry.Register<SaveCurrentSiteAndNavBasedOnControllerCount>();
            containerRegistry.Register<SaveCurrentSiteAndNavToEditSiteName>();
            containerRegistry.Register<SaveCurrentSiteAndSetAsActive>();
            containerRegistry.Register<OnSitesPageAppearing>();
            containerRegistry.Register<IEditSiteDetailsPageActionFactory, EditSiteDetailsPageActionFactory>();
            containerRegistry.Register<ISiteAddressRepo, SiteAddressRepo>();
            // The rename and delete actions are also transient concrete registrations and are
            // resolved by their class names.
            containerRegistry.Register<RenameAndGoBack>();
            containerRegistry.Register<DeleteAndGoBack>();
            containerRegistry.RegisterSingleton<ISiteShareRepo, SiteShareRepo>();
            containerRegistry.Register<ISiteShareLoader, SiteShareLoader>();
            containerRegistry.Register<ISiteShareInvitationHandler, SiteShareInvitationHandler>();
            containerRegistry.Register<IHandleSiteShareActionFactory, HandleSiteShareActionFactory>();
            // The three site-share actions (load, accept, deny) are transient concrete types, so
            // each resolve gets a new action.
            containerRegistry.Register<LoadSiteShareDataAction>();
            containerRegistry.Register<AcceptSiteShareAction>();
            containerRegistry.Register<DenySiteShareAction>();
            containerRegistry.Register<ISiteShareInvitationDetector, SiteShareInvitationDetector>();
            // The wrappers, endpoints and firmware-packaging services from here on are mostly
            // singletons and are shared app-wide.
            containerRegistry.RegisterSingleton<IDialogServiceWrapper, DialogServiceWrapper>();
            containerRegistry.RegisterSingleton<ITaskWrapper, TaskWrapper>();
            containerRegistry.RegisterSingleton<IEradicateRemoteCommand, EradicateRemoteCommand>();
            containerRegistry.RegisterSingleton<ICloudEndpoints, CloudEndpoints>();
            containerRegistry.RegisterSingleton<ISiteShareSender, SiteShareSender>();
            containerRegistry.RegisterSingleton<Veldafen.Services.WrappedServices.Interfaces.IFile, Veldafen.Services.WrappedServices.File>();
            containerRegistry.RegisterSingleton<ISoftwarePackageManager, SoftwarePackageManager>();
            containerRegistry.RegisterSingleton<IFirmwarePackageValidationService, FirmwarePackageValidationService>();
            containerRegistry.RegisterSingleton<IFirmwarePackageStorageService, FirmwarePackageStorageService>();
            containerRegistry.RegisterSingleton<IFirmwarePackageHandlerFactory, FirmwarePackageHandlerFactory>();
            containerRegistry.RegisterSingleton<ISoftwareUpdatePackagingService, SoftwareUpdatePackagingService>();
            containerRegistry.RegisterSingleton<ISameNetworkCommunications, SameNetworkCommunications>();
            // Terminal radio communication is transient even though its neighbours are singletons.
            // Every singleton that depends on it is handed its own instance, which it keeps for
            // its lifetime.
            containerRegistry.Register<ITerminalRadioCommunications, TerminalRadioCommunications>();
            containerRegistry.RegisterSingleton<IGatewayRadioCommunications, GatewayRadioCommunications>();
            containerRegistry.RegisterSingleton<ISoftwareUpdateCommunication, SoftwareUpdateCommunication>();
            containerRegistry.RegisterSingleton<IFirmwareUpdatePanel, FirmwareUpdatePanel>();
            containerRegistry.RegisterSingleton<IFirmwareUpdateGateway, FirmwareUpdateGateway>();
            containerRegistry.RegisterSingleton<IFirmwareUpdateTerminal, FirmwareUpdateTerminal>();
            containerRegistry.RegisterSingleton<IFirmwareWiFiModuleCommunication, FirmwareWiFiModuleCommunication>();
            containerRegistry.RegisterSingleton<ICurrentFirmwareDownloadService, CurrentFirmwareDownloadService>();
            containerRegistry.RegisterSingleton<IAllRadioCommunications, AllRadioCommunications>();
            containerRegistry.RegisterSingleton<ISoftwareUpdateService, SoftwareUpdateService>();
            // The send-and-expect command is transient, so each consumer gets a separate command
            // object.
            containerRegistry.Register<ISendExpectRecCommand, SendExpectRecCommand>();
            // The cloud topic, MQTT and all-controller command services through the end of the
            // method are singletons, so each one is built once on first resolve.
            containerRegistry.RegisterSingleton<ICloudTopicNameGeneration, CloudTopicNameGeneration>();
            containerRegistry.RegisterSingleton<IIoTPublisher, IoTPublisher>();
            containerRegistry.RegisterSingleton<ICloudControllerCommunication, CloudControllerCommunication>();
            containerRegistry.RegisterSingleton<ISendMqttMessageCommand, SendMqttMessageCommand>();
            containerRegistry.RegisterSingleton<IAllControllersCommand, AllControllersCommand>();
            containerRegistry.RegisterSingleton<ILocalSiteService, LocalSiteService>();
            containerRegistry.RegisterSingleton<IReceiveMqttMessageCommand, ReceiveMqttMessageCommand>();
            containerRegistry.RegisterSingleton<ICloudControllerClientFactory, CloudControllerClientFactory>();
            containerRegistry.RegisterSingleton<IAllControllersBuilder, AllControllersBuilder>();
            containerRegistry.RegisterSingleton<IThemeListFactory, ThemeListFactory>();
            containerRegistry.RegisterSingleton<ISendCloudRequestCommand, SendCloudRequestCommand>();
            containerRegistry.RegisterSingleton<IGetThemeListCommand, GetThemeListCommand>();
            containerRegistry.RegisterSingleton<IThemeDeleteFactory, ThemeDeleteFactory>();
            containerRegistry.RegisterSingleton<IThemeDeleteCommand, ThemeDeleteCommand>();
		}

		/// <summary>
		/// Requires the registrations above to be in place, because resolving an interface that was
		/// never mapped fails. Each `Resolve` below throws away its return value; the call is made
		/// only so the container builds the object now. Every type resolved here is registered as a
		/// singleton, so the instance built now is the one later consumers receive. Under a
		/// transient registration, the object built here would simply be discarded.
		/// </summary>
		public static void InitializeDependenciesRequiredOnAppInit(IContainerProvider containerProvider)
		{
            // Runs before any resolution, so the static `Globals` setup is complete before the
            // objects built below exist.
            Globals.Initialize();
            // Stores the container's event aggregator in a static field. Code that is not built by
            // the container can then publish to, and subscribe on, the same aggregator the
            // container hands out.
            Globals.GlobalEventAggregator = containerProvider.Resolve<IEventAggregator>();
            // These singletons are built here at start-up rather than on first demand, so whatever
            // their constructors set up is already active before any page resolves them.
            containerProvider.Resolve<ISessionData>();
            containerProvider.Resolve<IAnalyticsService>();
            containerProvider.Resolve<IVeldafenConnectivityService>();
            containerProvider.Resolve<IVeldafenSystemTypeService>();
            containerProvider.Resolve<IVeldafenFirmwareUpdateService>();
            containerProvider.Resolve<IAwsLogoutOrchestrator>();
            // The two handlers are resolved by concrete type, matching how they are registered in
            // RegisterSingletons.
            containerProvider.Resolve<MasterPowerButtonHandler>();
            containerProvider.Resolve<DuplicateControllerHandler>();
		}

        /// <summary>
        /// Registers objects that already exist. The container returns exactly these instances and
        /// never constructs replacements.
        /// </summary>
        private static void RegisterInstances(IContainerRegistry containerRegistry)
        {
            // Each plugin exposes a static `Current` instance; registering it lets consumers
            // receive that same object through their constructors.
            containerRegistry.RegisterInstance<IConnectivity>(CrossConnectivity.Current);
            containerRegistry.RegisterInstance<IEmailTask>(CrossMessaging.Current.EmailMessenger);
            containerRegistry.RegisterInstance<IPermissions>(CrossPermissions.Current);
            containerRegistry.RegisterInstance<ISettings>(CrossSettings.Current);
            // The S3 client is created once, here at registration time, for the US East 1 region,
            // and that single client is returned on every resolve of `IAmazonS3`.
            containerRegistry.RegisterInstance<IAmazonS3>(new AmazonS3Client((AWSCredentials)null, RegionEndpoint.USEast1));

        }

		/// <summary>
		/// Prism start-up work in the base class runs first, and App Center is started after it.
		/// </summary>
		protected override void OnStart()
        {
            base.OnStart();
            // The secret string holds one `platform=secret;` entry per platform, and App Center
            // uses the entry that matches the running platform. Analytics and crash reporting are
            // the only services enabled.
            AppCenter.Start("ios={ios-app-secret};" +
                "android={android-app-secret};",
                   typeof(Analytics), typeof(Crashes));
        }

        /// <summary>
        /// Runs the eager resolution against this application's own container.
        /// </summary>
        private void InitializeVeldafenApplication()
        {
            // `this.Container` is the Prism application's container, and it serves as the
            // `IContainerProvider` the static method needs.
            InitializeDependenciesRequiredOnAppInit(this.Container);         
        }
    }
}
