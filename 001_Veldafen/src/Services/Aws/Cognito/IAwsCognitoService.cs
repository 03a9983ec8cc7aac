/*
 * Logs an SSO user into AWS through Cognito, and returns that user's AWS credentials and Cognito
 * identity id.
 */
using System.Threading.Tasks;
using Amazon.CognitoIdentity.Model;
using Veldafen.Models;

namespace Veldafen.Services.Aws.Cognito
{
    public interface IAwsCognitoService
    {
        Task<bool> LoginToAwsWithHunterSsoUserAsync(HunterSsoUser hunterSsoUser);
        Task<Credentials> GetAwsUserCredentialsAsync();
        Task<string> GetAwsCognitoIdAsync();
    }
}
