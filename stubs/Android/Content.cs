// Stand-in for Android (Mono.Android): Android.Content (+ .PM, .Res), Android.Net, Android.Provider,
// Android.Locations, Android.Database. Contexts hand their work to the stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.StandIn;
using Android.Util;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";

        public virtual string PackageName => Device.PackageName;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual Resources Resources => Resources.Instance;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Java.IO.File FilesDir => new Java.IO.File(Device.FilesDir);
        public virtual Java.IO.File CacheDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(Device.DataFolder, "cache")).FullName);
        public virtual Java.IO.File GetExternalFilesDir(string type) =>
            new Java.IO.File(type == null ? Device.ExternalFilesDir : Directory.CreateDirectory(Path.Combine(Device.ExternalFilesDir, type)).FullName);
        public virtual Java.Lang.Object GetSystemService(string name) => Device.SystemService(name);
        public virtual void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);
        public virtual void SendBroadcast(Intent intent) => Device.SendBroadcast(intent);
        /// <summary>
        /// Always returns null in this stub, as no sticky broadcast is kept; Android returns the
        /// latest sticky broadcast matching the filter when there is one.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { Device.RegisterReceiver(this, receiver, filter); return null; }
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Device.UnregisterReceiver(receiver);
        public string GetString(int resId) => Resources.GetString(resId);
        public Permission CheckSelfPermission(string permission) => Device.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(set, attrs);
    }

    public class ContextWrapper : Context { }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1, GrantWriteUriPermission = 0x2, ClearTask = 0x8000, NoAnimation = 0x10000,
        ReorderToFront = 0x20000, ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000, NoHistory = 0x40000000,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type) { ClassType = type; ClassName = type.FullName; PackageName = Device.PackageName; }
        public ComponentName(string package, string className) { PackageName = package; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
        /// <summary>Stand-in: the .NET type named, when the component is the app's own.</summary>
        public Type ClassType { get; }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraBcc = "android.intent.extra.BCC";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Bundle extras = new Bundle();
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, System.Type type) { Component = new ComponentName(packageContext, type); }
        public Intent(Intent other)
        {
            Action = other.Action; Data = other.Data; Type = other.Type; Flags = other.Flags; Component = other.Component;
            Selector = other.Selector; Categories.AddRange(other.Categories); PutExtras(other.extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; set; }
        public Intent Selector { get; set; }
        public List<string> Categories { get; } = new List<string>();
        public Bundle Extras => extras.IsEmpty ? null : new Bundle(extras);

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        public Intent SetClass(Context context, System.Type type) { Component = new ComponentName(context, type); return this; }

        public Intent PutExtra(string name, string value) { extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { extras.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, int value) { extras.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { extras.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { extras.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { extras.PutParcelable(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { extras.PutBundle(name, value); return this; }
        public Intent PutExtras(Bundle bundle) { if (bundle != null) foreach (var k in bundle.KeySet()) extras.Values[k] = bundle.Get(k); return this; }
        public Intent ReplaceExtras(Bundle bundle) { extras.Values.Clear(); return PutExtras(bundle); }
        public bool HasExtra(string name) => extras.ContainsKey(name);
        public void RemoveExtra(string name) => extras.Remove(name);
        public string GetStringExtra(string name) => extras.GetString(name);
        public string[] GetStringArrayExtra(string name) => extras.GetStringArray(name);
        public int GetIntExtra(string name, int defaultValue) => extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras.GetBoolean(name, defaultValue);
        public Java.Lang.Object GetParcelableExtra(string name) => extras.GetParcelable(name);
        public Bundle GetBundleExtra(string name) => extras.GetBundle(name);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title) => CreateChooser(target, title?.ToString());

        /// <summary>
        /// Categories and the component's package are not compared in this stub, whereas Android's
        /// filterEquals compares categories and the full component as well; intents that differ
        /// only in category count as equal here, so PendingIntent lookups reuse one entry for them.
        /// </summary>
        internal bool FilterEquals(Intent o) => Action == o.Action && Data?.ToString() == o.Data?.ToString()
            && Type == o.Type && Component?.ClassName == o.Component?.ClassName;

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("action " + Action);
            if (Data != null) parts.Add("data " + Data);
            if (Type != null) parts.Add("type " + Type);
            if (Component != null) parts.Add("component " + Component.ClassName);
            if (Selector != null) parts.Add("selector (" + Selector + ")");
            foreach (var k in extras.KeySet())
            {
                var v = extras.Get(k);
                parts.Add(k.Replace("android.intent.extra.", "") + "=" + (v is string[] a ? "[" + string.Join(", ", a) + "]" : v?.ToString()));
            }
            return "Intent(" + string.Join("; ", parts) + ")";
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { actions.Add(action); }
        public void AddAction(string action) => actions.Add(action);
        public bool HasAction(string action) => actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public interface IDialogInterface { void Cancel(); void Dismiss(); }

    public enum DialogButtonType { Neutral = -3, Negative = -2, Positive = -1 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class ActivityNotFoundException : AndroidRuntimeException { public ActivityNotFoundException(string message) : base(message) { } }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        /// <summary>name may be "name", "type/name" or "package:type/name".</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (name.Contains(':')) name = name.Substring(name.IndexOf(':') + 1);
            if (name.Contains('/')) { defType = name.Substring(0, name.IndexOf('/')); name = name.Substring(name.IndexOf('/') + 1); }
            return Device.ResourceId(defType, name, false);
        }
        public string GetResourceEntryName(int id) => Device.ResourceName(id)?.Name ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
        public string GetResourceTypeName(int id) => Device.ResourceName(id)?.Kind ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
        public string GetResourceName(int id) => Device.PackageName + ":" + GetResourceTypeName(id) + "/" + GetResourceEntryName(id);
        public string GetString(int id) => Device.StringResource(GetResourceEntryName(id)) ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
        public string GetString(int id, params object[] args) => string.Format(GetString(id), args);

        public class NotFoundException : AndroidRuntimeException { public NotFoundException(string message) : base(message) { } }
    }

    /// <summary>Files under the app's Assets folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
        internal static string PathOf(string fileName) => Path.Combine(Device.AppFolder, "Assets", fileName);
        public Stream Open(string fileName) => File.Exists(PathOf(fileName)) ? File.OpenRead(PathOf(fileName)) : throw new FileNotFoundException(fileName);
        public string[] List(string path) => Directory.Exists(PathOf(path)) ? Directory.GetFileSystemEntries(PathOf(path)).Select(Path.GetFileName).ToArray() : new string[0];
    }

    /// <summary>Values of styleable attributes: index i of the styleable names the attribute
    /// (through its Styleable_attr index constant, or the Attribute class), read from the view's XML.</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly IAttributeSet set; readonly int[] attrs;
        internal TypedArray(IAttributeSet set, int[] attrs) { this.set = set; this.attrs = attrs ?? new int[0]; }
        public int Length() => attrs.Length;
        public string GetString(int index)
        {
            var name = Device.StyleableAttributeName(attrs, index);
            return name == null || set == null ? null : set.GetAttributeValue(null, name);
        }
        public bool HasValue(int index) => GetString(index) != null;
        public bool GetBoolean(int index, bool defaultValue) => bool.TryParse(GetString(index), out var b) ? b : defaultValue;
        public int GetInt(int index, int defaultValue) => int.TryParse(GetString(index), out var i) ? i : defaultValue;
        public void Recycle() { }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5 }
    [Flags]
    public enum ConfigChanges { Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 0x10, KeyboardHidden = 0x20, Navigation = 0x40, Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }
    [Flags]
    public enum PackageInfoFlags { Activities = 1, Receivers = 2, Services = 4, Providers = 8, Permissions = 0x1000, MetaData = 0x80 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long LongVersionCode => VersionCode;
    }

    /// <summary>Knows the app itself (from its manifest) and the store app when the device has one.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == Device.PackageName)
                return new PackageInfo { PackageName = packageName, VersionName = Device.VersionName, VersionCode = Device.VersionCode };
            // Any other installed package reports the fixed version "1.0" with code 1 in this
            // stub, whereas Android reports that package's real version.
            if (Device.InstalledApps.Contains(packageName)) return new PackageInfo { PackageName = packageName, VersionName = "1.0", VersionCode = 1 };
            throw new NameNotFoundException(packageName);
        }
        public class NameNotFoundException : AndroidException { public NameNotFoundException(string name) : base(name) { } }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IParcelable
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;
        public string SchemeSpecificPart => text.Contains(':') ? text.Substring(text.IndexOf(':') + 1) : text;
        public string Path => System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? System.Uri.UnescapeDataString(u.AbsolutePath) : null;
        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public long Time { get; set; }
    }

    /// <summary>The device's GPS: on unless the device is told otherwise; fixes come from Device.Gps.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        /// <summary>
        /// Both branches read the same flag, so the network provider is on or off together with GPS
        /// in this stub, whereas Android reports each provider's state separately.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider == GpsProvider ? Device.GpsEnabled : Device.GpsEnabled;
        public Location GetLastKnownLocation(string provider) => Device.LastLocation is { } l
            ? new Location(provider) { Latitude = l.Latitude, Longitude = l.Longitude, Time = Java.Util.Date.Of(l.Time) } : null;
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}
