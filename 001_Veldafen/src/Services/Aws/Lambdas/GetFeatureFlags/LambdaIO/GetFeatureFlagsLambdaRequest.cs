using System;

namespace Veldafen.Services.Aws.Lambdas.GetFeatureFlags.LambdaIO
{
    /// <summary>
    /// Takes no parameters; the function answers with every flag of the signed-in user.
    /// </summary>
    [Serializable]
    public class GetFeatureFlagsLambdaRequest : ILambdaRequest
    {
    }
}
