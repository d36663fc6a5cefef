/*
 * Starts the platform location watcher if it is not already running, stores the first fix as
 * latitude and longitude, stops the watcher and publishes itself in an SACLocationMessage so
 * subscribers can read the coordinates. Android asks for coarse accuracy; other platforms use
 * default options.
 */
namespace ZenveZa
{
    using Acr.UserDialogs;
    using MvvmCross;
    using MvvmCross.Plugin.Location;
    using MvvmCross.Plugin.Messenger;
    using Xamarin.Essentials;

    public class SACLocationUtility
    {
        private string _city;
        private double _latitude;
        private double _longitude;
        private string _currentDate;
        private IMvxLocationWatcher _watcher;

        public SACLocationUtility()
        {
        }

        /// <summary>
        /// The passed watcher is stored, but every use of Watcher resolves the one from the IoC
        /// container and overwrites the field, so the start check and the start call act on the
        /// container's instance.
        /// </summary>
        public SACLocationUtility(IMvxLocationWatcher watcher)
        {
            _watcher = watcher;
            if (!Watcher.Started)
            {
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    var options = new MvxLocationOptions { Accuracy = MvxLocationAccuracy.Coarse };
                    Watcher.Start(options, OnLocation, OnError);
                }
                else
                {
                    Watcher.Start(new MvxLocationOptions(), OnLocation, OnError);
                }
            }
        }

        /// <summary>
        /// Each read resolves the watcher again from the container and replaces the stored field.
        /// </summary>
        public IMvxLocationWatcher Watcher
        {
            get
            {
                _watcher = Mvx.IoCProvider.Resolve<IMvxLocationWatcher>();
                return _watcher;
            }
        }


        public double Latitude
        {
            get => _latitude;
            set => _latitude = value;
        }

        public double Longitude
        {
            get => _longitude;

            set => _longitude = value;
        }

        public string City
        {
            get => _city;
            set => _city = value;
        }

        public string CurrentDate
        {
            get => _currentDate;
            set => _currentDate = value;
        }

        /// <summary>
        /// Only one fix is taken: the watcher is stopped on the first reading, before the message
        /// is published. City and CurrentDate are not set here.
        /// </summary>
        private void OnLocation(MvxGeoLocation location)
        {
            Latitude = location.Coordinates.Latitude;
            Longitude = location.Coordinates.Longitude;
            Watcher.Stop();
            var message = new SACLocationMessage(this) { locationModel = this };
            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            messenger.Publish(message);
        }

        public void ShowError(string ErrorString)
        {
        }

        private void OnError(MvxLocationError error)
        {
        }
    }
}
