/*
 * Passes each ShowDialog overload straight to Prism's IDialogService, so callers depend on
 * IDialogServiceWrapper instead of Prism's service.
 */
using System;
using Veldafen.Services.WrappedServices.Interfaces;
using Prism.Services.Dialogs;

namespace Veldafen.Services.WrappedServices
{
    public class DialogServiceWrapper : IDialogServiceWrapper
    {
        private readonly IDialogService _dialogService;

        public DialogServiceWrapper(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        /// <summary>
        /// No parameters or callback; the name picks the registered dialog.
        /// </summary>
        public void ShowDialog(string name)
        {
            _dialogService.ShowDialog(name);
        }

        public void ShowDialog(string name, IDialogParameters parameters)
        {
            _dialogService.ShowDialog(name, parameters);
        }

        public void ShowDialog(string name, Action<IDialogResult> callback)
        {
            _dialogService.ShowDialog(name, callback);
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            _dialogService.ShowDialog(name, parameters, callback);
        }
    }
}
