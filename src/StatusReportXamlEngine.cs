namespace TorneNex.SymeLix {
	using System.Xml.Linq;
	
	
	// Erstellt die XAML-Darstellung eines Statusberichts.
	internal class StatusReportXamlEngine  {
		
		// Transformiert die Statusberichtsdaten in ein XAML-Element.
		// Param 1: XML-Dokument mit den Statusberichtsdaten.
		// Return: XAML-Element des Statusberichts.
		public static XElement GetStatusReportXamlXElement(XElement theStatusReportData) {
			// The transformer output is parsed again as XML, so invalid markup there throws here.
			return(XElement.Parse(DocumentTransformer.GetStatusReportXamlStringWriter(theStatusReportData).ToString()));
		}
	}
}
