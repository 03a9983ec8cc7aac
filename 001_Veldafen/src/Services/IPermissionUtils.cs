/*
 * Checks a platform permission, requesting it with a prompt, and returns the resulting status.
 */
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Veldafen.Services
{
    public interface IPermissionUtils
    {
        Task<PermissionStatus> CheckAndRequestPermissions(Permission permission, string prompt);
    }
}
