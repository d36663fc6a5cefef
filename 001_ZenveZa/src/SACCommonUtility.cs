/*
 * Localizes resource keys and shows progress indicators, alerts and confirmations, and also turns
 * coordinates into a city and state. ShowProgressBar, DismisProgressBar and ShowAlert do not draw
 * anything: they publish SACProgressMessage or SACAlertMessage through the MvvmCross messenger
 * resolved from the IoC container, and the subscribers of those messages decide how to display
 * them. The DisplayAlert helpers instead call the user-dialogs service directly. ReturnCity
 * reverse-geocodes with Xamarin.Essentials only when internet access is reported.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using ZenveZa.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;


namespace ZenveZa
{
    public class SACCommonUtility
    {
        /// <summary>
        /// Backing field for Instance, created on the first read of that property.
        /// </summary>
        private static SACCommonUtility _instance;

        public static SACCommonUtility Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SACCommonUtility();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Return localized stirng from resource
        /// </summary>
        public static string GetLocalizedString(string key)
        {
            // A key with no resource entry comes back unchanged, so text that is already readable
            // can be passed in as the key.
            return Resources.ResourceManager.GetString(key) ?? key;
        }

        /// <summary>
        /// Interface method to show progress bar
        /// </summary>
        public void ShowProgressBar(string message)
        {
            SACProgressMessage theMessage = new SACProgressMessage(this);
            theMessage.Message = GetLocalizedString(message);
            // Subscribers read WantToShow to decide between showing and hiding, so this same
            // message type serves both calls.
            theMessage.WantToShow = true;
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(theMessage);
        }

        /// <summary>
        /// Interface method to dismiss progress bar
        /// </summary>
        public void DismisProgressBar()
        {
            SACProgressMessage theMessage = new SACProgressMessage(this);
            // No Message is set, because hiding needs no text.
            theMessage.WantToShow = false;
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(theMessage);
        }

        /// <summary>
        /// Interface method to show alert
        /// </summary>
        public void ShowAlert(string title, string message)
        {
            SACAlertMessage theMessage = new SACAlertMessage(this);
            theMessage.Title = GetLocalizedString(title);
            theMessage.Message = GetLocalizedString(message);
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(theMessage);
        }

        /// <summary>
        /// Interface method to show alert
        /// </summary>
        public void ShowAlert(object sender, string title, string message, Boolean requiredToCloseScreenOnDismiss)
        {
            // The caller, not the utility, becomes the message sender.
            SACAlertMessage theMessage = new SACAlertMessage(sender);
            theMessage.Title = GetLocalizedString(title);
            theMessage.Message = GetLocalizedString(message);

            // Only when asked does dismissing the alert close the screen: closeScreen is then
            // wired to AlertMessage_closeScreen, which calls closeMe on the view model it
            // receives.
            if (requiredToCloseScreenOnDismiss)
            {
                theMessage.closeScreen += AlertMessage_closeScreen;
            }
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(theMessage);
        }

        public async Task DisplayAlertAsync(string message, string title, string okButtonTitle)
        {
            try
            {
                string alertTitle = SACCommonUtility.GetLocalizedString(title);
                string alertMessage = SACCommonUtility.GetLocalizedString(message);
                string okButton = SACCommonUtility.GetLocalizedString(okButtonTitle);

                await UserDialogs.Instance.AlertAsync(alertMessage, alertTitle, okButton);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the returned task still completes
                // normally.
                Mvx.IoCProvider.Resolve<IMvxLog>().Trace("Error while alert" + ex.Message);
            }
        }

        private void AlertMessage_closeScreen(object sender, SACBaseViewModel e)
        {
            e.closeMe();
        }


        public async Task<Tuple<string, string>> ReturnCity(double lat, double lon)
        {
            // Both values stay empty when offline, when no placemark is found, or when geocoding
            // is unsupported; other exceptions propagate to the caller.
            String city = "";
            String state = "";
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    IEnumerable<Placemark> placemarks = await Geocoding.GetPlacemarksAsync(lat, lon);

                    Placemark placemark = placemarks?.FirstOrDefault();
                    if (placemark != null)
                    {
                        // AdminArea is used as the state and SubAdminArea as the city; the tuple
                        // returns city as Item1 and state as Item2.
                        state = placemark.AdminArea;
                        city = placemark.SubAdminArea;
                    }
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    Console.WriteLine(fnsEx);
                }
            }
             
           return new Tuple<string, string>(city,state);

        }


        public static void DisplayAlert(string message, string title, string okButtonTitle)
        {
            try
            {
                // Unlike the instance methods, the texts are shown as given, without localization,
                // and any exception is ignored.
                Mvx.IoCProvider.Resolve<IUserDialogs>().Alert(message, title, okButtonTitle);
            }
            catch (Exception)
            {
                
            }
        }

        public static void DisplayAlertWithActionAsync(string message, string title, string okButtonTitle, string secondBtnTitle, Action<bool> action, Action<bool> action2 = null)
        {
            try
            {
                IUserDialogs dialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
                // The labels are crossed over: okButtonTitle becomes the cancel button and
                // secondBtnTitle becomes the confirm button. For example, calling with ("No",
                // "Yes") shows Yes as confirm, and action receives true when Yes is pressed.
                var config = new ConfirmConfig
                {
                    Title = title,
                    Message = message,
                    OkText = secondBtnTitle,
                    CancelText = okButtonTitle,
                    OnAction = action
                };
                dialogs.Confirm(config);

            }
            catch (Exception)
            {

            }
        }

        public static void DisplayAlert(string message, string title, string okButtonTitle,Action action)
        {
            try
            {

                IUserDialogs dialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
                // The action runs when the single button dismisses the alert; as in the other
                // static helpers, the texts are not localized.
                var config = new AlertConfig
                {
                    Message = message,
                    OkText = okButtonTitle,
                    Title = title,
                    OnAction = action
                };
                dialogs.Alert(config);
            }
            catch (Exception)
            {

            }
        }
    }
}
