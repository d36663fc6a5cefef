/*
 * Chooses the first screen at startup: when the stored settings report an available user it opens
 * the landing view model, otherwise the user profile view model, and records in App.IsFirstAccess
 * which path was taken.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Location;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace ZenveZa
{
    public class SACCustomAppStart : MvxAppStart
    {
        private readonly IMvxNavigationService _navigationService;

        public SACCustomAppStart(
            IMvxApplication application,
            IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
            // A null navigation service is rejected at construction instead of failing at the
            // first navigation.
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            if (Helpers.Settings.UserAvailable)
            {
                App.IsFirstAccess = false;
                await _navigationService.Navigate<LandingViewModel>();
            }
            else
            {
                App.IsFirstAccess = true;
                await _navigationService.Navigate<UserProfileViewModel>();
            }
        }
    }
}
