/*
 * Looks up named feature flags and beta membership, with a cache that can be cleared.
 */
using System.Threading.Tasks;

namespace Veldafen.Services.Aws.Lambdas.GetFeatureFlags
{
    public interface IGetFeatureFlags
    {
        Task<bool> Execute(string featureFlagKey);
        Task<bool> IsUserInBeta();
        void ClearCache();
    }
}
