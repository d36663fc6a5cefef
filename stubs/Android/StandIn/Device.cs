// Stand-in device: not part of the Android API. It is the plain device the app runs on here
// (no drawing): its data folder, its UI thread, the dialogs it holds open until its user
// answers them, the picture its camera is pointed at, and a record of what left the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.StandIn
{
    public static partial class Device
    {
        /// <summary>The one folder chosen by whoever starts the device.</summary>
        public static string DataFolder { get; set; }

        /// <summary>Files dir (the database lives here).</summary>
        public static string FilesDir => Directory.CreateDirectory(Path.Combine(DataFolder, "files")).FullName;

        /// <summary>External files dir (photos and PDFs).</summary>
        public static string ExternalFilesDir => Directory.CreateDirectory(Path.Combine(DataFolder, "external")).FullName;

        /// <summary>The JPEG the user points the camera at; null means the user cancels.</summary>
        public static string CameraPicture { get; set; }

        /// <summary>Dialogs open on the screen, oldest first, until answered.</summary>
        public static readonly List<DeviceDialog> Dialogs = new List<DeviceDialog>();

        /// <summary>What left the app: foreign intents (Intent), notifications (Notification),
        /// alarms (ScheduledAlarm) and toasts (Toast), oldest first.</summary>
        public static readonly List<object> LeftApp = new List<object>();

        /// <summary>Shows a dialog until its user answers it.</summary>
        public static void Show(DeviceDialog dialog) { lock (Dialogs) Dialogs.Add(dialog); }

        /// <summary>The app's assembly and the folder it was built into (its manifest, Resources and Assets lie there).</summary>
        public static Assembly AppAssembly { get; private set; }
        public static string AppFolder { get; private set; }
        /// <summary>From the manifest.</summary>
        public static string PackageName { get; private set; }
        public static string VersionName { get; private set; }
        public static int VersionCode { get; private set; }
        /// <summary>FileProvider authorities from the manifest, each with its paths file (Resources/xml), or null.</summary>
        public static readonly Dictionary<string, string> Providers = new Dictionary<string, string>();
        /// <summary>Other apps' packages the device has: the store app, so a market intent leaves the app.</summary>
        public static readonly HashSet<string> InstalledApps = new HashSet<string> { "com.android.vending" };
        /// <summary>Permissions granted so far (the device grants each one asked for).</summary>
        public static readonly HashSet<string> Granted = new HashSet<string>();
        /// <summary>Exceptions the app let through (on Android each would end the app; here it goes on).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Alarms set and not fired yet.</summary>
        public static readonly List<ScheduledAlarm> Alarms = new List<ScheduledAlarm>();
        public static bool GpsEnabled { get; set; } = true;
        public static (double Latitude, double Longitude, DateTime Time)? LastLocation { get; private set; }
        public static bool KeyboardShown { get; set; }
        public static Application AppContext { get; private set; }

        /// <summary>Raised on the UI thread when the user gives a GPS fix (Gps input).</summary>
        public static event Action<double, double> LocationChanged;
        /// <summary>Raised after Quit, when every activity is destroyed.</summary>
        public static event Action Stopped;

        internal static readonly HashSet<string> Channels = new HashSet<string>();
        static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();
        static readonly HashSet<string> manifestNames = new HashSet<string>();

        /// <summary>Puts the app on the device (data folder as given) and starts its launcher activity
        /// ([Activity(MainLauncher = true)]); returns when the app is idle.</summary>
        public static void Start(Assembly appAssembly, string dataFolder)
        {
            if (Running) Quit();
            EnsureUiThread();
            lock (Dialogs) Dialogs.Clear();
            lock (LeftApp) LeftApp.Clear();
            lock (Alarms) Alarms.Clear();
            lock (PendingIntent.All) PendingIntent.All.Clear();
            Errors.Clear(); Channels.Clear(); receivers.Clear(); stack.Clear(); foreign.Clear(); Granted.Clear();
            CameraPicture = null; LastLocation = null; KeyboardShown = false; snapshot = new Activity[0];
            DataFolder = Directory.CreateDirectory(dataFolder).FullName;
            AppAssembly = appAssembly;
            AppFolder = Path.GetDirectoryName(appAssembly.Location);
            foreach (var name in appAssembly.GetReferencedAssemblies()) try { Assembly.Load(name); } catch (Exception) { }
            LoadResources(appAssembly);
            ReadManifest();
            var launcher = Loadable(appAssembly).FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("the app has no [Activity(MainLauncher = true)]");
            Run(() =>
            {
                var appType = Loadable(appAssembly).FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ApplicationAttribute>() != null);
                AppContext = appType == null ? new Application()
                    : (Application)(appType.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }) is { } c
                        ? c.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(appType, true));
                AppContext.OnCreate();
                StartActivity(AppContext, new Intent(AppContext, launcher).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask), -1);
            });
        }

        /// <summary>Ends the app: every activity paused, stopped and destroyed, top first.</summary>
        public static void Quit()
        {
            if (uiThread == null) return;
            Run(() =>
            {
                lock (Dialogs) Dialogs.Clear();
                Volatile.Write(ref operations, 0); // what the app awaited ends with its process
                foreign.Clear();
                foreach (var a in stack.AsEnumerable().Reverse().ToList())
                {
                    a.Finishing = true;
                    if (a.State == Activity.Step.Resumed) Step(a, Activity.Step.Paused);
                    if (a.State != Activity.Step.Stopped && a.State != Activity.Step.Created) Step(a, Activity.Step.Stopped);
                    Step(a, Activity.Step.Destroyed);
                    stack.Remove(a);
                }
                Changed();
            });
            Stopped?.Invoke();
        }

        static void ReadManifest()
        {
            var path = Path.Combine(AppFolder, "AndroidManifest.xml");
            if (!File.Exists(path)) throw new FileNotFoundException("the app's AndroidManifest.xml is not beside its assembly", path);
            var root = XDocument.Load(path).Root;
            XNamespace a = View.AndroidNs;
            PackageName = (string)root.Attribute("package");
            VersionName = (string)root.Attribute(a + "versionName") ?? "1.0";
            VersionCode = int.TryParse((string)root.Attribute(a + "versionCode"), out var code) ? code : 1;
            Providers.Clear(); manifestNames.Clear();
            foreach (var e in root.Descendants().Where(e => e.Name.LocalName is "activity" or "receiver"))
                manifestNames.Add(((string)e.Attribute(a + "name") ?? "").TrimStart('.'));
            foreach (var p in root.Descendants("provider"))
            {
                var res = p.Elements("meta-data").Select(m => (string)m.Attribute(a + "resource")).FirstOrDefault(r => r != null && r.StartsWith("@xml/"));
                foreach (var authority in ((string)p.Attribute(a + "authorities") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
                    Providers[authority] = res == null ? null : FileFor("xml", res.Substring(5));
            }
        }

        static bool Declared(Type t) => manifestNames.Contains(t.FullName) || manifestNames.Contains(t.Name)
            || (t.GetCustomAttribute<Android.Runtime.RegisterAttribute>() is { } r && manifestNames.Contains(r.Name.Replace('/', '.')));

        internal static void Record(object what) { lock (LeftApp) LeftApp.Add(what); }

        internal static Java.Lang.Object SystemService(string name) => name switch
        {
            Context.AlarmService => alarmManager,
            Context.InputMethodService => inputMethodManager,
            Context.LocationService => locationManager,
            Context.NotificationService => notificationManager,
            Context.LayoutInflaterService => LayoutInflater.From(AppContext),
            _ => null,
        };
        static readonly AlarmManager alarmManager = new AlarmManager();
        static readonly Android.Views.InputMethods.InputMethodManager inputMethodManager = new Android.Views.InputMethods.InputMethodManager();
        static readonly Android.Locations.LocationManager locationManager = new Android.Locations.LocationManager();
        static readonly NotificationManager notificationManager = new NotificationManager();

        // ---- broadcasts, pending intents, alarms, permissions ----

        internal static void RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter) { lock (receivers) receivers.Add((context, receiver, filter)); }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
                if (receivers.RemoveAll(r => r.Receiver == receiver) == 0) throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>Delivered later on the UI thread: to a [BroadcastReceiver] class the intent names, else to
        /// the registered receivers whose filter has its action.</summary>
        internal static void SendBroadcast(Intent intent)
        {
            var copy = new Intent(intent);
            var type = copy.Component?.ClassType;
            Post(() =>
            {
                if (type != null)
                {
                    if (!typeof(BroadcastReceiver).IsAssignableFrom(type) || (type.GetCustomAttribute<BroadcastReceiverAttribute>() == null && !Declared(type)))
                    {
                        Android.Util.Log.Warn("BroadcastQueue", "Unable to deliver " + copy + ": no receiver " + type.FullName + " declared");
                        return;
                    }
                    var r = (BroadcastReceiver)Activator.CreateInstance(type, true);
                    Guard(() => r.OnReceive(AppContext, copy));
                    return;
                }
                List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> now;
                lock (receivers) now = receivers.Where(r => r.Filter.HasAction(copy.Action)).ToList();
                foreach (var r in now)
                {
                    bool still; lock (receivers) still = receivers.Contains(r);
                    if (still) Guard(() => r.Receiver.OnReceive(r.Context, copy));
                }
            });
        }

        internal static void Send(PendingIntent p)
        {
            if (p.Kind == "broadcast") SendBroadcast(p.Intent);
            else Post(() => StartActivity(AppContext, new Intent(p.Intent).AddFlags(ActivityFlags.NewTask), -1));
        }

        internal static void SetAlarm(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            var when = type is AlarmType.Rtc or AlarmType.RtcWakeup
                ? DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis).LocalDateTime
                : DateTime.Now.AddMilliseconds(triggerAtMillis - Android.OS.SystemClock.ElapsedRealtime());
            var alarm = new ScheduledAlarm(type, triggerAtMillis, when, operation);
            lock (Alarms) { Alarms.RemoveAll(x => x.Operation == operation); Alarms.Add(alarm); }
            Record(alarm);
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            lock (Granted) foreach (var p in permissions) Granted.Add(p);
            Post(() => Guard(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Android.Content.PM.Permission.Granted).ToArray())));
        }
    }

    /// <summary>A dialog held open on the device; Answer presses one of its buttons.</summary>
    public class DeviceDialog
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public List<string> Buttons { get; } = new List<string>();
        public Action<string> OnAnswer { get; set; }

        /// <summary>"alert", "date" (answered by Device.Date) or "menu" (answered by Device.Menu); others may use their own.</summary>
        public string Kind { get; set; } = "alert";
        /// <summary>Back closes it (and calls OnCancel) when true; else back does nothing while it is open.</summary>
        public bool Cancelable { get; set; }
        public Action OnCancel { get; set; }
        /// <summary>Menu item id names (Kind "menu"); OnItem clicks one.</summary>
        public List<string> Items { get; } = new List<string>();
        public Action<string> OnItem { get; set; }
        /// <summary>Picks a date (Kind "date").</summary>
        public Action<DateTime> OnDate { get; set; }
        /// <summary>The Android object shown (AlertDialog, DatePickerDialog, PopupMenu), if any.</summary>
        public object Source { get; set; }

        public void Answer(string button)
        {
            lock (Device.Dialogs) Device.Dialogs.Remove(this);
            OnAnswer?.Invoke(button);
        }

        public override string ToString()
        {
            var s = Kind + (Title != null ? " \"" + Title + "\"" : "") + (Message != null ? ": " + Message : "");
            if (Kind == "menu") return s + " " + string.Join(" | ", Items.Select((id, i) => id + (i < Buttons.Count ? " \"" + Buttons[i] + "\"" : "")));
            return s + " " + string.Join(" ", Buttons.Select(b => "[" + b + "]"));
        }
    }

    /// <summary>An alarm set through AlarmManager; Device.Alarm() fires it (sends its PendingIntent).</summary>
    public class ScheduledAlarm
    {
        public ScheduledAlarm(AlarmType type, long triggerAtMillis, DateTime when, PendingIntent operation)
        { Type = type; TriggerAtMillis = triggerAtMillis; When = when; Operation = operation; }
        public AlarmType Type { get; }
        public long TriggerAtMillis { get; }
        /// <summary>Local time it is due.</summary>
        public DateTime When { get; }
        public PendingIntent Operation { get; }
        public bool Fired { get; internal set; }
        public override string ToString() => "alarm at " + When.ToString("yyyy-MM-dd HH:mm") + (Fired ? " (fired)" : "") + " -> " + Operation;
    }

    /// <summary>An input the device cannot carry out (no such view, no dialog to answer...).</summary>
    public class DeviceInputException : InvalidOperationException
    {
        public DeviceInputException(string message) : base(message) { }
    }
}
