/*
 * Android side of IPlatformService: reads the app's version name and version code from the package
 * manager, asks the user to review the app and opens its store page. DisplayAppRatingView turns
 * the callback-based alert into an awaitable task through a TaskCompletionSource, and a true
 * answer also posts OpenAppStore to the main thread. OpenAppStore uses a market link when the
 * store package is found and falls back to the web listing when no activity can open that link.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Content;
using ZenveZa.Services;
using Android.Net;
using Java.Lang;
using Android.Content.PM;

namespace ZenveZa.Droid.Services
{
    using Java.Lang;
    using ZenveZa.Helpers;
    using Xamarin.Essentials;

    internal class PlatformService : IPlatformService
    {
        /// <summary>
        /// Version.Parse needs a numeric version name; "1.2.3" parses, while "1.2.3-beta" throws
        /// FormatException.
        /// </summary>
        public Version AppVersion => Version.Parse(Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName);

        public string BuildNumber => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionCode.ToString();

        /// <summary>
        /// Completes with the user's answer: true for "Review App", false for "Remind me later".
        /// </summary>
        public Task<bool> DisplayAppRatingView()
        {
            var answer = new TaskCompletionSource<bool>();
            Action<bool> action = async (result) =>
            {
                if (result)
                {
                   MainThread.BeginInvokeOnMainThread(() => 
                   {
                       OpenAppStore();
                   });
                }
                System.Console.WriteLine("App Rater:" + result);
                // TrySetResult keeps the first answer and ignores any later call.
                answer.TrySetResult(result);
            };

            SACCommonUtility.DisplayAlertWithActionAsync(message: null, "Could you take a minute to Review this app?", "Remind me later", "Review App", action);
            return answer.Task;
        }

        public bool IsMailAccountConfigured() => true;

        void OpenAppStore()
        {
            string url = "market://details?id=" + Application.Context?.PackageName;
            try
            {
                // Throws NameNotFoundException when the store package isn't installed; that case
                // is only logged and nothing opens.
                Application.Context.PackageManager.GetPackageInfo("com.android.vending", PackageInfoFlags.Activities);
                // NewTask is needed because the activity is started from the application context,
                // not from an activity.
                var intent = new Intent(Intent.ActionView).SetData(Android.Net.Uri.Parse(url)).SetFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException nf)
            {
                System.Console.WriteLine(nf.Message);
            }
            catch (ActivityNotFoundException noMarket)
            { 
                if (!string.IsNullOrEmpty(Application.Context?.PackageName))
                {
                    string googlePlayStorePath = "https://play.google.com/store/apps/details?id=" + Application.Context?.PackageName;
                    var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(googlePlayStorePath));
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.ClearTask);
                    Application.Context.StartActivity(intent);
                }
            }
        }
    }
}
