using System.Collections.Concurrent;
using System.Linq;
using Veldafen.Helpers;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Constants;
using Prism.Events;

namespace Veldafen.Services
{
    /// <summary>
    /// Derives the system type from the controllers found and sets the theme and group limits to
    /// match.
    /// </summary>
    public class VeldafenSystemTypeService : IVeldafenSystemTypeService
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        
        public VeldafenSystemTypeService(IEventAggregator eventAggregator, IAppSettings appSettings)
        {
            _eventAggregator = eventAggregator;
            _appSettings = appSettings;
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            _eventAggregator.GetEvent<SetVeldafenSystemTypeEvent>().Subscribe(SetGlobalVeldafenSystemType);
        }

        /// <summary>
        /// A null or empty bag gives VeldafenOne unless cloud access is on.
        /// </summary>
        public void SetGlobalVeldafenSystemType(ConcurrentBag<VeldafenController> controllers)
        {
            bool controllersAreLuxtwo, controllersAreMixed; //controllersAreLxone is logically deduced below
            
            if (controllers == null || controllers.IsEmpty)
            {
                controllersAreLuxtwo = false;
                controllersAreMixed = false;
            }
            else
            {
                // All controllers being Lxtwo gives VeldafenTwo; some being Lxtwo gives Mixed; none
                // gives VeldafenOne.
                controllersAreLuxtwo = controllers.All(c => c.VeldafenControllerType == ControllerType.Lxtwo);
                controllersAreMixed = controllers.Any(c => c.VeldafenControllerType == ControllerType.Lxtwo);
            }

            var analyticsEventData = new AzureAnalyticsData("", null);
            
            // Cloud access on forces VeldafenTwo whatever controller types were found.
            if (_appSettings.IsCloudAccessEnabled() || controllersAreLuxtwo) // If cloud is on, always expect luxtwo system type
            {
                Globals.VeldafenSystemType = VeldafenSystemType.VeldafenTwo;
                analyticsEventData.EventType = "Veldafen Two System Type";
            }
            else
            {
                Globals.VeldafenSystemType = controllersAreMixed ? VeldafenSystemType.VeldafenOneAndTwoMixed : VeldafenSystemType.VeldafenOne;
                analyticsEventData.EventType = controllersAreMixed ? "Veldafen Mixed System Type" : "Veldafen One System Type"; 
            }

            // The limits must be set before VeldafenSystemTypeChangedEvent is published, so
            // subscribers read the new values.
            ConfigureConstantsBySystemType();
            
            _eventAggregator.GetEvent<VeldafenSystemTypeChangedEvent>().Publish(Globals.VeldafenSystemType);
            _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(analyticsEventData);
        }

        /// <summary>
        /// VeldafenTwo allows 40 themes of up to 250 groups; any other type allows 26 themes of up to
        /// 50 groups.
        /// </summary>
        internal static void ConfigureConstantsBySystemType()
        {
            if (Globals.VeldafenSystemType == VeldafenSystemType.VeldafenTwo)
            {
                VeldafenConstants.MaxNumberOfThemes = 40;
                VeldafenConstants.MaxNumberOfGroupsInTheme = 250;
            }
            else
            {
                VeldafenConstants.MaxNumberOfThemes = 26;
                VeldafenConstants.MaxNumberOfGroupsInTheme = 50;
            }
        }
    }
}
