using System;
using System.Linq;
using Android.Content;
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
            // The prompt is checked only after returning from the mail app, once the landing
            // screen is back.
            Device.Back();
            Assert.Equal("HomeView", AppOnDevice.Screen);
        }

        [Theory]
        [InlineData("Review App")]
        [InlineData("Remind me later")]
        public void Review_app_opens_the_store_once_per_version_and_remind_me_later_asks_at_the_next_start(string answer)
        {
            var jpeg = AppOnDevice.Jpeg();
            var folder = AppOnDevice.StartWithProfile();
            Assert.Null(AppOnDevice.Dialog);

            SendReport("R1", jpeg);
            Assert.Equal(Prompt, AppOnDevice.Dialog.Title);
            // Intents handed off earlier are skipped, so only those raised by the answer are
            // compared; "Remind me later" must raise none.
            var left = Device.LeftApp.Count;
            Device.Answer(answer);
            var review = answer == "Review App";
            Assert.Equal(review ? new[] { "market://details?id=com.nortato.zenveza" } : new string[0],
                Device.LeftApp.Skip(left).OfType<Intent>().Select(i => i.Data.ToString()));
            // Only the review answer stores the running version and build code.
            Assert.Equal(review, SACPreference.Instance.GetLastRatingVersion() == Version.Parse(Device.VersionName));
            Assert.Equal(review, SACPreference.Instance.GetLastRatingBuildNumber() == Device.VersionCode.ToString());

            // After "Remind me later" the prompt shows again at once on restart; after a review it
            // stays away even when another report is sent.
            AppOnDevice.Start(folder);
            Assert.Equal(!review, AppOnDevice.Dialog?.Title == Prompt);
            if (!review) return;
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
