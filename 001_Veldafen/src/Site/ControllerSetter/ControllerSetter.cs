/*
 * Renames a controller in the current cloud site through a Lambda call built on CloudFunction.
 * Execute first finds the matching controller in ControllersFound by serial number, then stores
 * the site Guid, serial and new name in fields for SetupRequest and awaits the base Execute().
 * Once that returns, the new name is written to both the session copy and the instance passed in.
 * A controller missing from ControllersFound throws before any request is sent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Models.Sites.SetController;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Veldafen.Services.Data.Controller;
using Veldafen.Site.CurrentSite.Interfaces;
using Newtonsoft.Json;
using Xamarin.Forms;
using System;
using System.Linq;
using Veldafen.Views.Resources.Languages;

namespace Veldafen.Site.ControllerSetter
{
    public class ControllerSetter : CloudFunction, IControllerSetter
    {
        /// <summary>
        /// These hold one call's input for SetupRequest and are overwritten by each
        /// Execute(VeldafenController, string) call.
        /// </summary>
        private string _siteGuid;
        private string _controllerSerialNumber;
        private string _newControllerName;

        private readonly ICurrentSiteRepo _currentSiteRepo;
        private readonly IControllerCommAndData _controllerCommAndData;

        public ControllerSetter(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService,
            ICurrentSiteRepo currentSiteRepo, IControllerCommAndData controllerCommAndData) : base (amazonLambdaClient, awsCognitoService)
        {
            _currentSiteRepo = currentSiteRepo;
            _controllerCommAndData = controllerCommAndData;
        }

        public async Task Execute(VeldafenController controller, string newControllerName)
        {
            _siteGuid = _currentSiteRepo.GetCurrentSite().Guid;
            _controllerSerialNumber = controller.SerialNumber;
            _newControllerName = newControllerName;
            
            // The lookup happens before the Lambda call, so a controller absent from
            // ControllersFound throws here and no rename request is sent.
            var controllerInSessionData = FindControllerInSessionData(controller);
            await Execute();
            
            // Only update the controller name in memory after the lambda call is sucessful
            controllerInSessionData.CustomName = _newControllerName;
            // The passed instance may be a different object from the session entry with the same
            // serial, so both are set; for example, a page's copy and the ControllersFound entry
            // for serial ABC both receive the new name.
            controller.CustomName = _newControllerName;
        }

        protected override object SetupRequest()
        {
            // The request carries one key/value pair, CustomControllerName, holding the new name,
            // together with the site Guid and the serial number.
            return new SetControllerLambdaRequest
            {
                CurrentSiteGuid = _siteGuid,
                ControllerSerialNumber = _controllerSerialNumber,

                KeyValuePairToUpdate = new Dictionary<string, string>
                {
                    { "CustomControllerName", _newControllerName}
                }
            };
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.SetControllerLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            return JsonConvert.DeserializeObject<SetControllerLambdaResponse>(responseStream);
        }

        private VeldafenController FindControllerInSessionData(VeldafenController controller)
        {
            // The match is by SerialNumber only; if several entries share a serial, the first one
            // in ControllersFound is used.
            var controllerInSessionData = _controllerCommAndData.ControllersFound
                .FirstOrDefault(sdController => sdController.SerialNumber == controller.SerialNumber);

            if (controllerInSessionData == null)
            {
                // The exception message is the localized controller-details error text rather than
                // a description of the missing serial.
                throw new Exception(AppResources.ControllerDetailsPageDialogBox_Error_Text);
            }

            return controllerInSessionData;
        }
    }
}
