/*
 * Controller loading steps for cloud systems: controllers come from the cloud database, nothing is
 * discovered on the network, and unresponsive controllers are kept and shown to the user rather
 * than removed. CheckIfControllersAreResponsive in the base class splits the loaded controllers,
 * and the non-responsive ones are what HandleNonResponsiveControllersFromDb and
 * ShouldCheckIfControllersAreResponsiveAgain take.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Models.EventData;
using Veldafen.Services.Data.Controller;
using Veldafen.Views.Resources.Languages;
using Prism.Events;
using Prism.Services;

namespace Veldafen.Services.Strategies.ControllerLoadingStrategies
{
    public class CloudControllerLoadingStrategy : ControllerLoadingStrategy
    {
        private readonly IPageDialogService _pageDialogService;

        public CloudControllerLoadingStrategy(IControllerCommAndData controllerCommAndData, IEventAggregator eventAggregator, IPageDialogService pageDialogService) : 
            base(controllerCommAndData, eventAggregator)
        {
            _pageDialogService = pageDialogService;
        }

        public override async Task<IEnumerable<VeldafenController>> LoadControllersFromDb()
        {
            return await ControllerCommAndData.LoadControllersFromCloudDb();
        }

        public override async Task<IEnumerable<VeldafenController>> DiscoverControllers()
        {
            // An empty list, so cloud systems have no discovered controllers to check.
            return new List<VeldafenController>();
        }

        public override async Task HandleNonResponsiveControllersFromDb(IEnumerable<VeldafenController> nonResponsiveControllers)
        {
            // Every non-responsive controller is still added to ControllersFound, with none of the
            // serial or equality checks used for responsive ones.
            foreach (var controller in nonResponsiveControllers)
            {
                // ControllerList is a copy of ControllersFound taken before this controller is
                // added, so event subscribers see the list without it.
                var data = new CheckForDuplicateControllerData
                {
                    OriginatingMethod = "CloudControllerLoadingStrategy.HandleNonResponsiveControllersFromDb",
                    ControllerList = new ConcurrentBag<VeldafenController>(ControllerCommAndData.ControllersFound),
                    ControllerBeingAdded = controller
                };
                EventAggregator.GetEvent<CheckForDuplicateControllerEvent>().Publish(data);

                ControllerCommAndData.ControllersFound.Add(controller);
            }
        }

        public override async Task HandleResponsiveDiscoveredControllers(IEnumerable<VeldafenController> responsiveControllers)
        {
            // No discovered controllers in cloud system
        }

        public override async Task<bool> ShouldCheckIfControllersAreResponsiveAgain(IEnumerable<VeldafenController> nonResponsiveControllers)
        {
            var nonResponsiveControllersList = nonResponsiveControllers.ToList();

            // An empty list throws instead of showing an alert that names no serials.
            if (nonResponsiveControllersList.Count == 0)
            {
                throw new Exception("Tried To Build Communication Error Message When There Aren't Any Non-Responsive Controllers");
            }

            // The message is the resource text followed by one serial per line; for example
            // serials A1 and B2 give the text plus "\nA1\nB2".
            var message = nonResponsiveControllersList.Aggregate(AppResources.MainPage_NonResponsiveControllersMessage_Text,
                (current, controller) => current + "\n" + controller.SerialNumber);

            var metadata = new AzureAnalyticsData("Controllers Not Responding", null);
            EventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Publish(metadata);
            await _pageDialogService.DisplayAlertAsync(AppResources.MainPage_NonResponsiveControllersTitle_Text, message,
                AppResources.MainPage_NonResponsiveControllersButton_Text);

            // Always false: the user is told once and no retry follows.
            return false;
        }

        public override bool ShouldNavigateToControllersPage()
        {
            // Always true for cloud systems.
            return true;
        }

        protected override void HandleControllerName(VeldafenController controller, string controllerName)
        {
            // No controller name in cloud system
        }
    }
}
