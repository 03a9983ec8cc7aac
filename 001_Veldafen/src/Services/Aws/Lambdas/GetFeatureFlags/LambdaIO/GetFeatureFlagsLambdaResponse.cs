/*
 * Reply of the feature-flag function; GetFeatureFlags treats a null reply or a null FeatureFlags
 * as an empty list, so every flag reads off.
 */
using System;
using System.Collections.Generic;

namespace Veldafen.Services.Aws.Lambdas.GetFeatureFlags.LambdaIO
{
    [Serializable]
    public class GetFeatureFlagsLambdaResponse : ILambdaResponse
    {
        public LambdaResult LambdaResult { get; set; }
        public ILambdaRequest LambdaRequest { get; set; }

        public List<FeatureFlag> FeatureFlags { get; set; }
    }
}
