/*
 * Decides whether to show the app-rating prompt from values kept in SACPreference. A rating date
 * must be set and must not fall on a later day, and the stored last-rated version and build must
 * be absent or differ from the running app's. When those hold, the platform rating view is
 * awaited. If the user accepts, the current version and build are saved and the date is removed,
 * so later checks stop at the date test. Any exception gives false.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
namespace ZenveZa.Services.Impl
{
    public class AppRatingCheckerService : IAppRatingCheckerService
    {
        private IPlatformService _iPlatformService;


        /// <summary>
        /// Resolves the platform service from the IoC container on first access and reuses it
        /// afterwards.
        /// </summary>
        public IPlatformService IPlatformTools
        {
            get
            {
                _iPlatformService = _iPlatformService ?? Mvx.IoCProvider.Resolve<IPlatformService>();
                return _iPlatformService;
            }
        }


        public AppRatingCheckerService()
        {
        }

        public async Task<bool> CheckForRatingAsync()
        {
            AppUpdateManifest lastRatingVersion = null;
            try
            {
                lastRatingVersion = GetLastRatingVersion();
                bool isRatingDateSet = SACPreference.Instance.IsRatingDateSet();
                DateTime ratingDate = SACPreference.Instance.GetRatingDateFromPreference();
                if (!isRatingDateSet)
                {
                    System.Console.WriteLine("Application Rating: It seems, User has not used application properly");
                    return false;
                }
                // Only calendar days are compared: a stored date of today at 23:00 passes, while
                // tomorrow at 00:10 returns false.
                if (ratingDate.Date > DateTime.Today.Date)
                {
                    System.Console.WriteLine(string.Format("Application Rating: Datetime to ask rating is yet to come:{0}",ratingDate));
                    return false;
                }

                var currentAppVersion = new AppUpdateManifest()
                {
                    version = IPlatformTools.AppVersion,
                    build = IPlatformTools.BuildNumber
                };

                if (lastRatingVersion == null)
                {
                    System.Console.WriteLine("Application Rating: User has not provided rating for Any of previous version, so Application is going to ask");
                    await this.OnAppUpdateAvailable(currentAppVersion);
                    // True means the prompt was requested; the accept/decline result of
                    // OnAppUpdateAvailable is not looked at, and the scheduler stops checking on
                    // this value.
                    return true;
                }
                else if (lastRatingVersion.Compare(IPlatformTools.AppVersion, IPlatformTools.BuildNumber) > 0)
                {
                    System.Console.WriteLine("Application Rating: User has not provided rating for this current version, so Application is going to ask");
                    await this.OnAppUpdateAvailable(currentAppVersion);
                    return true;
                }
                return false;

            }
            catch (Exception)
            {
                return false;
            }
        }


        private async Task<bool> OnAppUpdateAvailable(AppUpdateManifest updateVersion)
        {
            // The version and build are stored, and the date removed, only when the user chose to
            // review; "Remind me later" keeps the date, so a later start asks again.
            bool ratingShown = await IPlatformTools.DisplayAppRatingView();
            if (ratingShown)
            {
                SACPreference.Instance.SetLastRatingVersion(updateVersion.version);
                SACPreference.Instance.SetLastRatingBuildNumber(updateVersion.build);
                SACPreference.Instance.RemoveRatingDateFromPreference();
            }
            return ratingShown;
        }

        /// <summary>
        /// A stored version is enough to build the result; a missing build only surfaces later,
        /// when Compare parses it.
        /// </summary>
        private AppUpdateManifest GetLastRatingVersion()
        {
            var lastRatedversion = SACPreference.Instance.GetLastRatingVersion();
            var lastRatedBuildNumber = SACPreference.Instance.GetLastRatingBuildNumber();

            if (lastRatedversion != null) {
                var updateVersion = new AppUpdateManifest()
                {
                    
                    build = lastRatedBuildNumber,
                    version = lastRatedversion
                };
                return updateVersion;
            }
            return null;
        }

        private class AppUpdateManifest
        {
            public Version version { get; set; }
            public string build { get; set; }


            /// <summary>
            /// Builds are parsed as BigInteger, so "040" equals "40" and very long build numbers
            /// cannot overflow. Version is compared by value, not by reference. Only 1 or -1 is
            /// returned, never 0.
            /// </summary>
            public int Compare(Version appVersion, string appBuildNumber)
            {
                System.Numerics.BigInteger appBuild = System.Numerics.BigInteger.Parse(appBuildNumber);
                System.Numerics.BigInteger build = System.Numerics.BigInteger.Parse(this.build);
                if (this.version != appVersion || build != appBuild)
                {
                    //No previous rating was given. Ask for rating
                    return 1;
                }
                //Rating given. So, dont ask for rating again
                return -1;
            }
        }
    }
}
