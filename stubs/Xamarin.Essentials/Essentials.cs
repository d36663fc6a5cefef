// Stand-in for the Xamarin.Essentials package: the members the app calls, on the stand-in
// device. Preferences are kept as JSON in "preferences.json" in the device's files dir
// (Android.StandIn.Device.FilesDir), read on every call; the main thread is the device's UI
// thread; the device has no network, so Connectivity reports none and geocoding is not supported.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object Gate = new object();

        /// <summary>The file the preferences are kept in.</summary>
        public static string FilePath => Path.Combine(Device.FilesDir, "preferences.json");

        public static string Get(string key, string defaultValue)
        {
            lock (Gate) return Read().TryGetValue(key, out var text) ? text : defaultValue;
        }

        public static long Get(string key, long defaultValue)
        {
            lock (Gate)
                return Read().TryGetValue(key, out var text) && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)
                    ? value : defaultValue;
        }

        /// <summary>Setting null removes the key, as on Android.</summary>
        public static void Set(string key, string value)
        {
            lock (Gate) Write(values => { if (value == null) values.Remove(key); else values[key] = value; });
        }

        public static void Set(string key, long value)
        {
            lock (Gate) Write(values => values[key] = value.ToString(CultureInfo.InvariantCulture));
        }

        public static void Remove(string key)
        {
            lock (Gate) Write(values => values.Remove(key));
        }

        private static Dictionary<string, string> Read()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        private static void Write(Action<Dictionary<string, string>> change)
        {
            var values = Read();
            change(values);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread => Device.IsOnUiThread;

        /// <summary>Runs at once on the UI thread; from another thread, posts to it.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Device.IsOnUiThread) action();
            else Device.Post(action);
        }
    }

    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public static class Connectivity
    {
        /// <summary>The stand-in device has no network.</summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.None;
    }

    public class Placemark
    {
        public string AdminArea { get; set; }
        public string SubAdminArea { get; set; }
        public string Locality { get; set; }
        public string CountryName { get; set; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public static class Geocoding
    {
        /// <summary>The stand-in device has no geocoder (and no network to reach one).</summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
            => Task.FromException<IEnumerable<Placemark>>(new FeatureNotSupportedException("No geocoder on the stand-in device."));
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;
        private DevicePlatform(string name) { _name = name; }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public bool Equals(DevicePlatform other) => string.Equals(_name, other._name, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? "Unknown";
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class Platform
    {
        /// <summary>The activity given to Init.</summary>
        public static global::Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }

        /// <summary>No Essentials permission request is ever pending here (the device grants them), so nothing to complete.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
