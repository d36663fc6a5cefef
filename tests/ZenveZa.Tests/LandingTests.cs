/*
 * Tests the Go action of the landing screen, which hands an InspectionsTable to the next screen.
 * HandedOrderId reads that table back through the MvvmCross IoC container. Orders are stored
 * either by driving a pickup to the send or by inserting rows directly. The tests then check which
 * screen opens and which id is handed on, including numbered copies of ids already stored, and the
 * alert for a missing id.
 */
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using MvvmCross;
using Xunit;

namespace ZenveZa.Tests
{
    public class LandingTests
    {
        /// <summary>The order Go handed on to the next screen.</summary>
        static string HandedOrderId => ((InspectionsTable)Mvx.IoCProvider.Resolve<INavigationParameter>().Parameter).OrderId;

        [Fact]
        public void Go_opens_a_new_pickup_and_numbered_copies_of_a_stored_id()
        {
            var jpeg = AppOnDevice.Jpeg();
            AppOnDevice.StartWithProfile();
            foreach (var orderId in new[] { "A12", "A12(1)" })
            {
                // The first Go hands on A12. Once A12 is sent the next hands on A12(1), and after
                // that the Go below hands on A12(2).
                AppOnDevice.Go("A12");
                Assert.Equal("VehicalInfoView", AppOnDevice.Screen);
                Assert.Equal(orderId, HandedOrderId);
                AppOnDevice.PickupVehicle(jpeg);
                Device.Tap("btn_Next");
                AppOnDevice.SendReport();
            }
            AppOnDevice.Go("A12");
            Assert.Equal("VehicalInfoView", AppOnDevice.Screen);
            Assert.Equal("A12(2)", HandedOrderId);

            // The delivery tab lists the stored pickups by order id.
            Device.Back();
            Device.Tap("btn_Delivery");
            Assert.Equal(new[] { "A12", "A12(1)" }, AppOnDevice.ViewModel<LandingViewModel>().AllOrders.Select(o => o.OrderId));

            // The next copy follows the highest number, not the first in text order, and a longer
            // id that starts the same is no copy.
            foreach (var orderId in new[] { "A12(9)", "A12(10)", "A123(20)" })
                Assert.True(SACTableManipulations.Instance.InsertData(new InspectionsTable { OrderId = orderId }).Result > 0);
            Device.Tap("btn_PickUp");
            AppOnDevice.Go("A12");
            // With A12(9) and A12(10) stored, the next copy is 10 + 1 = 11. The text order would
            // put "A12(9)" last and wrongly give 10, and counting A123(20) would give 21.
            Assert.Equal("A12(11)", HandedOrderId);
        }

        [Fact]
        public void Go_on_a_stored_delivery_after_taking_up_a_pending_pickup_opens_a_new_delivery_only_copy()
        {
            AppOnDevice.StartWithProfile();
            var p100 = new InspectionsTable { OrderId = "P100", FullOrderName = "Pickup - P100", CarrierInfo = new CarrierInfoTable(),
                VehicleInfo = new List<VehicleInfoTable> { new VehicleInfoTable { Make = "Ford", Model = "Focus" } } };
            var d200 = new InspectionsTable { OrderId = "D200", OrderStatus = 2, InspectionState = 1, FullOrderName = "Delivery - D200" };
            foreach (var order in new[] { p100, d200 })
                Assert.True(SACTableManipulations.Instance.InsertDataWithChildren<InspectionsTable>(order).Result);
            Device.Tap("btn_Delivery");
            AppOnDevice.Go("P100");
            Assert.Equal("DeliveryUploadPhotoView", AppOnDevice.Screen);
            if (AppOnDevice.Dialog != null) Device.Answer("Ok");
            Device.Back();
            // Yes confirms leaving the delivery photos without saving, which returns to the
            // landing screen.
            Device.Answer("Yes");
            Assert.Equal("HomeView", AppOnDevice.Screen);

            Device.Tap("btn_Delivery");
            AppOnDevice.Go("D200");
            Assert.Equal("VehicalInfoView", AppOnDevice.Screen);
            // D200 is already stored, so Go opens a copy D200(1), which keeps the Delivery status.
            Assert.Equal("D200(1)", HandedOrderId);
            Assert.Equal((int)InspectionStatus.Delivery, ((InspectionsTable)Mvx.IoCProvider.Resolve<INavigationParameter>().Parameter).OrderStatus);
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("   ", true)]
        public void Go_without_an_order_id_alerts(string orderId, bool deliveryTab)
        {
            AppOnDevice.StartWithProfile();
            if (deliveryTab) Device.Tap("btn_Delivery");
            AppOnDevice.Go(orderId);
            Assert.Equal("OrderId is required!", AppOnDevice.Dialog.Message);
            Assert.Equal("HomeView", AppOnDevice.Screen);
        }
    }
}
