using System;
using System.Globalization;
using Android.Views;
using MvvmCross.Converters;

namespace Velnelin.Droid.Converter
{
    /// <summary>
    /// Shows a view for the int 1 and hides it (Gone) for any other value; the landing screen
    /// shows its delivery panel with it when InspectionState is 1.
    /// </summary>
    public class IntVisiblityConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IntValue.Of(value) == 1 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Visible gives back 1, anything else 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ViewStates state && state == ViewStates.Visible ? 1 : 0;
        }
    }

    /// <summary>
    /// Shows a view for the int 0 and hides it (Gone) for any other value; the landing screen
    /// shows its pickup panel with it when InspectionState is 0.
    /// </summary>
    public class InverseIntVisiblityConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IntValue.Of(value) == 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Visible gives back 0, anything else 1.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ViewStates state && state == ViewStates.Visible ? 0 : 1;
        }
    }

    static class IntValue
    {
        /// <summary>
        /// The bound value as an int; null or a value that is no number counts as -1, which
        /// neither converter shows.
        /// </summary>
        public static int Of(object value)
        {
            switch (value)
            {
                case null:
                    return -1;
                case int i:
                    return i;
                case Enum e:
                    return System.Convert.ToInt32(e, CultureInfo.InvariantCulture);
                default:
                    return int.TryParse(System.Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed) ? parsed : -1;
            }
        }
    }
}
