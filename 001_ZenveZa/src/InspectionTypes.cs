/*
 * Two inspection kinds: Pickup is zero and Delivery is one.
 */
namespace ZenveZa
{
    public enum InspectionTypes
    {
        Pickup = 0,
        Delivery = 1
    }
}
