// Stand-in for Android (Mono.Android): Android.App — activities and the application run by the
// stand-in device; dialogs held on it until answered; notifications, pending intents and alarms recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public bool HardwareAccelerated { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    public class Application : ContextWrapper
    {
        /// <summary>The application context of the running app.</summary>
        public static Context Context => Device.AppContext;
        public Application() { }
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
    }

    public class Activity : ContextWrapper
    {
        internal enum Step { New, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal Step State;
        internal bool Finishing;
        internal Activity ResultTo;
        internal int ResultRequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal readonly List<(int Code, Result Result, Intent Data)> PendingResults = new List<(int, Result, Intent)>();

        public Intent Intent { get; set; }
        public bool IsFinishing => Finishing;
        public bool IsDestroyed => State == Step.Destroyed;
        public Application Application => Device.AppContext;
        public string Title { get; set; }
        public View CurrentFocus { get; internal set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater(this);
        /// <summary>Stand-in: the root of the view tree set by SetContentView.</summary>
        public View ContentView { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        internal void DoCreate(Bundle b) => OnCreate(b);
        internal void DoStart() => OnStart();
        internal void DoRestart() => OnRestart();
        internal void DoResume() => OnResume();
        internal void DoPause() => OnPause();
        internal void DoStop() => OnStop();
        internal void DoDestroy() => OnDestroy();
        internal void DoNewIntent(Intent i) => OnNewIntent(i);
        internal void DoActivityResult(int code, Result result, Intent data) => OnActivityResult(code, result, data);

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public virtual void SetContentView(View view) { ContentView = view; }
        public virtual View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public override void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(this, intent, requestCode);
        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
        public virtual void Finish() => Device.Finish(this);
        public void RunOnUiThread(Action action) { if (Device.IsOnUiThread) action(); else Device.Post(action); }
        public void RequestPermissions(string[] permissions, int requestCode) => Device.RequestPermissions(this, permissions, requestCode);
        public override string ToString() => GetType().Name;
    }

    /// <summary>A dialog shown as a DeviceDialog until its user answers or cancels it.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal DeviceDialog Shown;
        public Dialog(Context context) { Context = context; }
        public Context Context { get; }
        public bool IsShowing => Shown != null && Device.Dialogs.Contains(Shown);
        protected string title, message;
        protected bool cancelable = true;
        public void SetTitle(string title) => this.title = title;
        public void SetCancelable(bool flag) => cancelable = flag;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        internal virtual DeviceDialog Describe() => new DeviceDialog { Title = title, Message = message };
        public virtual void Show()
        {
            if (IsShowing) return;
            Shown = Describe();
            Shown.Cancelable = cancelable;
            Shown.Source = this;
            Shown.OnCancel = () => { CancelEvent?.Invoke(this, EventArgs.Empty); Dismiss(); };
            Device.Show(Shown);
        }
        public void Dismiss()
        {
            var d = Shown; Shown = null;
            if (d == null) return;
            Device.Dialogs.Remove(d);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
        public void Cancel() => Shown?.OnCancel?.Invoke();
    }

    public class AlertDialog : Dialog
    {
        internal readonly List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, int, EventHandler<DialogClickEventArgs>)>();
        protected AlertDialog(Context context) : base(context) { }
        public void SetMessage(string message) => this.message = message;

        internal override DeviceDialog Describe()
        {
            var d = base.Describe();
            d.Buttons.AddRange(Buttons.Select(b => b.Text));
            d.OnAnswer = text =>
            {
                var b = Buttons.First(x => x.Text == text);
                b.Handler?.Invoke(this, new DialogClickEventArgs(b.Which));
                Dismiss();
            };
            return d;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;
            public Builder(Context context) { dialog = new AlertDialog(context); }
            public Builder SetTitle(string title) { dialog.title = title; return this; }
            public Builder SetTitle(int titleId) { dialog.title = dialog.Context.GetString(titleId); return this; }
            public Builder SetMessage(string message) { dialog.message = message; return this; }
            public Builder SetMessage(int messageId) { dialog.message = dialog.Context.GetString(messageId); return this; }
            public Builder SetCancelable(bool cancelable) { dialog.cancelable = cancelable; return this; }
            /// <summary>
            /// The icon id is ignored in this stub, so the shown dialog carries no icon, whereas
            /// Android displays the icon in the dialog's title area.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            Builder Button(string text, int which, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.RemoveAll(b => b.Which == which);
                dialog.Buttons.Add((text, which, handler));
                return this;
            }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, (int)DialogButtonType.Positive, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, (int)DialogButtonType.Negative, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, (int)DialogButtonType.Neutral, handler);
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    /// <summary>Answered by Device.Date (or its OK button: the date shown); the date is kept within MinDate/MaxDate.</summary>
    public class DatePickerDialog : AlertDialog
    {
        readonly IOnDateSetListener listener;
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            if (callBack != null) DateSet += callBack;
        }
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : this(context, (EventHandler<DateSetEventArgs>)null, year, month, dayOfMonth)
        {
            this.listener = listener;
        }
        public DatePicker DatePicker { get; }
        public event EventHandler<DateSetEventArgs> DateSet;
        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        internal override DeviceDialog Describe()
        {
            var d = new DeviceDialog { Kind = "date", Title = title ?? "Pick a date" };
            d.Buttons.Add("Cancel"); d.Buttons.Add("OK");
            d.Message = "shows " + DatePicker.Date.ToString("yyyy-MM-dd") + Limits();
            d.OnDate = date =>
            {
                var chosen = DatePicker.Clamp(date);
                DatePicker.UpdateDate(chosen.Year, chosen.Month - 1, chosen.Day);
                Device.Dialogs.Remove(d);
                listener?.OnDateSet(DatePicker, chosen.Year, chosen.Month - 1, chosen.Day);
                DateSet?.Invoke(this, new DateSetEventArgs(DatePicker, chosen.Year, chosen.Month - 1, chosen.Day));
                Dismiss();
            };
            d.OnAnswer = button => { if (button == "OK") d.OnDate(DatePicker.Date); else Cancel(); };
            return d;
        }
        string Limits() =>
            (DatePicker.MinDate > DatePicker.DefaultMin ? ", from " + DatePicker.ToDate(DatePicker.MinDate).ToString("yyyy-MM-dd") : "")
            + (DatePicker.MaxDate < DatePicker.DefaultMax ? ", until " + DatePicker.ToDate(DatePicker.MaxDate).ToString("yyyy-MM-dd") : "");

        public interface IOnDateSetListener { void OnDateSet(DatePicker view, int year, int month, int dayOfMonth); }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DatePicker view, int year, int monthOfYear, int dayOfMonth)
            { View = view; Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
            public DatePicker View { get; }
            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance) { Id = id; Name = name?.ToString(); Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    /// <summary>A built notification; once posted, the device records it in LeftApp with its id.</summary>
    public class Notification : Java.Lang.Object
    {
        public int Id { get; internal set; }
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public string BigText { get; internal set; }
        public string ChannelId { get; internal set; }
        public int SmallIcon { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public override string ToString() => "notification #" + Id + " \"" + ContentTitle + "\": " + (BigText ?? ContentText);

        public abstract class Style : Java.Lang.Object { }
        public class BigTextStyle : Style
        {
            internal string Text, Title;
            public BigTextStyle BigText(string text) { Text = text; return this; }
            public BigTextStyle SetBigContentTitle(string title) { Title = title; return this; }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();
            public Builder(Context context) { }
            public Builder(Context context, string channelId) { n.ChannelId = channelId; }
            public Builder SetContentTitle(string title) { n.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { n.ContentText = text; return this; }
            public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
            /// <summary>
            /// Only the big text is kept here; a title given by SetBigContentTitle is dropped,
            /// whereas Android shows that title in place of the content title when the notification
            /// is expanded.
            /// </summary>
            public Builder SetStyle(Style style) { if (style is BigTextStyle b) n.BigText = b.Text; return this; }
            public Builder SetChannelId(string channelId) { n.ChannelId = channelId; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            /// <summary>
            /// The priority is ignored in this stub, unlike Android, which stores it on the built
            /// notification.
            /// </summary>
            public Builder SetPriority(int priority) => this;
            public Notification Build() => n;
        }
    }

    /// <summary>Posted notifications leave the app (Device.LeftApp); from API 26 one without a created channel is dropped, as Android does.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Only the channel id is kept; the name, importance and description are not stored here,
        /// whereas Android keeps them as the channel's settings.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) => Device.Channels.Add(channel.Id);
        public void Notify(int id, Notification notification)
        {
            if ((int)Build.VERSION.SdkInt >= 26 && !Device.Channels.Contains(notification.ChannelId ?? ""))
            {
                Android.Util.Log.Warn("NotificationService", "No Channel found for notification #" + id + " (channel " + notification.ChannelId + "): not posted");
                return;
            }
            notification.Id = id;
            Device.Record(notification);
        }
        /// <summary>
        /// Cancelling does nothing in this stub, so a notification recorded by Notify stays
        /// recorded, whereas Android removes the posted notification with this id.
        /// </summary>
        public void Cancel(int id) { }
        /// <summary>
        /// Also does nothing here, while Android removes all of the app's posted notifications.
        /// </summary>
        public void CancelAll() { }
    }

    [Flags]
    public enum PendingIntentFlags { Mutable = 0x2000000, Immutable = 0x4000000, UpdateCurrent = 0x8000000, CancelCurrent = 0x10000000, NoCreate = 0x20000000, OneShot = 0x40000000 }

    /// <summary>As on Android, an equal request (kind, request code, intent filter) gives the same PendingIntent;
    /// UpdateCurrent replaces its extras.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        internal static readonly List<PendingIntent> All = new List<PendingIntent>();
        PendingIntent(string kind, int code, Intent intent) { Kind = kind; RequestCode = code; Intent = intent; }
        /// <summary>Stand-in: "activity" or "broadcast".</summary>
        public string Kind { get; }
        public int RequestCode { get; }
        /// <summary>Stand-in: the intent it sends.</summary>
        public Intent Intent { get; private set; }

        static PendingIntent Get(string kind, int code, Intent intent, PendingIntentFlags flags)
        {
            lock (All)
            {
                var old = All.FirstOrDefault(p => p.Kind == kind && p.RequestCode == code && p.Intent.FilterEquals(intent));
                if (old != null && flags.HasFlag(PendingIntentFlags.CancelCurrent)) { All.Remove(old); old = null; }
                if (old != null) { if (flags.HasFlag(PendingIntentFlags.UpdateCurrent)) old.Intent = new Intent(intent); return old; }
                if (flags.HasFlag(PendingIntentFlags.NoCreate)) return null;
                // OneShot and Immutable have no effect in this stub: the pending intent stays in
                // All after Send and can be sent again, whereas Android lets a one-shot pending
                // intent be sent only once.
                var p = new PendingIntent(kind, code, new Intent(intent));
                All.Add(p);
                return p;
            }
        }
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get("activity", requestCode, intent, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get("broadcast", requestCode, intent, flags);
        public void Send() => Device.Send(this);
        public void Cancel() { lock (All) All.Remove(this); }
        public override string ToString() => Kind + " " + Intent;
    }

    public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

    /// <summary>Alarms are recorded (Device.Alarms, Device.LeftApp) and fired when the device's user asks (Device.Alarm()).</summary>
    public class AlarmManager : Java.Lang.Object
    {
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Device.SetAlarm(type, triggerAtMillis, operation);
        /// <summary>
        /// SetExact and the AllowWhileIdle variants act exactly as Set here, whereas on Android Set
        /// may deliver later than asked and the other variants differ in exactness and in firing
        /// while the device is idle.
        /// </summary>
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => Set(type, triggerAtMillis, operation);
        public void SetAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Set(type, triggerAtMillis, operation);
        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Set(type, triggerAtMillis, operation);
        public void Cancel(PendingIntent operation) { lock (Device.Alarms) Device.Alarms.RemoveAll(a => a.Operation == operation); }
    }
}
