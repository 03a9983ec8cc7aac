using System;
using Veldafen.Helpers;
using Veldafen.Services.Errors;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using System.Collections.ObjectModel;

namespace Veldafen.ViewModels.MainPage.WhatsNew
{
    public class NewFeature : BindableBase
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string SvgResourceId { get; set; }
    }

    public class WhatsNewPageViewModel : PageViewModelBase
    {
        public const int
            VERSION =
#if RELEASE
                104;
#else
                104;
#endif

        public static Func<int> GetLastSeenWhatsNewVersion = () => Veldafen.Helpers.Settings.LastSeenWhatsNewVersion;
        public static Action<int> SetLastSeenWhatsNewVersion = updatedWhatsNewVersion =>
            Veldafen.Helpers.Settings.LastSeenWhatsNewVersion = updatedWhatsNewVersion;

        private static bool _shouldShow = false;
        public static bool ShouldShow
        {
            get
            {
                try
                {
                    return GetLastSeenWhatsNewVersion() < VERSION;
                }
                catch (Exception)
                {
                    return false;
                }
            }
         
            set
            {
                _shouldShow = value;
                UpdateLastSeenVersion();
            }
        }
        
        public DelegateCommand OnPageAppearingCommand { get; }

        public ObservableCollection<NewFeature> NewFeaturesList { get; } = new ObservableCollection<NewFeature>
        {
            new NewFeature
            {
                Title = "Program Details",
                Description = "See the theme or groups scheduled to run during your custom schedule",
                SvgResourceId = "Veldafen.Views.Resources.WhatsNewSvgs.schedule_icon.svg"
            },

            new NewFeature
            {
                Title = "Controller Time-Out",
                Description = "Identify controllers that are not responding\n",
                SvgResourceId = "Veldafen.Views.Resources.WhatsNewSvgs.controller_notification_icon.svg"
            },
            new NewFeature
            {
                Title = "Wi-Fi Signal Notification",
                Description = "Get alerted when a controller has low Wi-Fi signal strength",
                SvgResourceId = "Veldafen.Views.Resources.WhatsNewSvgs.low_wifi_notification_icon.svg"
            },
        };
        
        private readonly IErrorHandler _errorHandler;

        public WhatsNewPageViewModel(
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IErrorHandler errorHandler) : base(eventAggregator, navigationService)
        {
            _errorHandler = errorHandler;
            OnPageAppearingCommand = new DelegateCommand(OnPageAppearing);
        }

        private void OnPageAppearing()
        {
            try
            {
                UpdateLastSeenVersion();
            }
            catch (Exception e)
            {
                _errorHandler.TrackAndShowPopUpFor(e);
            }
        }
        
        private static void UpdateLastSeenVersion()
        {
            SetLastSeenWhatsNewVersion(VERSION);
        }
    }
}
