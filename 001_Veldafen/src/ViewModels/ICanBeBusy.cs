/*
 * Lets view models expose a settable busy flag with change notification; the derived interface
 * adds settable busy text.
 */
using System.ComponentModel;

namespace Veldafen.ViewModels
{
    public interface ICanBeBusy
    {
        event PropertyChangedEventHandler PropertyChanged;

        bool IsBusy { get; set; }
    }

    public interface ICanBeBusyWithText : ICanBeBusy
    {
        string IsBusyText { get; set; }
    }
}
