/*
 * Maps a nullable Boolean to a text box background for WPF bindings: true gives a white brush,
 * while null or false returns whatever was passed as the converter parameter. Converting back is
 * refused with an exception.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace TorneNex.SymeLix
{
    [ValueConversion(typeof(Boolean?), typeof(String))]
    public class BooleanObjectToTextBoxBackgroundConverter : IValueConverter
    {
        public object Convert(object theValue, Type theTargetType, object theParameter, System.Globalization.CultureInfo theCulture)
        {
            if (theValue == null)
                return theParameter;

            // A false value also falls through to the parameter, so the caller's brush applies to
            // both null and false.
            return (((Boolean?)theValue).Value) ? Brushes.White : theParameter;
        }

        public object ConvertBack(object theValue, Type theTargetType, object theParameter, System.Globalization.CultureInfo theCulture)
        {
            throw new NotImplementedException("Convert Boolean? to TextBox.Background Brush failed.");
        }
    }
}
