/*
 * Twelve vehicle body locations numbered one to twelve; there is no zero member, so
 * default(EnumLocationTypes) matches none of them.
 */
namespace ZenveZa
{
    public enum EnumLocationTypes
    {
        FrontBumper = 1,
        Hood = 2,
        DriverSideFront = 3,
        DriverDoor = 4,
        DriverSideRear = 5,
        RearBumper = 6,
        TrunkOrRear = 7,
        PassengerSideRear = 8,
        Passengerdoor = 9,
        PassengerSideFront = 10,
        Windshield = 11,
        Roof = 12
    }
}
