/*
 * Controller loading steps for WiFi systems: controllers are read from the local database through
 * IVeldafenRepository and found on the network through IZeroConfService. Non-responsive database
 * entries not added by hand are deleted, and each responsive discovered controller is either saved
 * and added to ControllersFound or, when one with the same IP address is already there, used to
 * refresh that entry's Name and MdnsName. The responsiveness retry and the controllers page are
 * both declined.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Models.EventData;
using Veldafen.Services.Data.Controller;
using Veldafen.Services.Database;
using Veldafen.Services.Discovery;
using Prism.Events;

namespace Veldafen.Services.Strategies.ControllerLoadingStrategies
{
    public class WifiControllerLoadingStrategy : ControllerLoadingStrategy
    {
        private readonly IVeldafenRepository _veldafenRepository;
        private readonly IZeroConfService _zeroConfService;

        public WifiControllerLoadingStrategy(IControllerCommAndData controllerCommAndData, IEventAggregator eventAggregator, IVeldafenRepository veldafenRepository, IZeroConfService zeroConfService) : 
            base(controllerCommAndData, eventAggregator)
        {
            _veldafenRepository = veldafenRepository;
            _zeroConfService = zeroConfService;
        }

        public override async Task<IEnumerable<VeldafenController>> LoadControllersFromDb()
        {
            return await _veldafenRepository.GetAllControllersFromDatabase();
        }

        public override async Task<IEnumerable<VeldafenController>> DiscoverControllers()
        {
            return await _zeroConfService.DiscoverControllersAsync();
        }

        public override async Task HandleNonResponsiveControllersFromDb(IEnumerable<VeldafenController> nonResponsiveControllers)
        {
            // Deletes run concurrently, and manually added controllers stay in the database even
            // while unresponsive.
            await Task.WhenAll(nonResponsiveControllers.Select(
                async controller =>
                {
                    if (!controller.IsManuallyAdded)
                    {
                        await _veldafenRepository.DeleteControllerFromDatabaseAsync(controller);
                    }
                }));
        }

        public override async Task HandleResponsiveDiscoveredControllers(IEnumerable<VeldafenController> responsiveControllers)
        {
            await Task.WhenAll(responsiveControllers.Select(
                async controller =>
                {
                    // Matching is by IpAddress only, so a discovered controller at an address
                    // already loaded is treated as the same one.
                    var loadedController = ControllerCommAndData.ControllersFound.FirstOrDefault(c => c.IpAddress == controller.IpAddress);
                    if (loadedController == null)
                    {
                        // Saved before the duplicate-check event is published and before it joins
                        // ControllersFound.
                        await _veldafenRepository.SaveVeldafenControllerToDatabase(controller);

                        var data = new CheckForDuplicateControllerData
                        {
                            OriginatingMethod = "WifiControllerLoadingStrategy.HandleResponsiveDiscoveredControllers",
                            ControllerList = new ConcurrentBag<VeldafenController>(ControllerCommAndData.ControllersFound),
                            ControllerBeingAdded = controller
                        };
                        EventAggregator.GetEvent<CheckForDuplicateControllerEvent>().Publish(data);

                        ControllerCommAndData.ControllersFound.Add(controller);
                    }
                    else
                    {
                        // Only the name fields are copied; the loaded instance stays in
                        // ControllersFound.
                        loadedController.Name = controller.Name;
                        loadedController.MdnsName = controller.MdnsName;
                    }
                }));
        }

        public override Task<bool> ShouldCheckIfControllersAreResponsiveAgain(IEnumerable<VeldafenController> nonResponsiveControllers)
        {
            // Never asks for another responsiveness pass.
            return Task.FromResult(false);
        }

        public override bool ShouldNavigateToControllersPage()
        {
            return false;
        }

        protected override void HandleControllerName(VeldafenController controller, string controllerName)
        {
            // The name from the responsiveness check overwrites the stored one.
            controller.Name = controllerName;
        }
    }
}
