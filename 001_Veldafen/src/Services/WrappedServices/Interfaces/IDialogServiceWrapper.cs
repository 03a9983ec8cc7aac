/*
 * Wraps Prism's dialog service behind four ShowDialog overloads, covering each combination of
 * optional parameters and optional result callback.
 */
using System;

using Prism.Services.Dialogs;

namespace Veldafen.Services.WrappedServices.Interfaces
{
    public interface IDialogServiceWrapper
    {
        void ShowDialog(string name);

        void ShowDialog(string name, IDialogParameters parameters);

        void ShowDialog(string name, Action<IDialogResult> callback);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }
}
