/*
 * Holds app-wide static state that any code can read or overwrite: the event aggregator, display
 * toggles, light state, a discovery counter, the system type and a dictionary keyed by controller
 * IP. Initialize resets every field to its default. VeldafenSystemTypeService overwrites
 * VeldafenSystemType each time it recomputes it.
 */
using System.Collections.Generic;
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public static class Globals
    {
        public static IEventAggregator GlobalEventAggregator;
        public static bool HasColorController;
        public static bool ShouldShowIntensityOnGroupCard;
        public static bool AtLeastOneLightOn;
		public static int VeldafenServicesDiscovered;
        public static VeldafenSystemType VeldafenSystemType;
        /// <summary>
        /// Stays null until Initialize runs, so Initialize must be called before any code reads or
        /// adds entries.
        /// </summary>
        public static Dictionary<string, bool> ControllerIpThemeRestrictionSettingDict;

        /// <summary>
        /// Restores the defaults: a Veldafen Two system, no services discovered and all lights off.
        /// </summary>
        public static void Initialize()
        {
            GlobalEventAggregator = null;
            HasColorController = true;
            ShouldShowIntensityOnGroupCard = true;
            AtLeastOneLightOn = false;
			VeldafenServicesDiscovered = 0;
            VeldafenSystemType = VeldafenSystemType.VeldafenTwo;
            ControllerIpThemeRestrictionSettingDict = new Dictionary<string, bool>();
        }
    }
}
