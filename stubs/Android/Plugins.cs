// Stand-in for the packages Plugin.Permissions and Plugin.CurrentActivity, on the stand-in device:
// the device grants permissions when asked; the current activity is the device's top activity.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.StandIn;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Calendar, Camera, Contacts, Location, Microphone, Phone, Photos, Reminders, Sensors, Sms, Storage, Speech, LocationAlways, LocationWhenInUse, MediaLibrary }
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
        public static bool IsSupported => true;
    }

    public class PermissionsImplementation : IPermissions
    {
        static string[] Names(Permission p) => p switch
        {
            Permission.Camera => new[] { Android.Manifest.Permission.Camera },
            Permission.Location or Permission.LocationAlways or Permission.LocationWhenInUse =>
                new[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation },
            Permission.Storage or Permission.Photos => new[] { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage },
            _ => new[] { "plugin.permission." + p },
        };

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (Device.Granted)
                return Task.FromResult(Names(permission).All(Device.Granted.Contains) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            lock (Device.Granted)
                foreach (var p in permissions) { foreach (var n in Names(p)) Device.Granted.Add(n); result[p] = PermissionStatus.Granted; }
            return Task.FromResult(result);
        }

        /// <summary>
        /// The rationale answer is always false, and OpenAppSettings opens nothing yet reports
        /// success.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);
        public bool OpenAppSettings() => true;
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Activity activity, Bundle bundle);
        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
        Activity set;
        /// <summary>The device's top activity (or, with none, the one last given).</summary>
        public Activity Activity { get => Device.TopActivity ?? set; set => set = value; }
        public void Init(Activity activity, Bundle bundle) => set = activity;
        public void Init(Application application) { }
    }
}
