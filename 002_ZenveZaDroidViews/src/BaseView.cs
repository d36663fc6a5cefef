/*
 * Base activity for the app's screens, handling runtime permissions, the back button, quitting the
 * app, the GPS check and simple alerts. Each instance registers its own quit receiver in OnCreate
 * and unregisters it in OnDestroy. A quit broadcast therefore finishes every BaseView that is
 * still registered. Subclasses call OverrideBackButtonToQuitApplication and set
 * AboutToQuitApplication to change what Back does. Subclasses call LocationAndStoragePermission
 * before using the camera or location.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Messenger;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Permission = Plugin.Permissions.Abstractions.Permission;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace ZenveZa.Droid.Views
{
    /// <summary>
    /// The activity stays in portrait and starts with the keyboard hidden. Orientation and screen
    /// size changes are declared as handled, so Android does not recreate the activity for them.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class BaseView : MvxActivity
    {
        /// <summary>
        /// These two flags work together in OnBackPressed. When AboutToQuitApplication is true,
        /// Back quits the app. Otherwise, when IsRequiredToOverrideBackButton is true, Back is
        /// ignored.
        /// </summary>
        public bool IsRequiredToOverrideBackButton = false, AboutToQuitApplication = false;
        Activity mActivity;
        public ImageView btn_right;
        /// <summary>
        /// Results are passed to Xamarin.Essentials so its pending permission requests can
        /// complete, then to the base activity.
        /// </summary>
        public override  void OnRequestPermissionsResult(int requestCode, String[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        }
        /// <summary>
        /// Returns true only when both Camera and Location end up Granted. For example, if Location
        /// was Granted and Camera was Denied before the request, one request is made for both. If
        /// Camera stays Denied, the settings alert is shown and the method returns false.
        /// </summary>
        protected async Task<bool> LocationAndStoragePermission()
        {

            PermissionStatus statusCamera = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            PermissionStatus statusLocation = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

            try
            {
                if (statusLocation != PermissionStatus.Granted || statusCamera != PermissionStatus.Granted)
                {
                    // A status is replaced only when the result dictionary contains a key for it,
                    // so a permission missing from the results keeps its earlier status.
                    var results = await requestPermission();
                    if (results.ContainsKey(Permission.Camera))
                    {
                        statusCamera = results[Permission.Camera];
                    }
                    if (results.ContainsKey(Permission.Location))
                    {
                        statusLocation = results[Permission.Location];
                    }
                }
                if (statusLocation == PermissionStatus.Granted && statusCamera == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (statusLocation != PermissionStatus.Unknown || statusCamera != PermissionStatus.Unknown)
                {
                    // Despite its name, this flag becomes true as soon as either permission is
                    // Denied.
                    Boolean allPermissionDenied = false;
                    var results = new Dictionary<Permission, PermissionStatus> { { Permission.Location, statusLocation }, { Permission.Camera, statusCamera } };
                    foreach (var permission in results)
                    {
                        if (permission.Value == PermissionStatus.Denied)
                        {
                            allPermissionDenied = true;
                            break;
                        }
                    }
                    if (allPermissionDenied)
                    {
                        // The Setting button opens this app's system details page, where the user
                        // can grant the permissions by hand.
                        SACCommonUtility.DisplayAlert("Ship a Car Direct needs Camera Location and, Storage Permission. Please enable from app's setting", "Error", "Setting", () =>
                        {
                            //Launch Setting
                            StartActivity(new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName)));
                        });
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception is only written to the console, and the method falls through to
                // return false.
                System.Console.WriteLine(ex);
            }
            return false;
        }
        private async Task<Dictionary<Permission, PermissionStatus>> requestPermission()
        {
            var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location, Permission.Camera});
            return results;
        }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            mActivity = this;
            // This receiver holds a reference to this activity and is unregistered in OnDestroy.
            receiver = new QuitApplicationReceiver(this);
            RegisterReceiver(receiver, new IntentFilter("com.velnelin.quit"));
            // This registers the activity with CrossCurrentActivity, which Plugin.Permissions uses
            // to find the foreground activity.
            CrossCurrentActivity.Current.Init(this, bundle);
        }

        public void HideSoftKeyboard()
        {
            // When no view has focus, there is no window token to pass, so nothing is done.
            if (this.CurrentFocus != null)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)this.GetSystemService(InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, 0);
            } 
        }

        protected override void OnResume()
        {
            base.OnResume();
            // This casts ViewModel to SACBaseViewModel, so every subclass's view model must derive
            // from that type or the cast throws.
            Setup.updateContext(this, (SACBaseViewModel)ViewModel);
        }

        protected void SetRightButtonImage(int id)
        {
            // The current layout must contain the imgv_right view before this is called.
            btn_right = FindViewById<ImageView>(Resource.Id.imgv_right);
            btn_right.SetBackgroundResource(id);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnregisterReceiver(receiver);
        }
        #region Override BackButton

        public void OverrideBackButtonToQuitApplication()
        {
            IsRequiredToOverrideBackButton = true;
        }
        /// <summary>
        /// If IsRequiredToOverrideBackButton is set but AboutToQuitApplication is not, pressing
        /// Back does nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            if (AboutToQuitApplication)
            {
                // The broadcast uses the same action that each BaseView's receiver filters on in
                // OnCreate, so every registered screen finishes.
                Intent quitIntent = new Intent();
                quitIntent.SetAction("com.velnelin.quit");
                SendBroadcast(quitIntent);
            }
            else if (!IsRequiredToOverrideBackButton)
                base.OnBackPressed();


        }

        #endregion

        #region Quit Application from anywhere

        public class QuitApplicationReceiver : BroadcastReceiver
        {
            Activity mActivity;

            public QuitApplicationReceiver(Activity activity)
            {
                this.mActivity = activity;
            }

            /// <summary>
            /// This finishes the activity the receiver was built with and ignores the intent's
            /// contents.
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                mActivity.Finish();
            }
        }

        QuitApplicationReceiver receiver;

        #endregion

        #region GPS Provider enable / disable

        public bool ISLocationProviderEnabled()
        {
            // This checks only the GPS provider, so network-based location being on still returns
            // false.
            LocationManager locationManager = (LocationManager)GetSystemService(LocationService);
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }

        #endregion

        #region Alert Dialog
        public void ShowAlert(String title, String msg)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle(title);
            builder.SetMessage(msg);
            // Because the dialog is not cancelable, only the OK button can dismiss it.
            builder.SetCancelable(false);
            builder.SetPositiveButton("OK", (c, e) =>
            {
                // Okay button tapped
                builder.Dispose();
            });
            builder.Show();
        }
        #endregion
    }


}
