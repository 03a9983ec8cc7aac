// Stand-in for Prism.Unity.Forms: the Prism application over a Unity 5.11 container.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Resolution;

namespace Prism.Unity
{
    /// <summary>The application base the app's App.xaml derives from.</summary>
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication() : this(null)
        {
        }

        protected PrismApplication(IPlatformInitializer platformInitializer) : base(platformInitializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension()
        {
            return new UnityContainerExtension(new UnityContainer());
        }
    }

    /// <summary>Prism's registry and provider over a Unity container.</summary>
    public class UnityContainerExtension : IContainerExtension
    {
        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
        }

        public IUnityContainer Instance { get; }

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.RegisterType(from, to);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterSingleton(from, to);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        public object Resolve(Type type)
        {
            return Instance.Resolve(type);
        }

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            return Instance.Resolve(type, parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray());
        }
    }
}
