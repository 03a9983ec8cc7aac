// Stand-in for Prism.Forms' application base: builds the container, registers Prism's own services,
// lets the platform and the application register theirs, then starts the application.
using System;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        readonly IContainerExtension _containerExtension;

        protected PrismApplicationBase() : this(null)
        {
        }

        /// <summary>
        /// Order: container and Prism's services, the platform's RegisterTypes, the application's
        /// RegisterTypes, then OnInitialized. A later registration of a type replaces an earlier one.
        /// </summary>
        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            _containerExtension = CreateContainerExtension();
            ViewModelLocator.ViewModelFactory = CreateViewModel;
            RegisterRequiredTypes(_containerExtension);
            platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            NavigationService = _containerExtension.Resolve<INavigationService>();
            OnInitialized();
        }

        public IContainerProvider Container => _containerExtension;

        /// <summary>Navigation from the application's current top page.</summary>
        protected INavigationService NavigationService { get; set; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.Register<INavigationService, PageNavigationService>();
            containerRegistry.RegisterSingleton<IPageDialogService, PageDialogService>();
            containerRegistry.RegisterSingleton<IDeviceService, DeviceService>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();
        }

        /// <summary>A page's view model gets a navigation service bound to that page.</summary>
        object CreateViewModel(object view, Type viewModelType)
        {
            if (view is Page page)
            {
                var navigationService = new PageNavigationService(_containerExtension) { Page = page };
                return _containerExtension.Resolve(viewModelType, (typeof(INavigationService), navigationService));
            }

            return _containerExtension.Resolve(viewModelType);
        }
    }
}
