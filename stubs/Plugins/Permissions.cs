// Stands in for the Plugin.Permissions package (namespaces Plugin.Permissions and
// Plugin.Permissions.Abstractions): only the members the app calls.
// The user's answer to every permission is Granted unless MOBILETIME_PERMISSIONS=denied;
// a test may set CrossPermissions.DeviceAnswer.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location, LocationAlways, Storage }

    public enum PermissionStatus { Unknown, Denied, Granted }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        static PermissionStatus? deviceAnswer;

        public static IPermissions Current { get; } = new DevicePermissions();

        /// <summary>The answer for every permission: set by a test, else Denied when MOBILETIME_PERMISSIONS=denied, else Granted.</summary>
        public static PermissionStatus DeviceAnswer
        {
            get => deviceAnswer ?? (string.Equals(Environment.GetEnvironmentVariable("MOBILETIME_PERMISSIONS"), "denied", StringComparison.OrdinalIgnoreCase)
                ? PermissionStatus.Denied : PermissionStatus.Granted);
            set => deviceAnswer = value;
        }

        class DevicePermissions : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(DeviceAnswer);

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (var permission in permissions)
                    results[permission] = DeviceAnswer;
                return Task.FromResult(results);
            }
        }
    }
}
