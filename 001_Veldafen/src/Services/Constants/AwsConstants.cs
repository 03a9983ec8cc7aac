/*
 * Holds the AWS region and the Lambda function names as shared constants, so every caller reads
 * one value instead of keeping its own literal. The region is a RegionEndpoint object from the AWS
 * SDK, and each function name is a plain string equal to its constant's name without the
 * LambdaFunctionName ending.
 */
using Amazon;

namespace Veldafen.Services.Constants
{
    /// <summary>
    /// The AWS region and the names of the cloud's Lambda functions.
    /// </summary>
    public static class AwsConstants
    {
        /// <summary>
        /// Declared static readonly rather than const, because a RegionEndpoint is an object and C#
        /// allows const only for primitive types, strings and enums.
        /// </summary>
        public static readonly RegionEndpoint AwsRegionEndpoint = RegionEndpoint.USEast1;

        /// <summary>
        /// As const fields, these names are copied into the compiled code of each assembly that
        /// uses them, so a changed value reaches another assembly only when that assembly is
        /// rebuilt.
        /// </summary>
        public const string CreateSiteLambdaFunctionName = "CreateSite";
        public const string GetSitesLambdaFunctionName = "GetSites";
        public const string RenameSiteLambdaFunctionName = "RenameSite";
        public const string DeleteSiteLambdaFunctionName = "DeleteSite";
        public const string SetCurrentSiteLambdaFunctionName = "SetCurrentSite";
        public const string ShareSiteLambdaFunctionName = "ShareSite";
        public const string GetSiteShareInvitationsLambdaFunctionName = "GetSiteShareInvitations";
        public const string HandleSiteShareInvitationLambdaFunctionName = "HandleSiteShareInvitation";
        public const string GetControllersLambdaFunctionName = "GetControllers";
        public const string DeleteControllerFromSiteLambdaFunctionName = "DeleteControllerFromSite";
        public const string SetControllerLambdaFunctionName = "SetController";
        public const string SendAuthCodeToControllerLambdaFunctionName = "SendAuthCodeToController";
        public const string VerifyAuthCodeAndAddControllerLambdaFunctionName = "VerifyAuthCodeAndAddController";
        public const string ProvisionIdLambdaFunctionName = "ProvisionId";
        public const string GetFeatureFlagsLambdaFunctionName = "GetFeatureFlags";
        public const string SecureMqttPublishLambdaFunctionName = "SecureMqttPublish";
    }
}
