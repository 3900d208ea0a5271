/*
 * A one-way WPF converter that turns four known edition identifiers into German display titles.
 * ConvertBack always throws NotImplementedException.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;

namespace TorneNex.SymeLix
{
  [ValueConversion(typeof(string), typeof(string))]
  public class EditionIdConverter : IValueConverter
  {
    public Object Convert(Object theValue, Type theTargetType, Object theParameter, CultureInfo theCulture)
    {
      // The cast requires a string. A non-string value throws InvalidCastException, and null
      // passes the cast and ends in the exception below.
      return GetEditionDisplalyTitle((string)theValue);
    }

    public Object ConvertBack(Object theValue, Type theTargetType, Object theParameter, CultureInfo theCulture)
    {
      throw new NotImplementedException(string.Format("Convert stress factor class value '{0}' from german to english failed.", (string)theValue));
    }

    /// <summary>
    /// Comparison is exact and case-sensitive. Any other identifier, including null, throws
    /// ArgumentOutOfRangeException, which reaches the binding through Convert.
    /// </summary>
    public static string GetEditionDisplalyTitle(string theEditionId)
    {
      if (theEditionId == "BasicPacket-ScriptGenerators") return "Programsammlung 'Drehbuchgeneratoren'";
      else if (theEditionId == "AddOns-Documents") return "Programm 'Dokumente'";
      else if (theEditionId == "AddOns-Examination") return "Programm 'Prüfung Sanitätsausbildung'";
      else if (theEditionId == "StudyService") return "Web-Service 'Study Service'";
      else throw new ArgumentOutOfRangeException(string.Format("Convert edition identifier value '{0}' from english to german failed.", theEditionId));
    }
  }
}
