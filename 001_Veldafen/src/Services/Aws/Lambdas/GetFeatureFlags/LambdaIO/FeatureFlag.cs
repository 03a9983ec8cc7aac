/*
 * One flag name and its boolean value, as exchanged with the feature-flag lambda.
 */
namespace Veldafen.Services.Aws.Lambdas.GetFeatureFlags.LambdaIO
{
    public struct FeatureFlag
    {
        public string FlagName;
        public bool FlagValue;
    }
}
