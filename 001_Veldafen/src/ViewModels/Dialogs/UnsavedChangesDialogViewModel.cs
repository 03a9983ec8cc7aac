/*
 * Backs a two-button Prism dialog that closes with a Leave Without Saving boolean: true when
 * changes are discarded, false when the user stays.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Veldafen.ViewModels.Dialogs
{
    public class UnsavedChangesDialogViewModel : BindableBase, IDialogAware
    {
        public event Action<IDialogParameters> RequestClose;
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand DiscardChangesCommand { get; }

        public UnsavedChangesDialogViewModel()
        {
            CancelCommand = new DelegateCommand(DoNotLeaveWithoutSaving);
            DiscardChangesCommand = new DelegateCommand(LeaveWithoutSaving);
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        public void OnDialogClosed()
        {
        }
        
        private void DoNotLeaveWithoutSaving()
        {
            var parameters = new DialogParameters
            {
                { "Leave Without Saving", false}
            };

            // With no listener attached, the close request does nothing.
            RequestClose?.Invoke(parameters);
        }
        
        private void LeaveWithoutSaving()
        {
            var parameters = new DialogParameters
            {
                { "Leave Without Saving", true }
            };

            // True tells the caller to leave and drop the unsaved changes.
            RequestClose?.Invoke(parameters);
        }
    }
}
