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
