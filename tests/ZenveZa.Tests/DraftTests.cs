/*
 * Tests SAVE AS DRAFT through the screens. Draft opens a pickup, takes a given number of photos
 * from the first thumbnail and backs out to save it. Drafts opens the draft list from the right
 * button's menu item "three" and returns the listed order ids. The tests check that drafts stay
 * out of history and the delivery tab and resume with their photos. They also check that going
 * back and forth does not duplicate photo rows, and that deleting a draft asks first and then
 * removes its rows and folder.
 */
using System.IO;
using System.Linq;
using Android.StandIn;
using ZenveZa.ViewModels;
using Xunit;

namespace ZenveZa.Tests
{
    public class DraftTests
    {
        /// <summary>On the landing screen: a pickup of the order with `photos` spots taken, SAVE AS DRAFT.</summary>
        static void Draft(string orderId, string jpeg, int photos)
        {
            AppOnDevice.Go(orderId);
            AppOnDevice.VehicleDetails("Toyota", "Corolla", 5);
            Device.Camera(jpeg);
            if (AppOnDevice.Dialog != null) Device.Answer("Ok");
            Device.Item("ll_Thumbnails", 0);
            // Each tap captures the current spot and moves on, so `photos` taps fill spots 0 to
            // photos − 1.
            for (var spot = 0; spot < photos; spot++) Device.Tap("btn_Capture");
            Device.Back();
            Device.Tap("btn_SaveAsDraft");
        }

        static string[] Drafts()
        {
            Device.Tap("ll_RightBtn");
            Device.Menu("three");
            return AppOnDevice.ViewModel<DraftListViewModel>().AllDrafts.Select(d => d.OrderId).ToArray();
        }

        [Fact]
        public void A_draft_is_kept_apart_goes_on_with_its_photos_and_moves_to_history_when_sent()
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            Draft("P300", jpeg, 3);
            Assert.Equal(Properties.Resources.SaveAsDraft_Message_ReportSave, AppOnDevice.Dialog.Message);
            Device.Answer("Ok");
            Assert.Equal("HomeView", AppOnDevice.Screen);

            Device.Tap("ll_RightBtn");
            // Menu item "two" opens history, and a draft must not appear there or in the delivery
            // tab's list.
            Device.Menu("two");
            Assert.Empty(AppOnDevice.ViewModel<OrderListViewModel>().AllOrders);
            Device.Back();
            Device.Tap("btn_Delivery");
            Assert.Empty(AppOnDevice.ViewModel<LandingViewModel>().AllOrders);
            Device.Tap("btn_PickUp");

            Assert.Equal(new[] { "P300" }, Drafts());
            Device.Item("lst_drafts", 0);
            // Opening a draft asks first; Ok resumes it at the vehicle list.
            Device.Answer("Ok");
            Device.Item("vehiclelist", 0);
            Device.Tap("btn_Next");
            // The three photos taken before saving are still there after the draft is resumed.
            Assert.Equal(3, AppOnDevice.ViewModel<UploadPhotoViewModel>().AllInspectionPhotosModel.Count(p => p.FilePath != null));

            Device.Item("ll_Thumbnails", 3);
            // Taps from spot 3 to 11 fill the remaining 9 spots, 12 in all.
            for (var spot = 3; spot < 12; spot++) Device.Tap("btn_Capture");
            Device.Answer("OK");
            Device.Tap("btn_Next");
            if (AppOnDevice.Dialog != null) Device.Answer("Ok");
            Device.Tap("btn_Next");
            AppOnDevice.SendReport();
            Assert.Equal("HomeView", AppOnDevice.Screen);

            // Once sent, the order leaves the draft list and shows in history.
            Assert.Empty(Drafts());
            Device.Back();
            Device.Tap("ll_RightBtn");
            Device.Menu("two");
            Assert.Equal(new[] { "P300" }, AppOnDevice.ViewModel<OrderListViewModel>().AllOrders.Select(o => o.OrderId));
        }

        [Fact]
        public void Save_as_draft_after_going_back_from_the_vehicle_list_keeps_each_photo_once()
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            AppOnDevice.Go("P303");
            AppOnDevice.VehicleDetails("Toyota", "Corolla", 5);
            AppOnDevice.TakeAllSpots(jpeg);
            Device.Tap("btn_Next");
            Device.Answer("Ok");
            Device.Back();
            Device.Tap("btn_SaveAsDraft");
            Device.Answer("Ok");
            // Twelve photo rows, not 24, after Next to the vehicle list, back and save; the
            // earlier save is not stored twice.
            Assert.Equal(12, SACDBConnection.DbConnection.Table<InspectionPhotosTable>().CountAsync().Result);

            Drafts();
            Device.Item("lst_drafts", 0);
            Device.Answer("Ok");
            Device.Item("vehiclelist", 0);
            Device.Tap("btn_Next");
            // On resuming, the photo screen shows each of the 12 cells once.
            Assert.Equal(12, AppOnDevice.ViewModel<UploadPhotoViewModel>().AllInspectionPhotosModel.Count);
        }

        [Theory]
        [InlineData("Yes")]
        [InlineData("No")]
        public void Deleting_a_draft_asks_and_on_yes_removes_it_with_its_rows_and_photos(string answer)
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            // Two drafts built the same way hold equal row counts, so deleting one halves each
            // table's count.
            foreach (var id in new[] { "P301", "P302" })
            {
                Draft(id, jpeg, 1);
                Device.Answer("Ok");
            }
            var db = SACDBConnection.DbConnection;
            // Counts the rows of the three tables with raw SQL, in a fixed order, so that before
            // and after can be compared element by element.
            int[] Rows() => new[] { "InspectionsTable", "VehicleInfoTable", "InspectionPhotosTable" }
                .Select(t => db.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM " + t).Result).ToArray();
            var before = Rows();
            var drafts = Drafts();
            Assert.Equal(2, drafts.Length);

            // The tap reaches the first draft's delete button, drafts[0], as the Skip(1) below
            // expects.
            Device.Tap("img_DraftDelete");
            Assert.StartsWith(Properties.Resources.DraftList_AlertMessage_Delete, AppOnDevice.Dialog.Message);
            Device.Answer(answer);

            var yes = answer == "Yes";
            Assert.Equal(yes ? drafts.Skip(1) : drafts, AppOnDevice.ViewModel<DraftListViewModel>().AllDrafts.Select(d => d.OrderId));
            Assert.Equal(yes ? before.Select(n => n / 2) : before, Rows());
            // The first draft's folder under SDCardPath goes only on Yes, and the second draft's
            // folder stays either way.
            Assert.Equal(!yes, Directory.Exists(Path.Combine(App.SDCardPath, drafts[0])));
            Assert.True(Directory.Exists(Path.Combine(App.SDCardPath, drafts[1])));
        }
    }
}
