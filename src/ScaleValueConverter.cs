/*
 * A one-way WPF binding converter that multiplies a double by ValueToScale and prints the result
 * with NumberOfSignificantDigits decimal places; converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace TorneNex.SymeLix {
    [ValueConversion( typeof( double ), typeof( string ) )]
    class ScaleValueConverter : IValueConverter {
        private double myValueToScale = 1;
        private int myNumberOfSignificantDigits = 2;

        public double ValueToScale {
            get { return myValueToScale; }
            set { myValueToScale = value; }
        }

        public int NumberOfSignificantDigits {
            get { return myNumberOfSignificantDigits; }
            set { myNumberOfSignificantDigits = value; }
        }

        public Object Convert( Object theValue, Type theTargetType, Object theParameter, System.Globalization.CultureInfo theCulture ) {
            // Builds the format first, so with 2 digits it becomes "{0:F2}", and 0.5 scaled by 100
            // gives "50.00". A value that is not a boxed double fails the cast.
            return string.Format( string.Format( "{{0:F{0}}}", myNumberOfSignificantDigits ), ( double )theValue * myValueToScale );
        }

        public Object ConvertBack( Object theValue, Type theTargetType, Object theParameter, System.Globalization.CultureInfo theCulture ) {
            throw new NotSupportedException( );
        }

    }
}
