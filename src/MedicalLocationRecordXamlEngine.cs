/*
 * Looks up a location by title through MedicalRecordProvider.Instance, transforms its data to XAML
 * and parses the result into an XElement.
 */
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class MedicalLocationRecordXamlEngine
    {
        public static XElement GetLocationDataPageXamlXElement(string theLocationTitle)
        {
            return GetLocationXamlXElement(MedicalRecordProvider.Instance.GetExtendedLocationByTitle(theLocationTitle));
        }
		
		#region Privates

		private static XElement GetLocationXamlXElement(XElement theLocationData)
		{
			return XElement.Parse(
				DocumentTransformer.GetLocationXamlStringWriter(theLocationData)
									.ToString()
				);
		}
		#endregion 
	}
}
