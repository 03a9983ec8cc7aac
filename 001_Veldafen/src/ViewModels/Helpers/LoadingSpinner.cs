/*
 * Holds the loading-spinner state: the spinner shows whenever the status text is anything but the
 * empty string.
 */
using Prism.Mvvm;

namespace Veldafen.ViewModels.Helpers
{
    public class LoadingSpinner : BindableBase
    {
        /// <summary>
        /// A single space counts as non-empty, so it shows the spinner with no visible text.
        /// </summary>
        public const string NO_TEXT_LOADING_SPINNER = " ";

        private string _loadingStatusText = string.Empty;

        /// <summary>
        /// Only an exact empty string hides the spinner; a null text still counts as showing.
        /// </summary>
        public bool ShouldShowLoadingSpinner => _loadingStatusText != string.Empty;
        
        public string LoadingStatusText
        {
            get => _loadingStatusText;
            set
            {
                SetProperty(ref _loadingStatusText, value);
                RaisePropertyChanged(nameof(ShouldShowLoadingSpinner));
            }
        }
        
        public void ClearLoadingStatus()
        {
            // Skips the assignment when already empty, which avoids raising
            // ShouldShowLoadingSpinner again for no change.
            if (LoadingStatusText != string.Empty)
            {
                LoadingStatusText = string.Empty;
            }
        }

        public void SetLoadingStatus(string spinnerText)
        {
            LoadingStatusText = spinnerText;
        }
    }
}
