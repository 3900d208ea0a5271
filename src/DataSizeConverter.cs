/*
 * Formats a byte count as a readable size string with binary units of 1024 for WPF bindings. The
 * static Convert can also be called directly. Converting back is refused.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TorneNex.SymeLix
{
    [ValueConversion(typeof(long), typeof(string))]
    class DataSizeConverter : IValueConverter
    {
        public object Convert(object theValue, Type theTargetType, object theParameter, System.Globalization.CultureInfo theCulture)
        {
            // The value must be a boxed long. A boxed int throws InvalidCastException.
            return Convert((long)theValue);
        }

        public object ConvertBack(object theValue, Type theTargetType, object theParameter, System.Globalization.CultureInfo theCulture)
        {
            return ConvertBack((string)theValue);
        }

        public static string Convert(long theSize)
        {
            // Thresholds are strict. Exactly 1024 bytes gives 1.0, which is not above 1, so it
            // prints "1024 bytes". 1536 bytes gives 1.5 and prints "1.50 kB".
            var aImpreciseSize = (double)theSize / 1073741824.0;

            // Example: 1610612736 bytes gives 1.5 and prints "1.50 GB". Invariant culture keeps
            // the decimal point regardless of locale.
            if (aImpreciseSize > 1.0)
                return string.Format(CultureInfo.InvariantCulture, "{0:F2} GB", aImpreciseSize);

            aImpreciseSize = (double)theSize / 1048576.0;

            if (aImpreciseSize > 1.0)
                return string.Format(CultureInfo.InvariantCulture, "{0:F2} MB", aImpreciseSize);

            aImpreciseSize = (double)theSize / 1024.0;

            if (aImpreciseSize > 1.0)
                return string.Format(CultureInfo.InvariantCulture, "{0:F2} kB", aImpreciseSize);

            // Zero and negative sizes also end here.
            return string.Format(CultureInfo.InvariantCulture, "{0:D} bytes", theSize);
        }

        public static string ConvertBack(string theTitle)
        {
            throw new NotImplementedException("Convert Size-String to Int64 failed.");
        }
    }
}
