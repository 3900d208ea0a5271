/*
 * Turns a Boolean into a WPF Visibility for bindings: true shows the element, while false or a
 * null value collapses it so it takes no layout space. Converting back is refused.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TorneNex.SymeLix
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object theValue, Type theTargetType, object theParameter, System.Globalization.CultureInfo theCulture)
        {
            if (theValue == null)
                return Visibility.Collapsed;

            // A non-null value that is not a boxed Boolean throws InvalidCastException here.
            return (((Boolean)theValue)) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object theValue, Type theTargetType, object theParameter, System.Globalization.CultureInfo theCulture)
        {
            throw new NotImplementedException("Convert Boolean to Control.Visibility failed.");
        }
    }
}
