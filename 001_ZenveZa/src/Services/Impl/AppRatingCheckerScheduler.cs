/*
 * Runs the rating check when the app reports any state other than Paused, and ignores further
 * state changes while a check is still being awaited. Once the service returns true,
 * _lastCheckedOn gets a value and no later call checks again for the life of this object.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
namespace ZenveZa.Services.Impl
{
    public class AppRatingCheckerScheduler
    {
        private readonly IAppRatingCheckerService _appRatingCheckerService;
        private DateTime? _lastCheckedOn;
        private bool _isChecking;

        public AppRatingCheckerScheduler()
        {
            _appRatingCheckerService = Mvx.IoCProvider.Resolve<IAppRatingCheckerService>();
        }

        public async void OnAppStateChanged(AppState state)
        {
            if (state != AppState.Paused && HasEnoughTimeElapsedSinceLastCheck() && !_isChecking)
            {
                _isChecking = true;
                try
                {
                    await CheckNowAsync();
                }
                finally
                {
                    _isChecking = false;
                }
            }
        }

        private async Task CheckNowAsync()
        {
            bool isUpdateAvailable = await _appRatingCheckerService.CheckForRatingAsync();
            if (isUpdateAvailable)
            {
                _lastCheckedOn = DateTime.Now.ToUniversalTime();
            }
        }

        private bool HasEnoughTimeElapsedSinceLastCheck()
        {
            // No time span is compared: this is true only until the first check that returns true.
            return !_lastCheckedOn.HasValue;


        }
    }
}
