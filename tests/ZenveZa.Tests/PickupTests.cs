/*
 * Drives the pickup flow through the screens: vehicle details, the 12 photo spots plus extras, the
 * vehicle list and the review. It checks the photo and thumbnail files written under the order's
 * folder, the photo rows and the PDF page count after sending. It also checks when backing out
 * deletes that folder, and what happens with an extra photo removed, a broken image, location
 * turned off, a missing make and an empty spot.
 */
using System.IO;
using System.Linq;
using Android.StandIn;
using Xunit;
using ZenveZa.ViewModels;

namespace ZenveZa.Tests
{
    public class PickupTests
    {
        [Fact]
        public void A_pickup_of_two_vehicles_reaches_the_review()
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            AppOnDevice.Go("P100");
            AppOnDevice.PickupVehicle(jpeg);
            Assert.Equal("VehicleListView", AppOnDevice.Screen);
            Assert.Equal("Toyota Corolla", AppOnDevice.ViewModel<VehicleListViewModel>().AllVehiclesList.Single().FullVehicleName);
            var photos = Directory.GetFiles(Path.Combine(App.SDCardPath, "P100"));
            // 13 photos, the 12 spots and one extra, each with its own thumbnail file.
            Assert.Equal(13, photos.Count(p => !p.Contains("_thumbnail")));
            Assert.Equal(13, photos.Count(p => p.Contains("_thumbnail")));

            // The second vehicle: the list asks "add more?" only while it holds one vehicle.
            Device.Tap("ll_RightBtn");
            AppOnDevice.PickupVehicle(jpeg, "Honda", "Civic");
            Assert.Null(AppOnDevice.Dialog);
            // Two vehicles × 13 photos × 2 files (photo and thumbnail) gives 52.
            Assert.Equal(52, Directory.GetFiles(Path.Combine(App.SDCardPath, "P100")).Length);
            Device.Tap("btn_Next");
            Assert.Equal("ReviewView", AppOnDevice.Screen);
            Assert.Equal(new[] { "Toyota Corolla", "Honda Civic" }, AppOnDevice.ViewModel<ReviewViewModel>().AllVehiclesList.Select(v => v.FullVehicleName));
        }

        [Fact]
        public void Backing_out_of_a_photo_screen_deletes_the_folder_only_while_no_vehicle_holds_photos()
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            var folder = Path.Combine(App.SDCardPath, "P100");
            void OnePhotoThenBack(string make)
            {
                AppOnDevice.VehicleDetails(make, "Civic", 5);
                Device.Camera(jpeg);
                if (AppOnDevice.Dialog != null) Device.Answer("Ok");
                Device.Item("ll_Thumbnails", 0);
                Device.Tap("btn_Capture");
                Device.Back(); // from the next spot's hint
                Device.Back();
                // Yes confirms leaving the photo screen for the vehicle details.
                Device.Answer("Yes");
                Assert.Equal("VehicalInfoView", AppOnDevice.Screen);
            }
            AppOnDevice.Go("P100");
            OnePhotoThenBack("Toyota");
            // No vehicle held photos, so backing out deleted the whole order folder.
            Assert.False(Directory.Exists(folder));

            AppOnDevice.PickupVehicle(jpeg);
            Device.Tap("ll_RightBtn");
            // This time Toyota's photos are stored, so backing out of Honda's photo screen must
            // keep the folder.
            OnePhotoThenBack("Honda");
            AppOnDevice.PickupVehicle(jpeg, "Honda", "Civic");
            Device.Tap("btn_Next");
            Device.Tap("btn_Send");
            var rows = SACDBConnection.DbConnection.Table<InspectionPhotosTable>().ToListAsync().Result.Where(p => p.FilePath != null).ToList();
            // Two vehicles × 13 photos gives 26 rows, and each file must still exist after the
            // back-out.
            Assert.Equal(26, rows.Count);
            Assert.All(rows, p => Assert.True(File.Exists(p.FilePath)));
            var reader = new iTextSharp.text.pdf.PdfReader(Path.Combine(folder, "Pickup(P100).pdf"));
            Assert.Equal(28, reader.NumberOfPages);
            reader.Close();
        }

        [Fact]
        public void Location_off_at_the_photo_screen_alerts_with_its_message()
        {
            AppOnDevice.StartWithProfile();
            AppOnDevice.Go("P100");
            Device.GpsEnabled = false;
            // Location is off only for this step, and finally turns it back on even if the step
            // throws, so later tests start with it enabled.
            try { AppOnDevice.VehicleDetails("Toyota", "Corolla", 5); }
            finally { Device.GpsEnabled = true; }
            // Contains rather than Single, since other dialogs may show alongside the location
            // prompt.
            Assert.Contains(Device.Dialogs, d => d.Buttons.Contains("Settings") && d.Message == "Do you want to enable geoLocation");
        }

        [Fact]
        public void An_extra_photo_added_after_removing_an_earlier_one_keeps_the_others()
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            AppOnDevice.Go("P100");
            AppOnDevice.VehicleDetails("Toyota", "Corolla", 5);
            AppOnDevice.TakeAllSpots(jpeg);
            AppOnDevice.ExtraPhoto("first");
            AppOnDevice.ExtraPhoto("second");
            // The pickup grid has one cell per spot, so cell 12 is the first extra ("first").
            Device.Item("ll_Thumbnails", 12);
            Device.Menu("clear");
            AppOnDevice.ExtraPhoto("third");
            var extras = AppOnDevice.ViewModel<UploadPhotoViewModel>().AllInspectionPhotosModel.Skip(12);
            // Each extra yields two items carrying its note, so four remain: second's pair, then
            // third's pair.
            Assert.Equal(new[] { "second", "second", "third", "third" }, extras.Select(p => p.Note));
            // The third extra's cell, past the gap the removed one left, opens that extra.
            Device.Item("ll_Thumbnails", 14);
            Device.Menu("clear");
            Assert.Equal(new[] { "second", "second" }, extras.Select(p => p.Note));
        }

        [Fact]
        public void A_photo_that_cannot_be_saved_alerts_and_the_progress_goes()
        {
            AppOnDevice.StartWithProfile();
            AppOnDevice.Go("P100");
            AppOnDevice.VehicleDetails("Toyota", "Corolla", 5);
            var broken = Path.Combine(AppOnDevice.NewFolder(), "car.jpg");
            // A file that is not an image makes saving the capture fail.
            File.WriteAllText(broken, "not a picture");
            Device.Camera(broken);
            Device.Answer("Ok");
            Device.Item("ll_Thumbnails", 0);
            Device.Tap("btn_Capture");
            // Single also proves the error alert is the only dialog left, so no progress dialog
            // stays open.
            Assert.Equal("Error", Assert.Single(Device.Dialogs).Title);
        }

        [Fact]
        public void Vehicle_details_without_a_make_alert()
        {
            AppOnDevice.StartWithProfile();
            AppOnDevice.Go("P100");
            AppOnDevice.VehicleDetails("", "Corolla", 5);
            Assert.Equal("Vehicle Make is required!", AppOnDevice.Dialog.Message);
            Assert.Equal("VehicalInfoView", AppOnDevice.Screen);
        }

        [Fact]
        public void Next_with_a_spot_left_empty_alerts()
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            AppOnDevice.Go("P100");
            AppOnDevice.VehicleDetails("Toyota", "Corolla", 5);
            Device.Camera(jpeg);
            Device.Answer("Ok");
            Device.Item("ll_Thumbnails", 0);
            for (var spot = 0; spot < 11; spot++) Device.Tap("btn_Capture");
            // Taps on spots 0 to 10 fill 11 spots, and a null camera result leaves spot 11 empty.
            Device.Camera(null); // the user cancels the camera at the last spot
            Device.Tap("btn_Capture");
            Device.Tap("btn_Next");
            // Next is stopped by the same message as the empty-photo validator test in
            // CoreRulesTests.
            Assert.Equal("Please take or select the photo!", AppOnDevice.Dialog.Message);
            Assert.Equal("UploadPhotoView", AppOnDevice.Screen);
        }
    }
}
