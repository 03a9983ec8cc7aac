/*
 * Empty class whose only member is a parameterless constructor; response classes reference it.
 */
namespace Veldafen.Services.Aws.Lambdas
{
    public class ILambdaRequest
    {
        public ILambdaRequest()
        {
        }
    }
}
