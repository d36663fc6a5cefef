/*
 * Holds session-wide state in static properties and registers the app's MvvmCross services at
 * startup. Initialize registers services through type scanning and explicit registrations,
 * including one shared navigation-parameter object of each kind. UpdateUserGeoTag copies the
 * static IsGeoTagging flag onto the stored User and saves it through SACTableManipulations only
 * when the two values differ, so User must be set before it runs.
 */
using System;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using ZenveZa.Helpers;
using ZenveZa.Services;
using ZenveZa.Services.Impl;

namespace ZenveZa
{
    public class App : MvxApplication
    {

        #region getter/setters
        private static string _sDCardPath;
        public static string SDCardPath
        {
            get { return _sDCardPath; }
            set { _sDCardPath = value; }
        }

        private static string _userFullName;
        public static string UserFullName
        {
            get { return _userFullName; }
            set { _userFullName = value; }
        }

        /// <summary>
        /// Starts false, while a new UserProfileTable starts true; if nothing sets this flag before
        /// UpdateUserGeoTag runs, the stored user is switched to false.
        /// </summary>
        private static bool _isGeoTagging = false;
        public static bool IsGeoTagging
        {
            get { return _isGeoTagging; }
            set { _isGeoTagging = value; }
        }

        private static UserProfileTable _user;

        public static bool IsFirstAccess
        {
            get { return _isFirstAccess; }
            set { _isFirstAccess = value; }
        }

        private static bool _isFirstAccess = false;

        public static bool IsOpeningCamera
        {
            get { return _isOpeningCamera; }
            set { _isOpeningCamera = value; }
        }

        private static bool _isOpeningCamera = false;

        public static bool IsOrderManipulated
        {
            get { return _isOrderManipulated; }
            set { _isOrderManipulated = value; }
        }

        private static bool _isOrderManipulated = false;

        public static UserProfileTable User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
            }
        }

        #endregion

        public override void Initialize()
        {
            // MvvmCross type scanning: a class whose name ends in "Service" is registered under
            // each interface it implements and is built on first resolve.
            CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, SACCustomAppStart>();

            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);

            // One instance serves every resolver, so a view model can set Parameter, ID or
            // MessageString before navigating and the target can read them afterwards.
            Mvx.IoCProvider.RegisterSingleton<INavigationParameter>(new INavigationParameter());

            Mvx.IoCProvider.RegisterSingleton<LocationNavigationParameter>(new LocationNavigationParameter());

            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppRatingCheckerService, AppRatingCheckerService>();

            // The scheduler is built at once and registered as a single instance, unlike the
            // rating service above, which is built lazily.
            Mvx.IoCProvider.RegisterSingleton<AppRatingCheckerScheduler>(new AppRatingCheckerScheduler());
        }

        /// <summary>
        /// Returns void, so callers cannot await the write or see its result; any exception,
        /// including the null access when User has not been set, is caught and dropped.
        /// </summary>
        public static async void UpdateUserGeoTag()
        {
            try
            {
                if (_user.IsGeoTagging!= IsGeoTagging)
                {
                    _user.IsGeoTagging = IsGeoTagging;
                    await SACTableManipulations.Instance.UpdateData(User);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
