/*
 * Backs a two-button Prism dialog that closes with a Verify Controller boolean: true when the user
 * asks for a verification code, false on cancel.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Veldafen.ViewModels.Dialogs
{
    public class IsControllerReadyDialogViewModel : BindableBase, IDialogAware
    {
        public event Action<IDialogParameters> RequestClose;
        
        public DelegateCommand CancelGetVerificationCodeCommand { get; }
        public DelegateCommand GetVerificationCodeCommand { get; }
        
        public IsControllerReadyDialogViewModel()
        {
            CancelGetVerificationCodeCommand = new DelegateCommand(CancelGetVerificationCode);
            GetVerificationCodeCommand = new DelegateCommand(GetVerificationCode);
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

        private void CancelGetVerificationCode()
        {
            var parameters = new DialogParameters
            {
                { "Verify Controller", false}
            };

            // The caller reads the Verify Controller key; with no listener attached, the close
            // does nothing.
            RequestClose?.Invoke(parameters);
        }
        
        private void GetVerificationCode()
        {
            var parameters = new DialogParameters
            {
                { "Verify Controller", true}
            };

            // True tells the caller to go on and get the verification code.
            RequestClose?.Invoke(parameters);
        }
    }
}
