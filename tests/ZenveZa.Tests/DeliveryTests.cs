/*
 * Drives the app screen by screen through AppOnDevice and Device to test delivery. It covers a
 * stored pickup taken up from the delivery tab, delivery-only orders, extra photos, a broken image
 * and the delivery date check. Two helpers bring a test to a known screen:
 * PendingPickupToDeliveryDate sends a one-vehicle pickup P100 and walks its delivery photos to the
 * date screen, and DeliveryOnlyToPhotos opens a new delivery order on the photo screen. Stored and
 * StoredPhotoKinds then read the shared database after the screens, checking status, photo kinds
 * and the PDF the send writes.
 */
using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using iTextSharp.text.pdf;
using Xunit;

namespace ZenveZa.Tests
{
    public class DeliveryTests
    {
        /// <summary>A stored pickup "P100" with one vehicle, taken up again from the delivery
        /// tab's row; ends on the delivery date screen.</summary>
        static string PendingPickupToDeliveryDate()
        {
            // The same picture file serves every camera capture in the test.
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            AppOnDevice.Go("P100");
            AppOnDevice.PickupVehicle(jpeg);
            Device.Tap("btn_Next");
            AppOnDevice.SendReport();
            Device.Tap("btn_Delivery");
            // Row 0 is P100, the only stored pickup; with a single vehicle the row opens the
            // delivery photos directly, skipping the vehicle list.
            Device.Item("ll_AllOrders", 0);
            Assert.Equal("DeliveryUploadPhotoView", AppOnDevice.Screen);
            AppOnDevice.TakeAllDeliverySpots(jpeg);
            Device.Tap("btn_Next");
            Assert.Equal("DCarrierInfoView", AppOnDevice.Screen);
            return jpeg;
        }

        /// <summary>A new delivery-only order from the delivery tab, its vehicle given; ends on the
        /// delivery photo screen.</summary>
        static string DeliveryOnlyToPhotos(string orderId)
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            Device.Tap("btn_Delivery");
            AppOnDevice.Go(orderId);
            AppOnDevice.VehicleDetails("Ford", "Focus", 0);
            Assert.Equal("DeliveryUploadPhotoView", AppOnDevice.Screen);
            return jpeg;
        }

        /// <summary>
        /// Uses Single, so it fails when no row or more than one row has that order id.
        /// </summary>
        static InspectionsTable Stored(string orderId) =>
            SACDBConnection.DbConnection.Table<InspectionsTable>().ToListAsync().Result.Single(i => i.OrderId == orderId);

        /// <summary>
        /// Returns the kinds of photo rows that actually hold a file, each kind once and in
        /// ascending order. Pickup rows come out as 0 and delivery rows as 1, as the tests below
        /// expect.
        /// </summary>
        static int[] StoredPhotoKinds() =>
            SACDBConnection.DbConnection.Table<InspectionPhotosTable>().ToListAsync().Result
                .Where(p => !string.IsNullOrEmpty(p.FilePath)).Select(p => p.InspectionType).Distinct().OrderBy(k => k).ToArray();

        [Fact]
        public void A_pending_pickup_is_delivered_from_the_delivery_tab()
        {
            PendingPickupToDeliveryDate();
            Device.Tap("datePickUpDelivery");
            // The date must be picked before Next; without it Next alerts, as
            // Next_without_a_delivery_date_alerts shows.
            Device.Date(DateTime.Today);
            Device.Tap("btn_Next");
            Assert.Equal("ReviewView", AppOnDevice.Screen);
            AppOnDevice.SendReport();

            Assert.Equal("HomeView", AppOnDevice.Screen);
            var order = Stored("P100");
            // Delivering a stored pickup keeps its row but sets the status to Complete and renames
            // the order to "Delivery - P100".
            Assert.Equal((int)InspectionStatus.Complete, order.OrderStatus);
            Assert.Equal("Delivery - P100", order.FullOrderName);
            Assert.Equal(new[] { 0, 1 }, StoredPhotoKinds());
            // Once delivered, the order drops out of the delivery tab's list.
            Assert.Empty(AppOnDevice.ViewModel<LandingViewModel>().AllOrders);

            // The user and vehicle page, 13 pickup photos (12 spots and the extra), 12 delivery photos.
            var pdf = Path.Combine(App.SDCardPath, "P100", "Delivery(P100).pdf");
            Assert.Equal(pdf, order.PDFPath);
            var reader = new PdfReader(pdf);
            Assert.Equal(1 + 13 + 12, reader.NumberOfPages);
            reader.Close();
        }

        [Fact]
        public void A_pending_pickup_of_two_vehicles_lists_them_undone_before_their_delivery_photos()
        {
            AppOnDevice.StartWithProfile();
            // Inserted straight into the database with 12 pickup photos per vehicle, so the
            // delivery tab lists a two-vehicle pickup without driving its screens.
            var p100 = new InspectionsTable { OrderId = "P100", FullOrderName = "Pickup - P100", CarrierInfo = new CarrierInfoTable(),
                VehicleInfo = new[] { "Focus", "Fiesta" }.Select(model => new VehicleInfoTable { Make = "Ford", Model = model,
                    InspectionPhotos = Enumerable.Range(1, 12).Select(spot => new InspectionPhotosTable { LocationType = spot, FilePath = $"/p/{spot}.Jpeg" }).ToList() }).ToList() };
            Assert.True(SACTableManipulations.Instance.InsertDataWithChildren<InspectionsTable>(p100).Result);
            Device.Tap("btn_Delivery");
            Device.Item("ll_AllOrders", 0);
            Assert.Equal("VehicleListView", AppOnDevice.Screen);
            // With two vehicles the row opens the vehicle list first, and neither vehicle counts
            // as done, though each has all its pickup photos.
            Assert.All(AppOnDevice.ViewModel<ZenveZa.ViewModels.VehicleListViewModel>().AllVehiclesList, v => Assert.False(v.IsPhotoSelectionCompleted));
        }

        [Fact]
        public void Next_again_after_going_back_from_the_delivery_date_keeps_each_photo_once()
        {
            PendingPickupToDeliveryDate();
            // Going back to the photo screen and pressing Next again runs that screen's save a
            // second time.
            Device.Back();
            Device.Tap("btn_Next");
            Device.Tap("datePickUpDelivery");
            Device.Date(DateTime.Today);
            Device.Tap("btn_Next");
            AppOnDevice.SendReport();
            var rows = SACDBConnection.DbConnection.Table<InspectionPhotosTable>().ToListAsync().Result;
            // The delivery grid holds two cells per spot: the extras test below skips 24 cells for
            // 12 spots. One pass gives 24 rows, and a duplicated save would give 48.
            Assert.Equal(24, rows.Count(p => p.InspectionType == 1));
        }

        [Fact]
        public void No_to_a_note_after_a_delivery_photo_opens_the_next_spot()
        {
            var jpeg = DeliveryOnlyToPhotos("D201");
            Device.Camera(jpeg);
            // A dialog may or may not show after the camera is set; it is answered only when
            // present.
            if (AppOnDevice.Dialog != null) Device.Answer("Ok");
            Device.Item("grid", 0);
            Device.Tap("btn_Capture");
            // Answering No to the note prompt moves on to the next spot's hint screen. After the
            // first spot that spot is Hood.
            Device.Answer("No");
            Assert.Equal("HintView", AppOnDevice.Screen);
            Assert.Equal("Hood", AppOnDevice.ViewModel<ZenveZa.ViewModels.HintViewModel>().LocationName);
        }

        [Fact]
        public void An_extra_delivery_photo_added_after_removing_an_earlier_one_keeps_the_others()
        {
            var jpeg = DeliveryOnlyToPhotos("D202");
            AppOnDevice.TakeAllDeliverySpots(jpeg);
            AppOnDevice.ExtraPhoto("first");
            AppOnDevice.ExtraPhoto("second");
            // Cell 24 is the first extra, past the 12 spots × 2 cells, so "first" is the one
            // removed.
            Device.Item("grid", 24);
            Device.Menu("action_remove");
            AppOnDevice.ExtraPhoto("third");
            var extras = AppOnDevice.ViewModel<DUploadPhotoViewModel>().AllInspectionPhotosModel.Skip(24);
            // Each extra fills two cells carrying its note, so four cells remain: second's pair,
            // then third's pair.
            Assert.Equal(new[] { "second", "second", "third", "third" }, extras.Select(p => p.Note));
            // The third extra's cell, past the gap the removed one left, opens that extra.
            Device.Item("grid", 26);
            Device.Menu("action_remove");
            // Removing the cell past the gap takes out third's pair and leaves second's.
            Assert.Equal(new[] { "second", "second" }, extras.Select(p => p.Note));
        }

        [Fact]
        public void A_delivery_photo_that_cannot_be_saved_alerts_and_the_progress_goes()
        {
            DeliveryOnlyToPhotos("D203");
            var broken = Path.Combine(AppOnDevice.NewFolder(), "car.jpg");
            // A file that is not an image makes saving the capture fail.
            File.WriteAllText(broken, "not a picture");
            Device.Camera(broken);
            if (AppOnDevice.Dialog != null) Device.Answer("Ok");
            Device.Item("grid", 0);
            Device.Tap("btn_Capture");
            // Single also proves the error alert is the only dialog left, so no progress dialog
            // stays open.
            Assert.Equal("Error", Assert.Single(Device.Dialogs).Title);
        }

        [Fact]
        public void Next_without_a_delivery_date_alerts()
        {
            PendingPickupToDeliveryDate();
            Device.Tap("btn_Next");
            Assert.Equal("Deliver date is empty!", AppOnDevice.Dialog.Message);
            // The alert keeps the user on the date screen.
            Assert.Equal("DCarrierInfoView", AppOnDevice.Screen);
        }

        [Fact]
        public void A_delivery_only_order_is_stored_with_status_2()
        {
            var jpeg = DeliveryOnlyToPhotos("D200");
            AppOnDevice.TakeAllDeliverySpots(jpeg);
            Device.Tap("btn_Next");
            Assert.Equal("VehicleListView", AppOnDevice.Screen);
            // After every delivery spot is taken, Next leads to the vehicle list with its one
            // vehicle marked done.
            Assert.True(AppOnDevice.ViewModel<ZenveZa.ViewModels.VehicleListViewModel>().AllVehiclesList.Single().IsPhotoSelectionCompleted);
            Device.Answer("Ok");
            Device.Tap("btn_Next");
            Assert.Equal("ReviewView", AppOnDevice.Screen);
            AppOnDevice.SendReport();

            Assert.Equal("HomeView", AppOnDevice.Screen);
            // A delivery-only order ends with status Delivery, not Complete, and holds only
            // delivery photos (kind 1).
            Assert.Equal((int)InspectionStatus.Delivery, Stored("D200").OrderStatus);
            Assert.Equal(new[] { 1 }, StoredPhotoKinds());
        }
    }
}
