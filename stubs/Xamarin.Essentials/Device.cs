// Replacement for Xamarin.Essentials: the served Xamarin.Essentials 1.8.1 netstandard build
// throws NotImplementedInReferenceAssemblyException for every device call the app makes, so this
// assembly of the same name stands in for it. This file: connectivity, permissions, app info and
// the display of the phone the app runs on here.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        private static volatile NetworkAccess _networkAccess = NetworkAccess.Internet;

        // The phone is online unless the host or a test says otherwise.
        public static NetworkAccess NetworkAccess
        {
            get { return _networkAccess; }
        }

        // For the host or a test: puts the phone on or off line.
        public static void SetNetworkAccess(NetworkAccess access)
        {
            _networkAccess = access;
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    // The user here grants every permission asked for.
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(PermissionStatus.Granted);
            }

            public virtual Task<PermissionStatus> RequestAsync()
            {
                return Task.FromResult(PermissionStatus.Granted);
            }
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class LocationAlways : BasePermission
        {
        }
    }

    public static class AppInfo
    {
        public static string PackageName
        {
            get { return "com.caldenomobile"; }
        }

        // The build number (Android versionCode).
        public static string BuildString
        {
            get { return "1"; }
        }
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    // Sizes in pixels; Density is pixels per device-independent unit.
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        // A phone held upright: 1080 x 1920 pixels at density 2.75 (about 393 x 698 units), the
        // screen the Forms device stand-in reports too.
        public static DisplayInfo MainDisplayInfo
        {
            get { return new DisplayInfo(1080, 1920, 2.75, DisplayOrientation.Portrait); }
        }
    }
}
