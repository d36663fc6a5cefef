// Stand-in device: not part of the Android API. The activity stack and its lifecycle, and the
// foreign activities (other apps) the app starts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

namespace Android.StandIn
{
    public static partial class Device
    {
        sealed class Foreign { public Intent Intent; public Activity Caller; public int RequestCode; }

        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<Foreign> foreign = new List<Foreign>();
        static volatile Activity[] snapshot = new Activity[0];

        /// <summary>The app's activities, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities => snapshot;
        /// <summary>The activity on top of the app's stack (the last one not finishing), or null.</summary>
        public static Activity TopActivity => snapshot.LastOrDefault(a => !a.Finishing) ?? snapshot.LastOrDefault();
        /// <summary>Other apps' activities the app opened and the user has not come back from, oldest first.</summary>
        public static IReadOnlyList<Intent> ForeignActivities => foreign.Select(f => f.Intent).ToList();
        public static bool Running => snapshot.Length > 0;

        /// <summary>Makes the activity for an intent (default: its type's constructor); MvvmCross may set it.</summary>
        public static Func<Type, Intent, Activity> ActivityFactory { get; set; }
        /// <summary>Raised on the UI thread for a new activity, before its OnCreate (its Intent is set).</summary>
        public static event Action<Activity> ActivityCreated;
        /// <summary>Raised on the UI thread after each lifecycle step: "OnCreate", "OnStart", "OnResume",
        /// "OnPause", "OnStop", "OnDestroy".</summary>
        public static event Action<Activity, string> Lifecycle;

        static void Changed() => snapshot = stack.ToArray();

        /// <summary>As Context.StartActivity(ForResult): an app activity is created on the UI thread; another
        /// app's (mail, settings, browser...) is recorded in LeftApp and covers the app until Back.</summary>
        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            var type = intent.Component?.ClassType;
            if (type != null)
            {
                if (!typeof(Activity).IsAssignableFrom(type) || (type.GetCustomAttribute<ActivityAttribute>() == null && !Declared(type)))
                    throw new ActivityNotFoundException("Unable to find explicit activity class {" + PackageName + "/" + type.FullName + "}; have you declared this activity in your AndroidManifest.xml?");
                var caller = requestCode >= 0 ? from as Activity : null;
                var copy = new Intent(intent);
                Post(() => Launch(type, copy, caller, requestCode));
                return;
            }
            var target = intent.Action == Intent.ActionChooser && intent.GetParcelableExtra(Intent.ExtraIntent) is Intent t ? t : intent;
            if (target.Data?.Scheme == "market" && !InstalledApps.Contains("com.android.vending"))
                throw new ActivityNotFoundException("No Activity found to handle " + target);
            if (!(from is Activity) && !intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            Record(target);
            var f = new Foreign { Intent = target, Caller = from as Activity, RequestCode = requestCode };
            Post(() =>
            {
                var top = stack.LastOrDefault();
                if (top?.State == Activity.Step.Resumed) Step(top, Activity.Step.Paused);
                foreign.Add(f);
                if (top?.State == Activity.Step.Paused) Step(top, Activity.Step.Stopped);
            });
        }

        static void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var flags = intent.Flags;
            var singleTop = flags.HasFlag(ActivityFlags.SingleTop) || type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop;
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
                foreach (var a in stack.AsEnumerable().Reverse().ToList()) FinishNow(a, false);
            else if (flags.HasFlag(ActivityFlags.ClearTop) && stack.LastOrDefault(a => a.GetType() == type && !a.Finishing) is { } existing)
            {
                foreach (var a in stack.Skip(stack.IndexOf(existing) + 1).Reverse().ToList()) FinishNow(a, false);
                if (singleTop) { Guard(() => existing.DoNewIntent(intent)); ResumeTop(); return; }
                FinishNow(existing, false);
            }
            else if (singleTop && stack.LastOrDefault() is { } top && top.GetType() == type && !top.Finishing)
            {
                Guard(() => top.DoNewIntent(intent));
                return;
            }
            var previous = stack.LastOrDefault();
            if (previous?.State == Activity.Step.Resumed) Step(previous, Activity.Step.Paused);
            Activity activity = null;
            Guard(() => activity = ActivityFactory?.Invoke(type, intent) ?? (Activity)Activator.CreateInstance(type, true));
            if (activity == null) { ResumeTop(); return; }
            activity.Intent = intent;
            activity.ResultTo = caller;
            activity.ResultRequestCode = requestCode;
            stack.Add(activity);
            Changed();
            Guard(() => ActivityCreated?.Invoke(activity));
            Step(activity, Activity.Step.Created);
            if (!activity.Finishing && foreign.Count == 0)
            {
                Step(activity, Activity.Step.Started);
                Step(activity, Activity.Step.Resumed);
            }
            if (previous != null && previous.State == Activity.Step.Paused)
            {
                Step(previous, Activity.Step.Stopped);
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) FinishNow(previous, false);
            }
        }

        internal static void Finish(Activity activity)
        {
            if (activity.Finishing || activity.State == Activity.Step.Destroyed) return;
            activity.Finishing = true;
            Post(() => FinishNow(activity, true));
        }

        static void FinishNow(Activity a, bool resumeNext)
        {
            if (a.State == Activity.Step.Destroyed || !stack.Contains(a)) return;
            a.Finishing = true;
            var wasTop = stack.LastOrDefault() == a;
            if (a.State == Activity.Step.Resumed) Step(a, Activity.Step.Paused);
            stack.Remove(a);
            Changed();
            if (a.ResultTo != null && a.ResultRequestCode >= 0) a.ResultTo.PendingResults.Add((a.ResultRequestCode, a.ResultCode, a.ResultData));
            if (wasTop && resumeNext) ResumeTop();
            if (a.State == Activity.Step.Started || a.State == Activity.Step.Paused) Step(a, Activity.Step.Stopped);
            Step(a, Activity.Step.Destroyed);
        }

        /// <summary>Brings the top activity back to the front: OnRestart/OnStart as needed, results waiting for
        /// it (OnActivityResult), then OnResume.</summary>
        static void ResumeTop()
        {
            var top = stack.LastOrDefault();
            if (top == null || foreign.Count > 0 || top.State == Activity.Step.Resumed) return;
            if (top.State == Activity.Step.Stopped) { Guard(top.DoRestart); Step(top, Activity.Step.Started); }
            else if (top.State == Activity.Step.Created) Step(top, Activity.Step.Started);
            foreach (var r in top.PendingResults.ToList()) { top.PendingResults.Remove(r); Guard(() => top.DoActivityResult(r.Code, r.Result, r.Data)); }
            Step(top, Activity.Step.Resumed);
        }

        /// <summary>Back from another app: the app's top activity comes back (with OnActivityResult when the
        /// other app was started for a result; its result is Canceled, as a mail app gives).</summary>
        static void ReturnFromForeign()
        {
            var f = foreign.Last();
            foreign.Remove(f);
            if (f.Caller != null && f.RequestCode >= 0) f.Caller.PendingResults.Add((f.RequestCode, Result.Canceled, null));
            ResumeTop();
        }

        static void Step(Activity a, Activity.Step step)
        {
            string name = null;
            switch (step)
            {
                case Activity.Step.Created: name = "OnCreate"; Guard(() => a.DoCreate(null)); break;
                case Activity.Step.Started: name = "OnStart"; Guard(a.DoStart); break;
                case Activity.Step.Resumed: name = "OnResume"; Guard(a.DoResume); break;
                case Activity.Step.Paused: name = "OnPause"; Guard(a.DoPause); break;
                case Activity.Step.Stopped: name = "OnStop"; Guard(a.DoStop); break;
                case Activity.Step.Destroyed: name = "OnDestroy"; Guard(a.DoDestroy); break;
            }
            a.State = step;
            Guard(() => Lifecycle?.Invoke(a, name));
        }
    }
}
