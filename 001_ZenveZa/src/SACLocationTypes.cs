/*
 * Maps each vehicle location value to a display label and to a photo instruction for the user; the
 * two switch statements cover the same twelve enum values, so a value added to the enum needs a
 * case in both to get any text.
 */
namespace ZenveZa
{
    public class SACLocationTypes
    {
        /// <summary>
        /// Returns the label for a location; the escaped quotes yield plain apostrophes, so
        /// DriverDoor gives Driver's Door.
        /// </summary>
        public static string GetStringValue(EnumLocationTypes type)
        {
            switch (type)
            {
                case EnumLocationTypes.FrontBumper:
                    return "Front Bumper";

                case EnumLocationTypes.Hood:
                    return "Hood";

                case EnumLocationTypes.DriverSideFront:
                    return "Driver\'s Side Front";

                case EnumLocationTypes.DriverDoor:
                    return "Driver\'s Door";

                case EnumLocationTypes.DriverSideRear:
                    return "Driver\'s Side Rear";

                case EnumLocationTypes.RearBumper:
                    return "Rear Bumper";

                case EnumLocationTypes.TrunkOrRear:
                    return "Trunk/Rear";

                case EnumLocationTypes.PassengerSideRear:
                    return "Passenger Side Rear";

                case EnumLocationTypes.Passengerdoor:
                    return "Passenger\'s Door";

                case EnumLocationTypes.PassengerSideFront:
                    return "Passenger Side Front";

                case EnumLocationTypes.Windshield:
                    return "Windshield";

                case EnumLocationTypes.Roof:
                    return "Roof";

                // A value without a case returns an empty string rather than throwing, so callers
                // get a blank label.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the photo prompt for a location. Driver and passenger sides share wording: both
        /// door values give the same door prompt and both front values the same front-tire prompt,
        /// so the text alone does not tell the side.
        /// </summary>
        public static string GetDescriptionValue(EnumLocationTypes type)
        {
            switch (type)
            {
                case EnumLocationTypes.FrontBumper:
                    return "Please take a close up picture of your Front Bumper.";

                case EnumLocationTypes.Hood:
                    return "Please take a close up picture of your Hood.";

                case EnumLocationTypes.DriverSideFront:
                    return "Please take a close up picture of the area around your Front Tire.";

                case EnumLocationTypes.DriverDoor:
                    return "Please take a close up picture of your Door(s).";

                case EnumLocationTypes.DriverSideRear:
                    return "Please take a close up picture of the area around your Rear Tire.";

                case EnumLocationTypes.RearBumper:
                    return "Please take a close up picture of your Rear Bumper.";

                case EnumLocationTypes.TrunkOrRear:
                    return "Please take a close up picture of your Trunk/Hatchback/Etc.";

                case EnumLocationTypes.PassengerSideRear:
                    return "Please take a close up picture of the area around your Rear Tire.";

                case EnumLocationTypes.Passengerdoor:
                    return "Please take a close up picture of your Door(s).";

                case EnumLocationTypes.PassengerSideFront:
                    return "Please take a close up picture of the area around your Front Tire.";

                case EnumLocationTypes.Windshield:
                    return "Please take a close up picture of your Windshield.";

                case EnumLocationTypes.Roof:
                    return "Please take a close up picture of your Roof. We know it\'s tricky, just do the best you can.";

                // Unmatched values again give an empty string.
                default:
                    return "";
            }
        }
    }
}
