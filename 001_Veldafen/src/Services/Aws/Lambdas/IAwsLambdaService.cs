/*
 * Controller enrolment in two calls: send an auth code to a controller, then verify that code to
 * add the controller to a site.
 */
using System.Threading.Tasks;

namespace Veldafen.Services.Aws.Lambdas
{
    public interface IAwsLambdaService
    {
        Task SendAuthCodeToControllerAsync(string serialNumber);
        Task VerifyAuthCodeAndAddControllerAsync(string authCode, string controllerSerialNumber, string siteGuid);
    }
}
