/*
 * Turns a training into XAML elements for its scripts, data pages, call sheets and processings.
 * Each public method has a new MedicalTrainingRecordFactory build a data XElement from the
 * training and then passes it to a renderer. Scripts and data pages go through
 * DocumentTransformer.GetTrainingXamlStringWriter, and the resulting text is parsed back into an
 * XElement. Call sheets and processings use GetCallSheetXamlXElement and GetProcessingXamlXElement
 * from the base engine. Only scripts and data pages get remarks merged in, and only when the
 * training has an InformationFilePath.
 */
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class MedicalTrainingRecordXamlEngine : MedicalRecordXamlEngine
    {
        public static XElement GetTrainingScriptsXamlXElement(Training theTraining, string theQualificationTitle)
        {
            // Overload resolution picks the private XElement version below, which runs the
            // transform and reparses its text.
            var aTrainingScriptsData = GetTrainingScriptsXamlXElement(new MedicalTrainingRecordFactory().GetTrainingScriptsData(theTraining, theQualificationTitle));
            // A null InformationFilePath means there are no remarks to merge, so the rendered XAML
            // is returned unchanged.
            return theTraining.InformationFilePath == null
                ? aTrainingScriptsData
                : theTraining.AddRemarksToXamlData(aTrainingScriptsData);
        }

        public static XElement GetTrainingDataPagesXamlXElement(Training theTraining)
        {
            var aTrainingDataPagesData = GetTrainingDataPagesXamlXElement(new MedicalTrainingRecordFactory().GetTrainingDataPagesData(theTraining));
            return theTraining.InformationFilePath == null
                ? aTrainingDataPagesData
                : theTraining.AddRemarksToXamlData(aTrainingDataPagesData);
        }

        public static XElement GetTrainingCallSheetsXamlXElement(Training theTraining, string theQualificationTitle)
        {
            return GetCallSheetXamlXElement(new MedicalTrainingRecordFactory().GetTrainingCallSheetsData(theTraining, theQualificationTitle));
        }

        public static XElement GetTrainingProcessingsXamlXElement(Training theTraining, string theQualificationTitle)
        {
            return GetProcessingXamlXElement(new MedicalTrainingRecordFactory().GetTrainingProcessingsData(theTraining, theQualificationTitle));
        }

        private static XElement GetTrainingScriptsXamlXElement(XElement theTrainingScriptsData)
        {
            return XElement.Parse(DocumentTransformer.GetTrainingXamlStringWriter(theTrainingScriptsData).ToString());
        }

        /// <summary>
        /// Runs the same transform as the element overload but returns the raw XAML text, so the
        /// output is never parsed or checked as XML here.
        /// </summary>
        private static string GetTrainingScriptsXamlString(XElement theTrainingScriptsData)
        {
            return DocumentTransformer.GetTrainingXamlStringWriter(theTrainingScriptsData).ToString();
        }

        private static XElement GetTrainingDataPagesXamlXElement(XElement theTrainingDataPagesData)
        {
            return XElement.Parse(DocumentTransformer.GetTrainingXamlStringWriter(theTrainingDataPagesData).ToString());
        }

        private static string GetTrainingDataPagesXamlString(XElement theTrainingDataPagesData)
        {
            return DocumentTransformer.GetTrainingXamlStringWriter(theTrainingDataPagesData).ToString();
        }
    }
}
