/*
 * SigV4 signing parameters are set from Cognito credentials and an identity id; PubSubAsync sends
 * a message to a controller and returns a string.
 */
using System.Threading.Tasks;
using Amazon.CognitoIdentity.Model;

namespace Veldafen.Services.Aws.WebSocket
{
    public interface IMqttWebSocketClientWrapper
    {
        void InitializeSigV4Parameters(Credentials credentials, string cognitoId);
        Task<string> PubSubAsync(string veldafenControllerSerialNumber, string message);
    }
}
