using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.StandIn;
using iTextSharp.text.pdf;
using Xunit;

namespace ZenveZa.Tests
{
    public class ReportTests
    {
        /// <summary>Pickup "P100" of one or two vehicles, up to the review screen.</summary>
        static void PickupToReview(int deliveryInDays, bool twoVehicles)
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            AppOnDevice.Go("P100");
            AppOnDevice.PickupVehicle(jpeg, deliveryInDays: deliveryInDays);
            if (twoVehicles)
            {
                // The right button adds a second vehicle before the next one is picked up.
                Device.Tap("ll_RightBtn");
                AppOnDevice.PickupVehicle(jpeg, "Honda", "Civic");
            }
            Device.Tap("btn_Next");
            Assert.Equal("ReviewView", AppOnDevice.Screen);
        }

        /// <summary>
        /// Uses the current culture's month abbreviation, the same form as the dates stored on the
        /// carrier row.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("MMM dd, yyyy");

        [Fact]
        public void Send_report_writes_the_pdf_stores_the_order_and_mails_it()
        {
            PickupToReview(5, true);
            // A photo saved without city or state (the geocoder found none) still goes in.
            var photo = AppOnDevice.ViewModel<ReviewViewModel>().InspectionModel.VehicleInfo[1].InspectionPhotos[0];
            (photo.CityName, photo.State) = (null, null);
            Device.Tap("btn_Send");

            var pdf = Path.Combine(App.SDCardPath, "P100", "Pickup(P100).pdf");
            var reader = new PdfReader(pdf);
            string Page(int n) => Encoding.Latin1.GetString(reader.GetPageContent(n));
            // A page per vehicle (the first with the user), then a page per photo: 12 spots and the extra.
            Assert.Equal(28, reader.NumberOfPages);
            Assert.All(new[] { "(P100)", "(John Doe)", "(john@example.com)", "(Toyota)" }, t => Assert.Contains(t, Page(1)));
            // The second vehicle's page follows the first vehicle's page and its 13 photos, 1 + 13
            // = 14, so it is page 15; page 14 is the first vehicle's extra photo.
            Assert.Contains("(Honda)", Page(15));
            Assert.Contains("scratch", Page(14));
            // The footer "Page 1" is centred: its text starts a little left of the page's middle (306).
            var footerX = Regex.Match(Page(1), @"([\d.]+) [\d.]+ Tm\n.*\n.*\n\(Page 1\)").Groups[1].Value;
            Assert.InRange(double.Parse(footerX, CultureInfo.InvariantCulture), 250, 300);
            // Exactly 26 pages, one for each photo, carry an XObject resource.
            Assert.Equal(26, Enumerable.Range(1, 28).Count(n => reader.GetPageN(n).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject) != null));

            var db = SACDBConnection.DbConnection;
            var order = db.Table<InspectionsTable>().ToListAsync().Result.Single();
            // A sent order is stored with status 0 and the path of the written PDF.
            Assert.Equal(("P100", 0, pdf), (order.OrderId, order.OrderStatus, order.PDFPath));
            var carrier = db.Table<CarrierInfoTable>().ToListAsync().Result.Single();
            // The pickup date is today and the estimated delivery is today plus the 5 days passed
            // in.
            Assert.Equal((Day(0), Day(5)), (carrier.PickUpDate, carrier.EDelivaryDate));
            Assert.Equal(new[] { "Toyota Corolla", "Honda Civic" }, db.Table<VehicleInfoTable>().ToListAsync().Result.Select(v => v.FullVehicleName));
            // All 26 photo rows point to files that exist, including the photo saved without a
            // city or state.
            Assert.Equal(26, db.Table<InspectionPhotosTable>().ToListAsync().Result.Count(p => File.Exists(p.FilePath)));

            var mail = Device.LeftApp.OfType<Intent>().Single(i => i.Action == Intent.ActionSend);
            Assert.Equal(new[] { "reports@vehiclereports.example" }, mail.GetStringArrayExtra(Intent.ExtraEmail));
            Assert.Equal(new[] { "john@example.com" }, mail.GetStringArrayExtra(Intent.ExtraCc));
            Assert.Equal("Pickup photos - P100", mail.GetStringExtra(Intent.ExtraSubject));
            // The attachment goes out as a file-provider content URI, not as the raw SD-card path.
            Assert.Equal("content://com.nortato.zenveza.fileprovider/external_files/Photos/P100/Pickup(P100).pdf", mail.GetParcelableExtra(Intent.ExtraStream).ToString());

            Device.Back(); // back from the mail app
            Assert.Equal("HomeView", AppOnDevice.Screen);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(5)]
        public void Save_only_reminds_of_the_delivery_date_at_once_or_by_an_alarm(int deliveryInDays)
        {
            PickupToReview(deliveryInDays, false);
            Device.Tap("btn_SaveOnly");
            Assert.Equal("Report has been saved and will go as soon as the app is connected to the internet", AppOnDevice.Dialog.Message);
            Device.Answer("Ok");
            Assert.Equal("HomeView", AppOnDevice.Screen);

            // The space after the order id keeps a longer id that starts with P100 from matching.
            bool Reminded() => Device.LeftApp.OfType<Notification>().Any(n => n.BigText.Contains("order id: P100 "));
            // With delivery today, the reminder is posted at once and no alarm is set; with 5
            // days, one alarm is set for 10:00 on today plus 5, and firing it posts the reminder.
            if (deliveryInDays == 0)
            {
                Assert.True(Reminded());
                Assert.Empty(Device.Alarms);
                return;
            }
            Assert.False(Reminded());
            Assert.Equal(DateTime.Today.AddDays(deliveryInDays).AddHours(10), Device.Alarms.Single().When);
            Device.Alarm();
            Assert.True(Reminded());
        }

        [Fact]
        public void Each_saved_order_keeps_its_own_delivery_reminder()
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            foreach (var (orderId, days) in new[] { ("G1", 2), ("G2", 3) })
            {
                AppOnDevice.Go(orderId);
                AppOnDevice.PickupVehicle(jpeg, deliveryInDays: days);
                Device.Tap("btn_Next");
                Device.Tap("btn_SaveOnly");
                Device.Answer("Ok");
                // Saving can bring up the rating prompt as well; answering it clears the dialog
                // before the next order.
                if (AppOnDevice.Dialog != null) Device.Answer("Remind me later");
            }
            // A single Alarm call must post both reminders, G1 first, so saving G2 did not replace
            // G1's reminder.
            Device.Alarm();
            Assert.Equal(new[] { "G1", "G2" }.Select(id => "Today is the estimated delivery date for order id: " + id + " Don't forget to do a thorough inspection."),
                Device.LeftApp.OfType<Notification>().Select(n => n.BigText));
        }
    }
}
