/*
 * Turns every known controller's lights on or off in one sweep. Both entry points follow the same
 * order. They set every stored group's intensity (75 for on, 0 for off) and resave the groups,
 * ping controllers that are not responding, and send the light command in parallel to each
 * controller marked responding. They then alert the user about any that failed and set the master
 * power switch. Controllers whose command throws are collected in a list and marked not
 * responding, so the alert can name them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Services.Data;
using Veldafen.Services.Data.Controller;

namespace Veldafen.Services.CommandHandlers
{
    public class TurnOnOffAllLightsCommandHandler : ITurnOnOffAllLightsCommandHandler
    {
        private readonly IControllerCommAndData _controllerCommAndData;
        private readonly ISessionData _sessionData;
        private readonly IControllerCommunicationService _controllerCommunicationService;

        public TurnOnOffAllLightsCommandHandler( IControllerCommAndData controllerCommAndData,
                                                 ISessionData sessionData,
                                                 IControllerCommunicationService controllerCommunicationService )
        {
            _controllerCommAndData = controllerCommAndData;
            _sessionData = sessionData;
            _controllerCommunicationService = controllerCommunicationService;
        }

        public async Task IlluminateAllLightsOnAllControllers()
        {
            // Collects only controllers whose command threw; it is handed to the alert step at the
            // end.
            var unreachableControllers = new List<VeldafenController>();

            // Group intensities are stored before any controller is contacted, so they change even
            // if no controller is then reached.
            await SetAllGroupIntensitiesTo( 75 );

            // This runs before the send step, which skips any controller whose IsResponding is
            // false.
            await _controllerCommAndData.PingNonRespondingControllersAsync();
            await IlluminateLightsForRespondingControllers( unreachableControllers );

            AlertUserOfAnyErrorsAndTurnOnMasterPowerSwitch( unreachableControllers );
        }

        public async Task TurnOffAllLightsOnAllControllers()
        {
            var unreachableControllers = new List<VeldafenController>();

            await SetAllGroupIntensitiesTo( 0 );

            await _controllerCommAndData.PingNonRespondingControllersAsync();
            await TurnOffLightsForRespondingControllers( unreachableControllers );

            AlertUserOfAnyErrorsAndTurnOffMasterPowerSwitch( unreachableControllers );
        }

        private async Task SetAllGroupIntensitiesTo( int intensity )
        {
            // Indices are pushed in rising order, so the stack yields them highest first, and
            // removing from the end keeps lower indices valid. Example: nulls at 1 and 3 push 1
            // then 3, and removing 3 first leaves index 1 still on its null.
            var nullGroupsIndexes = new Stack<int>();

            // With no group list, ?. makes Count null, and comparing an int with null is false, so
            // the loop is skipped.
            for ( int groupIndex = 0;
                  groupIndex < _sessionData.ControllerGroups?.Count;
                  groupIndex++ )
            {
                var group = _sessionData.ControllerGroups[ groupIndex ];

                if ( group is null )
                    nullGroupsIndexes.Push( groupIndex );
                else
                    group.Intensity = intensity;
            }

            // Purge the null groups
            foreach ( var indexToDelete in nullGroupsIndexes )
                _sessionData.ControllerGroups?.RemoveAt( indexToDelete );

            // The resave runs even when there are no groups or no nulls were removed.
            await _sessionData.ResaveGroupsToSecureStorage();
        }

        private async Task IlluminateLightsForRespondingControllers( ICollection<VeldafenController> unreachableControllers )
        {
            if ( _controllerCommAndData.ControllersFound != null )
            {
                // Each controller gets its own task and all are awaited together, so one slow
                // controller delays the alert but not the other controllers' commands.
                await Task.WhenAll(
                        _controllerCommAndData.ControllersFound.Select(
                                async controller =>
                                {
                                    if ( controller is null )
                                        return;

                                    try
                                    {
                                        // Controllers that are not responding are skipped and are
                                        // not added to the unreachable list.
                                        if ( controller.IsResponding )
                                            await _controllerCommunicationService.IlluminateAllLights( controller );
                                    }
                                    catch ( Exception )
                                    {
                                        unreachableControllers.Add( controller );
                                        controller.IsResponding = false;
                                    }
                                } ) );
            }
            else
            {
                // Something didn't work, so nothing was found. Let's initialize the list so it is not a nullptr when iterating in the UI
                _controllerCommAndData.ControllersFound = new ConcurrentBag<VeldafenController>();
            }
        }

        /// <summary>
        /// Mirrors the illuminate step and differs only in calling TurnOffAllLights.
        /// </summary>
        private async Task TurnOffLightsForRespondingControllers( ICollection<VeldafenController> unreachableControllers )
        {
            if ( _controllerCommAndData.ControllersFound != null )
            {
                await Task.WhenAll(
                        _controllerCommAndData.ControllersFound.Select(
                                async controller =>
                                {
                                    if ( controller is null )
                                        return;

                                    try
                                    {
                                        if ( controller.IsResponding )
                                            await _controllerCommunicationService.TurnOffAllLights( controller );
                                    }
                                    catch ( Exception )
                                    {
                                        unreachableControllers.Add( controller );
                                        controller.IsResponding = false;
                                    }
                                } ) );
            }
            else
            {
                // Something didn't work, so nothing was found. Let's initialize the list so it is not a nullptr when iterating in the UI
                _controllerCommAndData.ControllersFound = new ConcurrentBag<VeldafenController>();
            }
        }

        /// <summary>
        /// Exceptions from the alert or the switch update are swallowed, and if the alert throws,
        /// the master switch is left unchanged.
        /// </summary>
        private void AlertUserOfAnyErrorsAndTurnOnMasterPowerSwitch( List<VeldafenController> unreachableControllers )
        {
            try
            {
                _controllerCommAndData.AlertUserOfPossibleCommunicationErrors( unreachableControllers );
                _controllerCommAndData.SetMasterPowerSwitchState( true );
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// Like the turn-on variant but sets the master switch off; it is still set off when some
        /// controllers failed.
        /// </summary>
        private void AlertUserOfAnyErrorsAndTurnOffMasterPowerSwitch( List<VeldafenController> unreachableControllers )
        {
            try
            {
                _controllerCommAndData.AlertUserOfPossibleCommunicationErrors( unreachableControllers );
                _controllerCommAndData.SetMasterPowerSwitchState( false );
            }
            catch ( Exception )
            {
            }
        }
    }
}
