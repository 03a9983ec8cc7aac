/*
 * Runs the AWS logout sequence as a single awaitable operation.
 */
using System.Threading.Tasks;

namespace Veldafen.Services
{
    public interface IAwsLogoutOrchestrator
    {
        Task LogoutAsync();
    }
}
