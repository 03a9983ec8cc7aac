/*
 * Adapts Prism's IContainerRegistry to the IContainerRegistryWrapper interface so pages and
 * dialogs can be registered through an abstraction. Each method hands its type arguments to the
 * matching Prism generic extension method on the registry given to the constructor.
 */
using System;
using Veldafen.DependencyInjection.Interfaces;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Veldafen.DependencyInjection
{
    public class ContainerRegistryWrapper : IContainerRegistryWrapper
    {
        readonly IContainerRegistry _containerRegistry;

        public ContainerRegistryWrapper(IContainerRegistry containerRegistry)
        {
            _containerRegistry = containerRegistry;
        }

        public void RegisterForNavigation<TView>() where TView : Page
        {
            _containerRegistry.RegisterForNavigation<TView>();
        }

        public void RegisterForNavigation<TView, TViewModel>(Type viewModel)
            where TView : Page
            where TViewModel : class
        {
            _containerRegistry.RegisterForNavigation<TView, TViewModel>();
        }

        /// <summary>
        /// Dialog views derive from View rather than Page, and the view model must implement
        /// IDialogAware, as Prism's dialog registration requires.
        /// </summary>
        public void RegisterDialog<TView, TViewModel>(Type viewModel)
            where TView : View
            where TViewModel : class, IDialogAware
        {
            _containerRegistry.RegisterDialog<TView, TViewModel>();
        }
    }
}
