/*
 * Declares the registration calls for navigation pages and dialogs, so code can register views
 * without depending on Prism's IContainerRegistry directly; ContainerRegistryWrapper implements
 * it.
 */
using System;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Veldafen.DependencyInjection.Interfaces
{
    public interface IContainerRegistryWrapper
    {
        void RegisterForNavigation<TView>() where TView : Page;
        void RegisterForNavigation<TView, TViewModel>(Type viewModel) where TView : Page where TViewModel : class;
        void RegisterDialog<TView, TViewModel>(Type viewModel) where TView : View where TViewModel : class, IDialogAware;
    }
}
