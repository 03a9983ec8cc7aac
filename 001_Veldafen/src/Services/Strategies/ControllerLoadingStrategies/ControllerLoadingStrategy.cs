/*
 * Base for the cloud and WiFi controller loading variants. Subclasses supply where controllers are
 * loaded from or discovered, what happens to responsive and non-responsive ones, and how a
 * reported name is applied. The shared code checks responsiveness by asking each controller for
 * its name and merges responsive database controllers into ControllerCommAndData.ControllersFound,
 * publishing CheckForDuplicateControllerEvent with a copy of that list before each add.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Models.EventData;
using Veldafen.Services.Data.Controller;
using Prism.Events;

namespace Veldafen.Services.Strategies.ControllerLoadingStrategies
{
    public abstract class ControllerLoadingStrategy
    {
        protected readonly IControllerCommAndData ControllerCommAndData;
        protected readonly IEventAggregator EventAggregator;

        public abstract Task<IEnumerable<VeldafenController>> LoadControllersFromDb();

        public abstract Task<IEnumerable<VeldafenController>> DiscoverControllers();

        public abstract Task HandleNonResponsiveControllersFromDb(IEnumerable<VeldafenController> nonResponsiveControllers);

        public abstract Task HandleResponsiveDiscoveredControllers(IEnumerable<VeldafenController> responsiveControllers);

        public abstract Task<bool> ShouldCheckIfControllersAreResponsiveAgain(IEnumerable<VeldafenController> nonResponsiveControllers);

        public abstract bool ShouldNavigateToControllersPage();

        /// <summary>
        /// Called for each controller whose name request returned non-blank text; the cloud variant
        /// ignores it and the WiFi variant stores the name.
        /// </summary>
        protected abstract void HandleControllerName(VeldafenController controller, string controllerName);

        protected ControllerLoadingStrategy(IControllerCommAndData controllerCommAndData, IEventAggregator eventAggregator)
        {
            ControllerCommAndData = controllerCommAndData;
            EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Returns the responsive controllers as Item1 and the non-responsive ones as Item2.
        /// </summary>
        public virtual async Task<Tuple<IEnumerable<VeldafenController>, IEnumerable<VeldafenController>>> CheckIfControllersAreResponsive(
            IEnumerable<VeldafenController> controllerList, int numberOfAttempts)
        {
            var responsiveControllers = new List<VeldafenController>();
            var nonResponsiveControllers = new List<VeldafenController>();

            // All name requests run concurrently, with numberOfAttempts passed through, so list
            // order follows completion rather than input order.
            await Task.WhenAll(
                controllerList.Select(
                    async controller =>
                    {
                        var controllerName = await ControllerCommAndData.GetNameForController(controller, false,
                            numberOfAttempts);

                        // Null, empty or whitespace names all count as no response; only this
                        // branch sets IsResponding, and only to false.
                        if (string.IsNullOrWhiteSpace(controllerName))
                        {
                            // The lists are locked because continuations of the concurrent
                            // requests may run on different threads.
                            lock (nonResponsiveControllers) nonResponsiveControllers.Add(controller);
                            controller.IsResponding = false;
                        }
                        else
                        {
                            lock (responsiveControllers) responsiveControllers.Add(controller);
                            // HandleControllerName runs after the add, outside the lock.
                            HandleControllerName(controller, controllerName);
                        }
                    }));

            return new Tuple<IEnumerable<VeldafenController>, IEnumerable<VeldafenController>>(responsiveControllers, nonResponsiveControllers);
        }

        /// <summary>
        /// The duplicate-check event is published before the serial-number test, so it fires even
        /// for a controller that is then skipped. Controllers are matched by SerialNumber and IP
        /// address (network controllers have no serial, cloud ones share one IP), so only the
        /// first one with both is added.
        /// </summary>
        public virtual void HandleResponsiveControllersFromDb(IEnumerable<VeldafenController> responsiveControllers)
        {
            foreach (var controller in responsiveControllers)
            {
                var data = new CheckForDuplicateControllerData
                {
                    OriginatingMethod = "ControllerLoadingStrategy.HandleResponsiveControllersFromDb",
                    ControllerList = new ConcurrentBag<VeldafenController>(ControllerCommAndData.ControllersFound),
                    ControllerBeingAdded = controller
                };
                EventAggregator.GetEvent<CheckForDuplicateControllerEvent>().Publish(data);

                if (ControllerCommAndData.ControllersFound.Any(c => c.SerialNumber == controller.SerialNumber && c.IsEqualTo(controller)))
                {
                    continue;
                }

                ControllerCommAndData.ControllersFound.Add(controller);
            }
        }
    }
}
