/*
 * Tests the order history screen reached from the landing screen's right button and menu item
 * "two". HistoryOfP100AndD200 sends a pickup P100 through the screens, inserts a childless
 * delivery-only D200 and opens history from the delivery tab. The tests check the listed names,
 * deleting with and without confirmation, and that P100's rows and photo folder are removed on
 * Yes. A separate test mails a save-only order's PDF twice from history and reads the sent
 * intents.
 */
using System.IO;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Xunit;

namespace ZenveZa.Tests
{
    public class HistoryTests
    {
        /// <summary>P100 stored through a pickup, a delivery-only D200 beside it (inserted as the app
        /// stores rows, only to have a second order), and history opened from the delivery tab.</summary>
        static void HistoryOfP100AndD200()
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            AppOnDevice.Go("P100");
            AppOnDevice.PickupVehicle(jpeg);
            Device.Tap("btn_Next");
            AppOnDevice.SendReport();
            var d200 = new InspectionsTable { OrderId = "D200", OrderStatus = 2, InspectionState = 1, FullOrderName = "Delivery - D200" };
            Assert.True(SACTableManipulations.Instance.InsertDataWithChildren<InspectionsTable>(d200).Result);
            Device.Tap("btn_Delivery");
            Device.Tap("ll_RightBtn");
            Device.Menu("two");
            Assert.Equal("OrderDetailView", AppOnDevice.Screen);
            // History lists the pickup before the delivery-only order, by each order's full name.
            Assert.Equal(new[] { "Pickup - P100", "Delivery - D200" }, Orders());
            Assert.True(Directory.Exists(Path.Combine(App.SDCardPath, "P100")));
        }

        static string[] Orders() => AppOnDevice.ViewModel<OrderListViewModel>().AllOrders.Select(o => o.FullOrderName).ToArray();

        static string[] Stored() => SACDBConnection.DbConnection.Table<InspectionsTable>().ToListAsync().Result.Select(i => i.OrderId).ToArray();

        [Fact]
        public void History_lists_saved_orders_and_delete_removes_one_with_its_photos()
        {
            HistoryOfP100AndD200();
            Device.Tap("img_OrderDelete"); // P100's row
            Device.Answer("Yes");
            // Yes brings a second dialog confirming the delete, closed with OK.
            Assert.Equal("Order deleted successfully!", AppOnDevice.Dialog.Message);
            Device.Answer("OK");
            Assert.Equal(new[] { "Delivery - D200" }, Orders());
            Assert.Equal(new[] { "D200" }, Stored());
            // D200 was inserted without children, so empty vehicle and photo tables mean P100's
            // children went with it.
            Assert.Empty(SACDBConnection.DbConnection.Table<VehicleInfoTable>().ToListAsync().Result);
            Assert.Empty(SACDBConnection.DbConnection.Table<InspectionPhotosTable>().ToListAsync().Result);
            Assert.False(Directory.Exists(Path.Combine(App.SDCardPath, "P100")));

            // Back returns to the landing screen in the tab history was opened from, now without P100.
            Device.Back();
            Assert.Equal("HomeView", AppOnDevice.Screen);
            // The landing state is 1 here because history was opened after tapping btn_Delivery.
            Assert.Equal(1, AppOnDevice.ViewModel<LandingViewModel>().InspectionState);
            Assert.Empty(AppOnDevice.ViewModel<LandingViewModel>().AllOrders);
        }

        [Fact]
        public void A_saved_only_order_is_mailed_again_from_history_with_its_pdf()
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            // An id that already ends in "(1)" must be kept as typed in folder, file and subject
            // names.
            AppOnDevice.Go("P100(1)");
            AppOnDevice.PickupVehicle(jpeg);
            Device.Tap("btn_Next");
            // Save only, without sending, still writes the PDF and stores its path.
            Device.Tap("btn_SaveOnly");
            Device.Answer("Ok");
            // A further dialog may follow; it is dismissed with Remind me later when present.
            if (AppOnDevice.Dialog != null) Device.Answer("Remind me later");
            var pdf = Path.Combine(App.SDCardPath, "P100(1)", "Pickup(P100(1)).pdf");
            Assert.True(File.Exists(pdf));
            Assert.Equal(pdf, SACDBConnection.DbConnection.Table<InspectionsTable>().ToListAsync().Result.Single().PDFPath);

            Device.Tap("ll_RightBtn");
            Device.Menu("two");
            Device.Tap("img_OrderMail");
            Device.Back();
            // The order is mailed twice: once from the row's mail icon and, after Back, once from
            // the opened row's right button.
            Device.Item("lst_orders", 0);
            Device.Tap("ll_RightBtn");
            Assert.Empty(Device.Errors);
            // Only ActionSend intents among those that left the app are counted.
            var mails = Device.LeftApp.OfType<Intent>().Where(i => i.Action == Intent.ActionSend).ToList();
            Assert.Equal(Enumerable.Repeat("content://com.nortato.zenveza.fileprovider/external_files/Photos/P100(1)/Pickup(P100(1)).pdf", 2),
                mails.Select(i => i.GetParcelableExtra(Intent.ExtraStream).ToString()));
            // The copy number stays in the subject, from the history row as from the review.
            Assert.Equal(Enumerable.Repeat("Pickup photos - P100(1)", 2), mails.Select(i => i.GetStringExtra(Intent.ExtraSubject)));
        }

        [Fact]
        public void Delete_answered_no_keeps_the_order()
        {
            HistoryOfP100AndD200();
            Device.Tap("img_OrderDelete");
            // The message quotes the order's full name.
            Assert.Equal("Are you sure you want to delete? \"Pickup - P100\" ?", AppOnDevice.Dialog.Message);
            Device.Answer("No");
            // No closes the dialog with no further alert.
            Assert.Null(AppOnDevice.Dialog);
            Assert.Equal(new[] { "Pickup - P100", "Delivery - D200" }, Orders());
            Assert.Equal(new[] { "P100", "D200" }, Stored());
            Assert.True(Directory.Exists(Path.Combine(App.SDCardPath, "P100")));
        }
    }
}
