// Stand-in for Xamarin.Essentials, written for this app: the device services answer from the phone host's settings
// (DeviceHost), and what a phone would open is handed to the host as a line for the user.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    // Stand-in only: the device as the phone host sets it when it starts.
    public static class DeviceHost
    {
        public static DisplayInfo Display;
        public static DevicePlatform Platform = DevicePlatform.Android;
        public static bool LocationAllowed;
        public static bool LocationOff;
        public static Location Position;
        public static NetworkAccess Network;
        public static Action<string> Opened;

        public static void SetNetwork(NetworkAccess access)
        {
            Network = access;
            Connectivity.OnChanged(access);
        }
    }

    public static class VersionTracking
    {
        /// <summary>
        /// Does nothing here; Xamarin.Essentials' Track records the current version and build so
        /// that later calls can tell first launches.
        /// </summary>
        public static void Track() { }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density) { Width = width; Height = height; Density = density; }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => DeviceHost.Display;
    }

    public readonly struct DevicePlatform
    {
        readonly string _name;
        DevicePlatform(string name) { _name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public override string ToString() => _name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DeviceHost.Platform;
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) { NetworkAccess = access; }
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceHost.Network;
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
        internal static void OnChanged(NetworkAccess access) => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class LocationWhenInUse : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Status();
        /// <summary>
        /// Shows no prompt and answers as CheckStatusAsync does: Granted or Denied from the host
        /// setting, never Unknown, Disabled or Restricted. Xamarin.Essentials asks the user here.
        /// </summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Status();
        static Task<PermissionStatus> Status() => Task.FromResult(DeviceHost.LocationAllowed ? PermissionStatus.Granted : PermissionStatus.Denied);
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(DeviceHost.LocationOff ? null : DeviceHost.Position);
        public static Task<Location> GetLocationAsync() => DeviceHost.LocationOff
            ? Task.FromException<Location>(new FeatureNotEnabledException("Location services are not enabled on the device."))
            : Task.FromResult(DeviceHost.Position);
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            DeviceHost.Opened("browser: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => DeviceHost.Opened("dial: " + number);
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            DeviceHost.Opened("share: " + request.Text + " " + request.Uri);
            return Task.CompletedTask;
        }
    }
}
