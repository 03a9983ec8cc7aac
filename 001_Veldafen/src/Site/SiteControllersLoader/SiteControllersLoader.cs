/*
 * Asks a cloud function for the controllers of one site and turns the answer into ControllerData
 * items that pair each serial number with its custom name. Execute stores the site GUID for
 * SetupRequest, runs the base call, and then validates the stored response. Any mismatch or
 * malformed entry makes the whole result fail with a localized try-again exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Sites;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas;
using Veldafen.Services.Constants;
using Veldafen.Views.Resources.Languages;
using Newtonsoft.Json;

namespace Veldafen.Site.SiteControllersLoader
{
    /// <summary>
    /// Class for handling the communication between the app and the lambda function to load
    /// the controllers of a site.
    /// </summary>
    public class SiteControllersLoader : CloudFunction , ISiteControllersLoader
    {
        private string _siteGuid;
        private GetControllersForSiteLambdaResponse _getControllersResponse;
       
        /// <summary>
        /// Initializes a new instance of the <see cref=" SiteControllersLoader"/> class.
        /// </summary>
        /// <param name="amazonLambdaClient">The amazon lambda client.</param>
        /// <param name="awsCognitoService">The aws cognito service.</param>
        public SiteControllersLoader(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService) 
            : base(amazonLambdaClient, awsCognitoService)
        {
        }

        /// <summary>
        /// Executes with the specified site GUID.
        /// </summary>
        /// <param name="siteGuid">The site GUID.</param>
        /// <returns></returns>
        public async Task<List<ControllerData>> Execute(string siteGuid)
        {
            _siteGuid = siteGuid;
            await Execute();
            return GetControllerDataList();
        }

        /// <summary>
        /// The null-conditional reads leave both lists null when no response was stored, and
        /// ValidateData then fails on the Count access.
        /// </summary>
        private List<ControllerData> GetControllerDataList()
        {
            var controllerSerialNumberList = _getControllersResponse?.Controllers;
            var customControllerNameList = _getControllersResponse?.ControllerNames;

            ValidateData(controllerSerialNumberList, customControllerNameList);
            return GetControllerDataFrom(controllerSerialNumberList, customControllerNameList);
        }

        /// <summary>
        /// Pairs the two lists by position. For example, serials ["0123456789", "9876543210"] and
        /// names ["Pump", ""] give two items, the second with an empty CustomName. The ?. guards
        /// never trigger, because ValidateData has already required both lists to have equal
        /// lengths.
        /// </summary>
        private static List<ControllerData> GetControllerDataFrom(List<string> controllerSerialNumberList, List<string> customControllerNameList)
        {
            var controllerDataList = new List<ControllerData>();

            for (var index = 0; index < controllerSerialNumberList.Count; index++)
            {
                var controllerData = new ControllerData
                {
                    CustomName = customControllerNameList?[index],
                    SerialNumber = controllerSerialNumberList?[index]
                };
                controllerDataList.Add(controllerData);
            }

            return controllerDataList;
        }

        /// <summary>
        /// Enforces three rules: the two lists must be the same length, every serial must be
        /// exactly 10 ASCII digits, and every name must be at most 20 characters and not
        /// whitespace-only. An empty name is accepted.
        /// </summary>
        private void ValidateData(List<string> controllerSerialNumberList,
           List<string> customControllerNameList)
        {
            if (controllerSerialNumberList.Count != customControllerNameList.Count ||
                controllerSerialNumberList.Any(serialNumber => IsControllerSerialNumberInvalid(serialNumber, 10)) ||
                customControllerNameList.Any(customControllerName => IsCustomControllerNameInvalid(
                    customControllerName,
                    20)))
            {
                throw new Exception(AppResources.Generic_TryAgain_Text);
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a name is invalid when it is whitespace-only but
        /// not empty, or when it is longer than the limit. A null name counts as invalid through
        /// the first clause, so Length is never read for it. For example, "" passes, "   " fails,
        /// and a 21-character name fails.
        /// </summary>
        private bool IsCustomControllerNameInvalid(string customControllerName,
            int customControllerNameLength)
        {
            return string.IsNullOrWhiteSpace(customControllerName) &&
                   customControllerName != string.Empty ||
                   customControllerName.Length > customControllerNameLength;
        }

        /// <summary>
        /// The '0' to '9' range check rejects non-ASCII digits that char.IsDigit would accept. For
        /// example, "12345" fails on length and "12345678A0" fails on the letter.
        /// </summary>
        private bool IsControllerSerialNumberInvalid(string digits, int digitLength)
        {
            return digits == null || digits.Length != digitLength || !digits.All(eachChar => eachChar >= '0' && eachChar <= '9');
        }
        protected override object SetupRequest()
        {
            return new GetControllersForSiteLambdaRequest { SiteGuid = _siteGuid };
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.GetControllersLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            _getControllersResponse = JsonConvert.DeserializeObject<GetControllersForSiteLambdaResponse>(responseStream);
            return _getControllersResponse;
        }
    }
}
