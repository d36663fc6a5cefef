/*
 * The user profile activity: it sets up dialogs and Xamarin.Essentials for this activity, runs the
 * geo-tag command from its button, and opens an email to the feedback address for users who aren't
 * new.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Widget;

using Acr.UserDialogs;
using MvvmCross;
using Android.Content.PM;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using Xamarin.Essentials;
using Android.Locations;
using Android.Views;

namespace ZenveZa.Droid.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.StateVisible, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class UserProfileView : BaseView
    {
        public ImageView img_geo;

        LinearLayout ll_FeedBack;
        ImageView btn_geo;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.UserProfileView);
            // The lambda resolves the top activity each time a dialog opens, not once here.
            UserDialogs.Init(() => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
            // Platform.Init gives Xamarin.Essentials the current activity before any of its APIs
            // are used.
            Platform.Init(this, bundle);
            initUI();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding results lets permission requests made through Xamarin.Essentials
            // complete; the base call keeps the activity's own handling.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        void initUI()
        {
            SetRightButtonImage(Resource.Drawable.ic_fb_profile);

            btn_geo = FindViewById<ImageView>(Resource.Id.btn_geo);

            ll_FeedBack = FindViewById<LinearLayout>(Resource.Id.ll_FeedBack);

            btn_geo.Click += (o, e) =>
            {
                ViewModel.GetGeoTagCommand.Execute(null);
            };

            ll_FeedBack.Click += (o, e) =>
            {
                // New users get no response to the tap.
                if (!ViewModel.IsNewUser)
                    sendMail();
            };
        }

        void sendMail()
        {
            // ACTION_SENDTO with a mailto: URI limits the handlers to email apps; address, subject
            // and body come through the extras.
            var email = new Intent(Intent.ActionSendto);
            email.SetData(Android.Net.Uri.Parse("mailto:"));
            email.PutExtra(Intent.ExtraEmail, new string[] { "feedback@company.example" });
            email.PutExtra(Intent.ExtraSubject, "Feedback");
            email.PutExtra(Intent.ExtraText, "Write your valuable feedback here");

            try
            {
                // With no app able to handle the intent, StartActivity throws
                // ActivityNotFoundException and a short toast is shown instead.
                StartActivity(email);
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                Android.Widget.Toast.MakeText(this, "There are no email clients installed.", Android.Widget.ToastLength.Short).Show();
            }
        }

        new public UserProfileViewModel ViewModel { get { return (UserProfileViewModel)base.ViewModel; } set { base.ViewModel = value; } }

        public override void OnBackPressed()
        {
            // base.OnBackPressed finishes the activity by default; the view model's back command
            // runs after it.
            base.OnBackPressed();
            ViewModel.BackButtonCommand.Execute(null);
        }
    }
}
