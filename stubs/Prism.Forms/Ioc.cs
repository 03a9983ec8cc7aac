// Stand-in for Prism's container abstraction (Prism.Ioc): the registry and provider that the
// application registers with and resolves from, the platform initializer hook, and the
// registration of pages and dialogs by name.
using System;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>Lets the platform project add its own registrations.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>Implemented by view models that want to know when their tab is the selected one.</summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry RegisterInstance(Type type, object instance);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);

        /// <summary>Resolves a type, handing the given instances to every dependency of their type.</summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    /// <summary>The container the application builds: both registry and provider.</summary>
    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.Register(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry Register<T>(this IContainerRegistry registry)
        {
            return registry.Register(typeof(T), typeof(T));
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
        {
            return registry.RegisterSingleton(typeof(T), typeof(T));
        }

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
        {
            return registry.RegisterInstance(typeof(T), instance);
        }

        /// <summary>Makes a page reachable by navigation under its type name.</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry) where TView : Page
        {
            ViewModelLocator.Register(typeof(TView), null);
        }

        /// <summary>Makes a page reachable by navigation under its type name, with its view model.</summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry)
            where TView : Page
            where TViewModel : class
        {
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
        }

        /// <summary>Makes a dialog view reachable by the dialog service under its type name.</summary>
        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry registry)
            where TView : View
            where TViewModel : class, IDialogAware
        {
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
        }
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }
}
