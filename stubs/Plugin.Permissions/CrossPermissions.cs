// Stand-in for Plugin.Permissions: the phone's answers to permission checks and requests. The phone
// stand-in and the tests set Statuses; a permission not in it is granted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Camera, Location, LocationWhenInUse, Storage }

    public enum PermissionStatus { Denied, Granted, Unknown }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        /// <summary>The status of each permission, as the user has answered it on the phone.</summary>
        public Dictionary<Permission, PermissionStatus> Statuses { get; set; } = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(Status(permission));
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            return Task.FromResult(permissions.Distinct().ToDictionary(x => x, Status));
        }

        /// <summary>Opens the app's page in the phone's settings.</summary>
        public bool OpenAppSettings()
        {
            Device.OpenUri(new Uri("app-settings:"));
            return true;
        }

        PermissionStatus Status(Permission permission)
        {
            return Statuses.TryGetValue(permission, out PermissionStatus status) ? status : PermissionStatus.Granted;
        }
    }
}
