using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace MobileTime_vNext
{
    public static class PermissionsHelper
    {
        /// <summary>
        /// Asks the user for the location permission and returns the answer.
        /// </summary>
        public static async Task<PermissionStatus> HandlePermission()
        {
            var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
            return results[Permission.Location];
        }
    }
}
