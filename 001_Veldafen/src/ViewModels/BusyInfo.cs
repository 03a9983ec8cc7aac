/*
 * Plain holder pairing a busy flag with the message to show.
 */
namespace Veldafen.ViewModels
{
    public class BusyInfo
    {
        #region Variables
        public string BusyMessage;
        public bool IsBusy;
        #endregion
    }
}
