using System;
using Android.StandIn;
using Xunit;

namespace ZenveZa.Tests
{
    public class RatingTests
    {
        const string Prompt = "Could you take a minute to Review this app?";

        /// <summary>On the landing screen: a pickup report sent, back from the mail app.</summary>
        static void SendReport(string orderId, string jpeg)
        {
            AppOnDevice.Go(orderId);
            AppOnDevice.PickupVehicle(jpeg);
            Device.Tap("btn_Next");
            Device.Tap("btn_Send");
            Device.Back();
            Assert.Equal("HomeView", AppOnDevice.Screen);
        }

        [Fact]
        public void A_saved_report_brings_the_prompt_once_per_app_version()
        {
            var jpeg = AppOnDevice.Jpeg();
            var folder = AppOnDevice.StartWithProfile();
            Assert.Null(AppOnDevice.Dialog);

            SendReport("R1", jpeg);
            Assert.Equal(Prompt, AppOnDevice.Dialog.Title);
            var left = Device.LeftApp.Count;
            Device.Answer("Review App");
            // No store app on the device: the listing is not opened, nothing more leaves the app.
            Assert.Equal(left, Device.LeftApp.Count);
            Assert.Equal(Version.Parse(Device.VersionName), SACPreference.Instance.GetLastRatingVersion());
            Assert.Equal(Device.VersionCode.ToString(), SACPreference.Instance.GetLastRatingBuildNumber());

            AppOnDevice.Start(folder);
            SendReport("R2", jpeg);
            Assert.True(SACPreference.Instance.IsRatingDateSet());
            Assert.Null(AppOnDevice.Dialog);
        }

        [Theory]
        [InlineData(1, false)]
        [InlineData(0, true)]
        public void The_prompt_waits_for_the_day_of_the_rating_date(int days, bool prompted)
        {
            var folder = AppOnDevice.StartWithProfile();
            // Just before the end of that day: only the calendar day counts.
            SACPreference.Instance.SetRatingDateInPreference(DateTime.Today.AddDays(days + 1).AddTicks(-1));
            AppOnDevice.Start(folder);
            Assert.Equal(prompted, AppOnDevice.Dialog?.Title == Prompt);
        }
    }
}
