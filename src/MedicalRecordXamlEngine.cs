/*
 * Protected static helpers that turn practice, call sheet and processing data into XAML through
 * DocumentTransformer. Each comes in two forms: the transform's text as a string, or that text
 * parsed into an XElement. The script helpers and the data page helpers run the same study
 * transform, so for the same data they give the same XAML.
 */
namespace TorneNex.SymeLix
{
    public class MedicalRecordXamlEngine
    {
        //
        //  Protected
        //

        protected static System.Xml.Linq.XElement GetScriptXamlXElement(System.Xml.Linq.XElement thePracticeData)
        {
            // XElement.Parse needs the transform output to be one well-formed root element, or it
            // throws. The matching string variant returns the same text without parsing it.
            return System.Xml.Linq.XElement.Parse(DocumentTransformer.GetStudyXamlStringWriter(thePracticeData).ToString());
        }

        protected static string GetScriptXamlString(System.Xml.Linq.XElement thePracticeData)
        {
            return DocumentTransformer.GetStudyXamlStringWriter(thePracticeData).ToString();
        }

        protected static System.Xml.Linq.XElement GetDataPageXamlXElement(System.Xml.Linq.XElement thePracticeData)
        {
            return System.Xml.Linq.XElement.Parse(DocumentTransformer.GetStudyXamlStringWriter(thePracticeData).ToString());
        }

        protected static string GetDataPageXamlString(System.Xml.Linq.XElement thePracticeData)
        {
            return DocumentTransformer.GetStudyXamlStringWriter(thePracticeData).ToString();
        }

        protected static System.Xml.Linq.XElement GetCallSheetXamlXElement(System.Xml.Linq.XElement theCallSheetsData)
        {
            return System.Xml.Linq.XElement.Parse(DocumentTransformer.GetCallSheetsXamlStringWriter(theCallSheetsData).ToString());
        }

        protected static string GetCallSheetXamlString(System.Xml.Linq.XElement theCallSheetsData)
        {
            return DocumentTransformer.GetCallSheetsXamlStringWriter(theCallSheetsData).ToString();
        }

        protected static System.Xml.Linq.XElement GetProcessingXamlXElement(System.Xml.Linq.XElement theProcessingData)
        {
            return System.Xml.Linq.XElement.Parse(DocumentTransformer.GetProcessingXamlStringWriter(theProcessingData).ToString());
        }

        protected static string GetProcessingXamlString(System.Xml.Linq.XElement theProcessingData)
        {
            return DocumentTransformer.GetProcessingXamlStringWriter(theProcessingData).ToString();
        }
    }
}
