/*
 * One-way WPF binding converter that maps a string binding value to the display text returned by
 * the shared stress factor provider instance; converting back always throws.
 */
namespace TorneNex.SymeLix {
	
	using System;
	using System.Windows.Data;
	using System.Globalization;
	
	
	[ValueConversion( typeof(string), typeof(string))]
	public class StressFactorClassConverter : IValueConverter {
		public object Convert(object theValue, Type theTargetType, object theParameter, CultureInfo theCulture) {
			// The cast throws InvalidCastException for a non-string value, while null passes on to
			// the provider unchanged.
			return(StressFactorsProvider.Instance.GetStressFactorGroupDisplayText((string)theValue));
		}
		public object ConvertBack(object theValue, Type theTargetType, object theParameter, CultureInfo theCulture) {
			throw new NotImplementedException(string.Format("Convert stress factor class value '{0}' from german to english failed.", (string)theValue));
		}
	}
}
