using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using Android.Widget;
using SkiaSharp;
using Xunit;

namespace ZenveZa.Tests
{
    /// <summary>Starts the app on the stand-in device as the example does, and works its screens.</summary>
    static class AppOnDevice
    {
        public static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zenveza-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>A fresh start of the app's process on the folder (a new one when none is given).</summary>
        public static string Start(string folder = null)
        {
            if (Device.Running) Device.Quit();
            // Static state of the app's process, which a real restart would drop.
            SACDBConnection.DbConnection = null;
            App.User = null;
            App.IsOrderManipulated = false;
            folder ??= NewFolder();
            Device.Start(typeof(ZenveZa.Droid.Views.BaseView).Assembly, folder);
            Assert.Empty(Device.Errors);
            return folder;
        }

        public static string Screen => Device.TopActivity?.GetType().Name;

        public static T ViewModel<T>() where T : class => (T)((dynamic)Device.TopActivity).ViewModel;

        public static DeviceDialog Dialog => Device.Dialogs.LastOrDefault();

        public static string Text(string id)
        {
            var view = Device.TopActivity.FindViewById(Device.ResourceId("id", id));
            return ((TextView)view).Text;
        }

        /// <summary>A new user's profile, saved from the first screen.</summary>
        public static string StartWithProfile(string first = "John", string last = "Doe", string email = "john@example.com")
        {
            var folder = Start();
            Device.Type("edt_FirstName", first);
            Device.Type("edt_LastName", last);
            Device.Type("edt_EmailAddress", email);
            Device.Tap("btn_GetStarted");
            return folder;
        }

        /// <summary>On the landing screen: an order id and Go.</summary>
        public static void Go(string orderId)
        {
            Device.Type("edt_OrderId", orderId);
            Device.Tap("btn_Go");
        }

        public static void VehicleDetails(string make, string model, int deliveryInDays)
        {
            Device.Type("edt_Make", make);
            Device.Type("edt_Model", model);
            Device.Tap("date_PickUp");
            Device.Date(DateTime.Today);
            Device.Tap("date_Delivery");
            Device.Date(DateTime.Today.AddDays(deliveryInDays));
            Device.Tap("btn_Next");
        }

        /// <summary>On the photo screen: every spot through its hint and the camera.</summary>
        public static void TakeAllSpots(string jpeg)
        {
            Device.Camera(jpeg);
            if (Dialog != null) Device.Answer("Ok");
            Device.Item("ll_Thumbnails", 0);
            for (var spot = 0; spot < 12; spot++) Device.Tap("btn_Capture");
            if (Dialog != null) Device.Answer("OK");
        }

        /// <summary>The whole vehicle of a pickup: details, twelve spots, an extra photo with a
        /// note, Next; ends on the vehicle list (which asks "add more?" only while it holds one vehicle).</summary>
        public static void PickupVehicle(string jpeg, string make = "Toyota", string model = "Corolla", string note = "scratch", int deliveryInDays = 5)
        {
            VehicleDetails(make, model, deliveryInDays);
            TakeAllSpots(jpeg);
            ExtraPhoto(note);
            Device.Tap("btn_Next");
            if (Dialog != null) Device.Answer("Ok");
        }

        /// <summary>On a photo screen: an extra photo through the right button, with a note.</summary>
        public static void ExtraPhoto(string note)
        {
            Device.Tap("ll_RightBtn");
            Device.Answer("Yes");
            Device.Type("edt_Note", note);
            Device.Tap("btn_right");
        }

        /// <summary>A small JPEG for the camera to point at.</summary>
        public static string Jpeg()
        {
            var path = Path.Combine(NewFolder(), "car.jpg");
            using var bitmap = new SKBitmap(64, 48);
            using (var canvas = new SKCanvas(bitmap)) canvas.Clear(SKColors.SteelBlue);
            using var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
            File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        /// <summary>On the delivery photo screen: every spot through its hint, the camera, the
        /// note prompt (Yes) and the note's Next; ends there with all twelve taken.</summary>
        public static void TakeAllDeliverySpots(string jpeg)
        {
            Device.Camera(jpeg);
            if (Dialog != null) Device.Answer("Ok");
            Device.Item("grid", 0);
            for (var spot = 0; spot < 12; spot++)
            {
                Device.Tap("btn_Capture");
                Device.Answer("Yes");
                Device.Tap("btn_CaptureNext");
            }
            if (Dialog != null) Device.Answer("OK");
        }

        /// <summary>On the review: SEND REPORT, then back from the mail app to the landing screen
        /// (putting off the rating prompt when it comes).</summary>
        public static void SendReport()
        {
            Device.Tap("btn_Send");
            Device.Back();
            if (Dialog?.Buttons.Contains("Remind me later") == true) Device.Answer("Remind me later");
        }
    }
}
