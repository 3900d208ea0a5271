/*
 * Builds XAML for medical study documents (a script, a data page, a call sheet and a processing
 * view) from study, location, qualification, laterality and stress-factor titles. Each public
 * static method creates its own MedicalRecordFactory to build the study data as an XElement. Some
 * methods then reshape that data through further factory steps. The data is then handed to a
 * rendering method that returns either an XElement or a string. The class keeps no state between
 * calls, so the methods can be called in any order.
 */
namespace TorneNex.SymeLix
{
    public class MedicalStudyRecordXamlEngine
        : MedicalRecordXamlEngine
    {
        //
        //  Get
        //

        public static System.Xml.Linq.XElement GetStudyScriptXamlXElement(
            string theStudyTitle,
            string theLocationTitle,
            string theQualificationTitle,
            string theLateralityTitle,
            string[] theStressFactorsTitles
        )
        {
            // The factory returns the study data as an XElement. The return call below binds to
            // the private XElement overload because its only argument is an XElement, not a set of
            // strings.
            MedicalRecordFactory aMedicalRecordFactory = new MedicalRecordFactory();
            System.Xml.Linq.XElement aStudyScriptData = aMedicalRecordFactory.GetStudyScriptData(
                theStudyTitle,
                theLocationTitle,
                theQualificationTitle,
                theLateralityTitle,
                theStressFactorsTitles
            );
            return GetStudyScriptXamlXElement(aStudyScriptData);
        }

        public static System.Xml.Linq.XElement GetStudyDataPageXamlXElement(
            string theStudyTitle
            )
        {
            MedicalRecordFactory aMedicalRecordFactory = new MedicalRecordFactory();
            System.Xml.Linq.XElement aStudyDataPageData = aMedicalRecordFactory.GetStudyDataPageData(theStudyTitle);

            return GetStudyDataPageXamlXElement(aStudyDataPageData);
        }

        public static System.Xml.Linq.XElement GetStudyCallSheetXamlXElement(
            string theStudyTitle,
            string theLocationTitle,
            string theQualificationTitle,
            string theLateralityTitle,
            string[] theStressFactorsTitles
        )
        {
            MedicalRecordFactory aMedicalRecordFactory = new MedicalRecordFactory();
            System.Xml.Linq.XElement aCallSheetData = aMedicalRecordFactory.GetStudyScriptData(
                theStudyTitle,
                theLocationTitle,
                theQualificationTitle,
                theLateralityTitle,
                theStressFactorsTitles
            );
            // The call sheet starts from the same script data as the script view. Each factory
            // step takes the previous step's result, so location data is rebuilt on the already
            // converted element.
            aCallSheetData = aMedicalRecordFactory.TransformStudyScriptDataToCallSheetData(aCallSheetData);
            aCallSheetData = aMedicalRecordFactory.RecreateLocationData(aCallSheetData);

            return GetCallSheetXamlXElement(aCallSheetData);
        }

        public static System.Xml.Linq.XElement GetStudyProcessingXamlXElement(
            string theStudyTitle,
            string theLocationTitle,
            string theQualificationTitle,
            string theLateralityTitle,
            string[] theStressFactorsTitles
        )
        {
            MedicalRecordFactory aMedicalRecordFactory = new MedicalRecordFactory();
            System.Xml.Linq.XElement aProcessingData = aMedicalRecordFactory.GetStudyScriptData(
                theStudyTitle,
                theLocationTitle,
                theQualificationTitle,
                theLateralityTitle,
                theStressFactorsTitles
            );
            // Four steps run in sequence, and each result replaces the current element. The
            // actions and Mstart data are therefore added to the converted, location-rebuilt
            // element rather than to the raw script data.
            aProcessingData = aMedicalRecordFactory.TransformStudyScriptDataToProcessingData(aProcessingData);
            aProcessingData = aMedicalRecordFactory.RecreateLocationData(aProcessingData);
            aProcessingData = aMedicalRecordFactory.AddAbcdeActionsDonutsData(aProcessingData);
            aProcessingData = aMedicalRecordFactory.AddMstartData(aProcessingData);

            return GetProcessingXamlXElement(aProcessingData);
        }

        public static string GetStudyScriptXamlString(
            string theStudyTitle,
            string theLocationTitle,
            string theQualificationTitle,
            string theLateralityTitle,
            string[] theStressFactorsTitles
        )
        {
            MedicalRecordFactory aMedicalRecordFactory = new MedicalRecordFactory();

            // The string form is rendered by GetScriptXamlString. The XElement methods in this
            // class use DocumentTransformer.GetStudyXamlStringWriter instead.
            return GetScriptXamlString(aMedicalRecordFactory.GetStudyScriptData(
                theStudyTitle,
                theLocationTitle,
                theQualificationTitle,
                theLateralityTitle,
                theStressFactorsTitles
            ));
        }

        public static string GetStudyDataPageXamlString(
            string theStudyTitle
        )
        {
            MedicalRecordFactory aMedicalRecordFactory = new MedicalRecordFactory();

            // The data page string goes through the same GetScriptXamlString renderer as the
            // script string. Only the factory data differs.
            return GetScriptXamlString(aMedicalRecordFactory.GetStudyDataPageData(theStudyTitle));
        }

        private static System.Xml.Linq.XElement GetStudyScriptXamlXElement(System.Xml.Linq.XElement theStudyScriptData)
        {
            // The transformer writes XAML text into a StringWriter, and that text is parsed back
            // into one XElement. Parse throws an XmlException unless the text has exactly one
            // well-formed root element.
            return System.Xml.Linq.XElement.Parse(DocumentTransformer.GetStudyXamlStringWriter(theStudyScriptData).ToString());
        }

        private static string GetStudyScriptXamlString(System.Xml.Linq.XElement theStudyScriptData)
        {
            // The transformer's text is returned directly, without the parse step of the XElement
            // variant. The XAML is therefore not checked for well-formedness at this point.
            return DocumentTransformer.GetStudyXamlStringWriter(theStudyScriptData).ToString();
        }

        private static System.Xml.Linq.XElement GetStudyDataPageXamlXElement(System.Xml.Linq.XElement theStudyDataPageData)
        {
            // Data page data goes through the same GetStudyXamlStringWriter as script data. Any
            // difference between the two outputs comes from the data that the factory builds.
            return System.Xml.Linq.XElement.Parse(DocumentTransformer.GetStudyXamlStringWriter(theStudyDataPageData).ToString());
        }

        private static string GetStudyDataPageXamlString(System.Xml.Linq.XElement theStudyDataPageData)
        {
            return DocumentTransformer.GetStudyXamlStringWriter(theStudyDataPageData).ToString();
        }
    }
}
