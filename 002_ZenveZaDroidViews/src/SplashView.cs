/*
 * The launcher splash activity: its constructor registers Acr.UserDialogs with a lambda that looks
 * up the current top activity each time a dialog opens, and OnCreate starts database setup and
 * records the storage folder path.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;


namespace ZenveZa.Droid.Views
{

    [Activity(Theme = "@style/Theme.Splash", NoHistory = true, MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    internal class SplashView : MvxSplashScreenActivity
    {
        public SplashView()
            : base(Resource.Layout.SplashView)
        {
            UserDialogs.Init(() => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // LoadDatabase is async void, so OnCreate goes on and sets SDCardPath before table
            // creation finishes.
            LoadDatabase();
            App.SDCardPath = AppSettings_Android.GetApplicationSDCardFolderPath();
        }

        public async void LoadDatabase()
        {
            await AppSettings_Android.CreateDatabaseConnection().CreateAllTablesInitially();
            // Migration runs only after the awaited table creation completes.
            SACTableManipulations.Instance.MigrateDatabase(AppSettings_Android.DatabasePath());
        }
    }
}
