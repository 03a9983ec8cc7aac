/*
 * Per-environment configuration constants: App Center keys for iOS and Android, then, for each of
 * dev, stage and prod, an SSO token, identity pool id, AWS account id, developer access and secret
 * keys, and an IoT MQTT endpoint.
 */
namespace Veldafen.Helpers
{
    internal static class Secrets
    {
        /// <summary>
        /// As internal const fields, these values are inlined at compile time into every use in
        /// this assembly, so changing one takes effect only after a rebuild.
        /// </summary>
        internal const string IOSAppCenterKey = "YOUR_IOS_APP_CENTER_KEY";
        internal const string AndroidAppCenterKey = "YOUR_ANDROID_APP_CENTER_KEY";
        /// <summary>
        /// Each environment has the same six constants, told apart only by the Dev, Stage or Prod
        /// suffix.
        /// </summary>
        internal const string HunterSsoTokenDev = "YOUR_SSO_TOKEN_DEV";
        internal const string IdentityPoolIdDev = "YOUR_IDENTITY_POOL_ID_DEV";
        internal const string AwsAccountIdDev = "YOUR_AWS_ACCOUNT_ID_DEV";
        internal const string DeveloperAccessKeyDev = "YOUR_DEVELOPER_ACCESS_KEY_DEV";
        internal const string DeveloperSecretKeyDev = "YOUR_DEVELOPER_SECRET_KEY_DEV";
        internal const string IotMqttEndpointDev = "iot-endpoint-dev.example";
        internal const string HunterSsoTokenStage = "YOUR_SSO_TOKEN_STAGE";
        internal const string IdentityPoolIdStage = "YOUR_IDENTITY_POOL_ID_STAGE";
        internal const string AwsAccountIdStage = "YOUR_AWS_ACCOUNT_ID_STAGE";
        internal const string DeveloperAccessKeyStage = "YOUR_DEVELOPER_ACCESS_KEY_STAGE";
        internal const string DeveloperSecretKeyStage = "YOUR_DEVELOPER_SECRET_KEY_STAGE";
        internal const string IotMqttEndpointStage = "iot-endpoint-stage.example";
        internal const string HunterSsoTokenProd = "YOUR_SSO_TOKEN_PROD";
        internal const string IdentityPoolIdProd = "YOUR_IDENTITY_POOL_ID_PROD";
        internal const string AwsAccountIdProd = "YOUR_AWS_ACCOUNT_ID_PROD";
        internal const string DeveloperAccessKeyProd = "YOUR_DEVELOPER_ACCESS_KEY_PROD";
        internal const string DeveloperSecretKeyProd = "YOUR_DEVELOPER_SECRET_KEY_PROD";
        internal const string IotMqttEndpointProd = "iot-endpoint-prod.example";
    }
}
