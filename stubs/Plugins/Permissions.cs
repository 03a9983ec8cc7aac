// Stand-in for Plugin.Permissions: runtime permissions, answered by the phone
// (PhoneHost.MicrophoneGranted for the microphone); each request is shown on the phone.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Stubs;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Microphone
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    /// <summary>Checks and requests the phone's runtime permissions.</summary>
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);

        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    /// <summary>Gives the phone's permissions.</summary>
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    /// <summary>The phone's answer: the microphone as PhoneHost says, everything else granted.</summary>
    public class PermissionsImplementation : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(StatusOf(permission));
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                results[permission] = StatusOf(permission);
                PhoneHost.Show($"permission request: {permission}: {results[permission]}");
            }

            return Task.FromResult(results);
        }

        public bool OpenAppSettings()
        {
            PhoneHost.Show("app settings opened");
            return true;
        }

        private static PermissionStatus StatusOf(Permission permission)
        {
            if (permission == Permission.Microphone && !PhoneHost.MicrophoneGranted)
            {
                return PermissionStatus.Denied;
            }

            return PermissionStatus.Granted;
        }
    }
}
