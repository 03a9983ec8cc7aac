using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Services.Aws.Cognito;
using Veldafen.Services.Aws.Lambdas.GetFeatureFlags.LambdaIO;
using Veldafen.Services.Constants;
using Veldafen.Services.Data.AuthenticationData;
using Newtonsoft.Json;

namespace Veldafen.Services.Aws.Lambdas.GetFeatureFlags
{
    /// <summary>
    /// Reads the signed-in user's feature flags through the cloud function once and keeps them
    /// until ClearCache. A flag the function does not name is off, and so is every flag outside
    /// cloud mode or when the function cannot be reached.
    /// </summary>
    public class GetFeatureFlags : CloudFunction, IGetFeatureFlags
    {
        private const string BetaFeatureFlagName = "Beta";

        private readonly IAuthenticationData _authenticationData;
        private List<FeatureFlag> _featureFlags;

        public GetFeatureFlags(IAmazonLambdaClientWrapper amazonLambdaClient, IAwsCognitoService awsCognitoService, IAuthenticationData authenticationData)
            : base(amazonLambdaClient, awsCognitoService)
        {
            _authenticationData = authenticationData;
        }

        public async Task<bool> Execute(string featureFlagKey)
        {
            if (!_authenticationData.IsVeldafenAppInCloudMode())
            {
                return false;
            }

            try
            {
                if (_featureFlags == null)
                {
                    await Execute();
                }
            }
            catch (Exception exception)
            {
                // Nothing is cached, so the next call asks the function again.
                Utilities.PublishExceptionToAnalytics(exception, null);
                return false;
            }

            // FeatureFlag is a struct: a missing flag gives default, whose FlagValue is false.
            return _featureFlags.FirstOrDefault(flag => flag.FlagName == featureFlagKey).FlagValue;
        }

        public Task<bool> IsUserInBeta()
        {
            return Execute(BetaFeatureFlagName);
        }

        public void ClearCache()
        {
            _featureFlags = null;
        }

        protected override object SetupRequest()
        {
            return new GetFeatureFlagsLambdaRequest();
        }

        protected override string GetLambdaFunctionName()
        {
            return AwsConstants.GetFeatureFlagsLambdaFunctionName;
        }

        protected override ILambdaResponse DeserializeAndStoreResponse(string responseStream)
        {
            var response = JsonConvert.DeserializeObject<GetFeatureFlagsLambdaResponse>(responseStream);
            _featureFlags = response?.FeatureFlags ?? new List<FeatureFlag>();
            return response;
        }
    }
}
