/*
 * Binding converter that negates a boolean; the value must be a boxed bool, and ConvertBack
 * throws, so it suits one-way bindings only.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Velnelin.Core
{
    public class InvertBoolValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
