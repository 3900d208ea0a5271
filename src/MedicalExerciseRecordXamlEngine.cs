/*
 * Builds XAML elements for an Exercise's scripts, data pages, call sheets and processings. Each
 * public method gets a data XElement from a new MedicalExerciseRecordFactory and turns it into
 * XAML. Scripts and data pages go through the private overloads, which write XAML text with
 * DocumentTransformer and parse it back into an XElement. For those two views, InformationFilePath
 * then decides how remarks are handled.
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace TorneNex.SymeLix
{
    public class MedicalExerciseRecordXamlEngine : MedicalRecordXamlEngine
    {
        public static XElement GetExerciseScriptsXamlXElement(Exercise theExercise, string theQualificationTitle)
        {
            // This resolves to the private overload that takes one XElement, so the factory's data
            // is transformed and reparsed before any remark step.
            XElement aExerciseScriptsXamlXElement = GetExerciseScriptsXamlXElement(new MedicalExerciseRecordFactory().GetExerciseScriptsData(theExercise, theQualificationTitle));
            
            // Without an information file, the parsed XAML is returned unchanged; with one, the
            // exercise adds its remarks to it.
            if (theExercise.InformationFilePath == null)
                return aExerciseScriptsXamlXElement;
                
            return theExercise.AddRemarksToXamlData(aExerciseScriptsXamlXElement);
        }
        public static XElement GetExerciseDataPagesXamlXElement(Exercise theExercise)
        {
            XElement aExerciseDataPagesXamlXElement = GetExerciseDataPagesXamlXElement(new MedicalExerciseRecordFactory().GetExerciseDataPagesData(theExercise));

			// This mirrors the scripts path but removes remarks instead, so data pages carry none
			// when an information file is set.
			if (theExercise.InformationFilePath == null)
				return aExerciseDataPagesXamlXElement;
		    
			return theExercise.RemoveRemarksFromXamlData(aExerciseDataPagesXamlXElement);
        }
        public static XElement GetExerciseCallSheetsXamlXElement(Exercise theExercise, string theQualificationTitle)
        {
            return GetCallSheetXamlXElement(new MedicalExerciseRecordFactory().GetExerciseCallSheetsData(theExercise, theQualificationTitle));
        }
        public static XElement GetExerciseProcessingsXamlXElement(Exercise theExercise, string theQualificationTitle)
        {
            return GetProcessingXamlXElement(new MedicalExerciseRecordFactory().GetExerciseProcessingsData(theExercise, theQualificationTitle));
        }

		#region Privates

        private static XElement GetExerciseScriptsXamlXElement(XElement theExerciseScriptsData)
        {
            // Parsing the writer's text makes malformed XAML throw here rather than later.
            return XElement.Parse(
				DocumentTransformer.GetExerciseXamlStringWriter(theExerciseScriptsData)
									.ToString()
				);
        }
		private static string GetExerciseScriptsXamlString(XElement theExerciseScriptsData)
		{
			return DocumentTransformer.GetExerciseXamlStringWriter(theExerciseScriptsData)
										.ToString();
		}
	    private static XElement GetExerciseDataPagesXamlXElement(XElement theExerciseDataPagesData)
	    {
			return XElement.Parse(
				DocumentTransformer.GetExerciseXamlStringWriter(theExerciseDataPagesData)
									.ToString()
				);
		}
		private static string GetExerciseDataPagesXamlString(XElement theExerciseDataPagesData)
		{
			return DocumentTransformer.GetExerciseXamlStringWriter(theExerciseDataPagesData)
										.ToString();
		}

		#endregion 
	}
}
