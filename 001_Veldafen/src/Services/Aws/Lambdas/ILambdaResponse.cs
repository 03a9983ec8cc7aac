/*
 * Pairs a lambda call's result with the request that produced it.
 */
namespace Veldafen.Services.Aws.Lambdas
{
    public interface ILambdaResponse
    {
        LambdaResult LambdaResult { get; set; }
        ILambdaRequest LambdaRequest { get; set; }
    }
}
