/*
 * Four inspection stages numbered zero to three, starting with Pickup.
 */
namespace ZenveZa
{
    public enum InspectionStatus
    {
        Pickup = 0,
        PendingDelivery = 1,
        Delivery = 2,
        Complete = 3
    }
}
