// Stand-in for Android (Mono.Android): Android.Runtime, Android.Util, Android.OS and the Android.Manifest
// constants, as far as the app uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    /// <summary>The Java name of a class; the stand-in's layout inflater also finds views by it.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; }
        public string Name { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    /// <summary>Names the app's Resource class; the device finds resource ids through it.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string GetAccounts = "android.permission.GET_ACCOUNTS";
            public const string GetAccountsPrivileged = "android.permission.GET_ACCOUNTS_PRIVILEGED";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.InputMethodServices { internal static class Namespace { } }
namespace Android.Renderscripts { internal static class Namespace { } }

namespace Android.Util
{
    /// <summary>The XML attributes of an inflated view, by local name (namespace ignored when null).</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
        bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue);
        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue);
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These metrics are fixed, not read from a screen: density 2 gives DensityDpi 320 on a
        /// 1080 by 1920 display, unless a caller sets them.
        /// </summary>
        public float Density { get; set; } = 2f;
        public float ScaledDensity { get; set; } = 2f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public int DensityDpi => (int)(Density * 160);
    }

    public static class TypedValue
    {
        /// <summary>
        /// Android scales pt, in and mm by metrics.Xdpi. This stub uses DensityDpi instead, so with
        /// the defaults 1 in gives 320 px and 72 pt gives 320 px.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.DensityDpi / 72f,
            ComplexUnitType.In => value * metrics.DensityDpi,
            ComplexUnitType.Mm => value * metrics.DensityDpi / 25.4f,
            _ => value,
        };
    }

    /// <summary>Log lines go to standard error.</summary>
    public static class Log
    {
        /// <summary>
        /// Android returns the number of bytes written; this stub always returns 0.
        /// </summary>
        static int Write(string level, string tag, string msg) { Console.Error.WriteLine(level + "/" + tag + ": " + msg); return 0; }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException { public AndroidRuntimeException(string message) : base(message) { } }
    public class AndroidException : Java.Lang.Exception { public AndroidException(string message) : base(message) { } }
}

namespace Android.OS
{
    /// <summary>A string-keyed bag of values.</summary>
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.Values) Values[kv.Key] = kv.Value; }
        public ICollection<string> KeySet() => Values.Keys.ToList();
        public bool ContainsKey(string key) => Values.ContainsKey(key);
        public bool IsEmpty => Values.Count == 0;
        public int Size() => Values.Count;
        public void Remove(string key) => Values.Remove(key);
        public object Get(string key) => Values.TryGetValue(key, out var v) ? v : null;
        public void PutString(string key, string value) => Values[key] = value;
        public void PutInt(string key, int value) => Values[key] = value;
        public void PutLong(string key, long value) => Values[key] = value;
        public void PutBoolean(string key, bool value) => Values[key] = value;
        public void PutStringArray(string key, string[] value) => Values[key] = value;
        public void PutParcelable(string key, IParcelable value) => Values[key] = value;
        public void PutBundle(string key, Bundle value) => Values[key] = value;
        public string GetString(string key) => Get(key) as string;
        public string GetString(string key, string defaultValue) => Get(key) as string ?? defaultValue;
        public string[] GetStringArray(string key) => Get(key) as string[];
        public int GetInt(string key, int defaultValue = 0) => Get(key) is int i ? i : defaultValue;
        public long GetLong(string key, long defaultValue = 0) => Get(key) is long l ? l : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Get(key) is bool b ? b : defaultValue;
        public Java.Lang.Object GetParcelable(string key) => Get(key) as Java.Lang.Object;
        public Bundle GetBundle(string key) => Get(key) as Bundle;
    }

    public interface IParcelable : Android.Runtime.IJavaObject { }
    public interface IBinder : Android.Runtime.IJavaObject { }
    public class Binder : Java.Lang.Object, IBinder { }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31 }

    public static class Build
    {
        public static string Manufacturer => "StandIn";
        public static string Model => "Plain stand-in device";
        public static class VERSION
        {
            /// <summary>
            /// The SDK level and release are fixed at Android 11, so version checks in the app
            /// always take the API 30 path.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
            public static string Release => "11";
        }
    }

    public static class SystemClock
    {
        /// <summary>
        /// The stopwatch starts when this class is first used, so both clocks count from then
        /// rather than from device boot.
        /// </summary>
        static readonly System.Diagnostics.Stopwatch boot = System.Diagnostics.Stopwatch.StartNew();
        public static long ElapsedRealtime() => boot.ElapsedMilliseconds;
        public static long UptimeMillis() => boot.ElapsedMilliseconds;
        public static long CurrentThreadTimeMillis() => (long)System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime.TotalMilliseconds;
    }

    /// <summary>The UI thread's message loop.</summary>
    public class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
        public static Looper MyLooper() => Device.IsOnUiThread ? MainLooper : null;
        /// <summary>
        /// Android returns the looper's thread; this stub always returns null.
        /// </summary>
        public Java.Lang.Thread Thread => null;
    }

    /// <summary>Posts work to the UI thread.</summary>
    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        /// <summary>
        /// The looper is ignored: every handler posts to the device's UI thread, whichever looper
        /// it was built with.
        /// </summary>
        public Handler(Looper looper) { }
        public bool Post(Action action) { Device.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis)
        {
            // Android treats a negative delay as zero. Here Task.Delay throws for any negative
            // value other than -1, and -1 never fires.
            System.Threading.Tasks.Task.Delay((int)delayMillis).ContinueWith(_ => Device.Post(action));
            return true;
        }
    }
}

namespace Java.Lang { public class Thread : Object { } }
