/*
 * Turns a text identifier of the form "<Document Type>::<parameters>" into XAML markup, and wraps
 * that markup in a ValleVanDocument that can mark a find pattern. The static GetDocument splits
 * the identifier and branches on the type token, handing the parameter to a provider, a XAML
 * engine, a file load or an XSLT transform. The instance GetDocument overloads take extra inputs
 * (titles, a Training, an Exercise, an XElement, a style sheet or an Exception) and branch the
 * same way before building the ValleVanDocument. Failures are rethrown as GarbeLor with the
 * identifier in the message, so nested calls give nested GarbeLors. The one exception is the
 * Exception overload, which shows a message box and returns null.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Document Server - class for producing documents (<see cref="ValleVanDocument"/>).
    /// </summary>
    public class DocumentServer
    {

        /// <summary>
        /// Builds a document from an arbitrary XML tree, using the XamlString route only when there
        /// is something to find. With an empty or null pattern the engine's flow document is used
        /// directly. Otherwise the XAML string is parsed back into an XElement so the pattern
        /// constructor can mark matches in it. The title from GetTitle is set afterwards in both
        /// cases.
        /// </summary>
        private ValleVanDocument GetDocumentFromXmlTree(XElement theXElement, string theFindPattern)
        {
            ValleVanDocument result;

            string xamlString = XmlDocumentXamlEngine.GetXElementXamlString(theXElement);
            // The xamlString computed above is read only in the second branch. The choice rests on
            // IsNullOrEmpty, so an empty pattern and a null pattern behave the same.
            result = string.IsNullOrEmpty(theFindPattern) ? new ValleVanDocument(XmlDocumentXamlEngine.GetXElementFlowDocument(theXElement)) :
                                                            new ValleVanDocument(XElement.Parse(xamlString), theFindPattern);
            result.Title = GetTitle(theXElement);
            return result;
        }

        /// <summary>
        /// Builds a display title from the element name plus up to three suffixes, appended in a
        /// fixed order: the Title attribute, the Titel attribute, then the Name child element. Each
        /// suffix that is present is added, so they can stack. For example, &lt;Patient
        /// Title="A"&gt;&lt;Name&gt;B&lt;/Name&gt;&lt;/Patient&gt; gives "Patient: A: B", and a
        /// bare &lt;Patient/&gt; gives just "Patient".
        /// </summary>
        private string GetTitle(XElement theXElement)
        {
            StringBuilder result = new StringBuilder();
            result.Append(theXElement.Name);
            if (theXElement.Attribute("Title") != null)
                result.AppendFormat(": {0}", theXElement.Attribute("Title").Value);
            if (theXElement.Attribute("Titel") != null)
                result.AppendFormat(": {0}", theXElement.Attribute("Titel").Value);
            if (theXElement.Element("Name") != null)
                result.AppendFormat(": {0}", theXElement.Element("Name").Value);
            return result.ToString();
        }

        /// <summary>
        /// Expects an identifier with at least three dot-separated parts, such as
        /// "Information.A.B", and uses parts 1 and 2 as the provider keys. Part 0 is ignored. With
        /// fewer parts, indexing identifierParts[2] throws IndexOutOfRangeException. It routes
        /// through the instance "XmlData" branch, which receives the XSLT FileInfo itself rather
        /// than its path string.
        /// </summary>
        private ValleVanDocument GetInformationItemDocument(string theUniformInformationIdentifier, string theItemTitle, string theFindPattern)
        {
            string[] identifierParts = theUniformInformationIdentifier.Split(new string[] { "." }, StringSplitOptions.None);
            return GetDocument("XmlData", InformationProvider.Instance.GetInformationItemDataById(identifierParts[1], identifierParts[2], theItemTitle),
                                          InformationProvider.Instance.GetItemXsltFileInfoById(identifierParts[1], identifierParts[2]), theFindPattern);
        }

        /// <summary>
        /// An existing file path takes precedence over an object id. A string that happens to name
        /// a file on disk is therefore loaded from that file, even if it also matches one of the
        /// known ids.
        /// </summary>
        private static XElement GetXmlData(string theXmlDataId)
        {
            if (File.Exists(theXmlDataId))
                return GetXmlDataFromXmlFilePath(theXmlDataId);
            return GetXmlDataFromXmlObjectId(theXmlDataId);
        }

        private static XElement GetXmlDataFromXmlFilePath(string theXmlFilePath)
        {
            return XElement.Load(theXmlFilePath);
        }

        /// <summary>
        /// Only two object ids are recognised, and the comparison is exact and case-sensitive. Any
        /// other id throws ArgumentOutOfRangeException, which TransformXmlDataByStyleSheet then
        /// wraps in a GarbeLor.
        /// </summary>
        private static XElement GetXmlDataFromXmlObjectId(string theXmlObjectId)
        {
            if (theXmlObjectId == "MedicalCases.Locations")
                return MedicalRecordProvider.Instance.LocationsData;
            if (theXmlObjectId == "StressFactors")
                return StressFactorsProvider.Instance.StressFactorsData;
            throw new ArgumentOutOfRangeException("theXmlObjectId", string.Format("Get XML data form XML object id '{0}' failed.", theXmlObjectId));

        }

        /// <summary>
        /// Splits on "::" and accepts exactly two shapes. Two tokens are returned unchanged. Three
        /// tokens whose middle is "Procedure" are rewritten into a type plus a relative procedure
        /// text path. For example, "XhtmlFilePath::Procedure::P1" becomes ["XhtmlFilePath",
        /// "Data\Procedures\Text\" + the procedure file value + ".xhtml"]. A parameter that itself
        /// contains "::" raises the token count and is rejected.
        /// </summary>
        private static string[] TokenizeUniformDocumentIdentifier(string theUniformDocumentIdentifier)
        {
            string[] tokens = theUniformDocumentIdentifier.Split(new string[] { "::" }, StringSplitOptions.None);
            if (tokens.Length == 2)
                return tokens;
            // The path is built from the Value of whatever GetProcedureFile returns for tokens[2],
            // so the provider lookup runs as part of tokenizing.
            if ((tokens.Length == 3) && (tokens[1] == "Procedure"))
                return new string[] { tokens[0], "Data\\Procedures\\Text\\" + ProcedureProvider.Instance.GetProcedureFile(tokens[2]).Value + ".xhtml" };

            // One token, four or more tokens, or three tokens without "Procedure" in the middle
            // end here. GetDocument wraps this GarbeLor in a second GarbeLor.
            throw new GarbeLor("Uniform Document Identifier '" + theUniformDocumentIdentifier + "' out of range, expected {'<Document Type>::<parameters>'}.");
        }

        /// <summary>
        /// This is the central dispatcher from "&lt;Document Type&gt;::&lt;parameters&gt;" to XAML
        /// markup. Every failure, including an unknown type, is rethrown as GarbeLor
        /// carrying the identifier.
        /// </summary>
        public static XElement GetDocument(string theUniformDocumentIdentifier)
        {
            try
            {
                string[] tokens = TokenizeUniformDocumentIdentifier(theUniformDocumentIdentifier);
                // The branches compare the type token exactly, and the first match wins. Each
                // branch passes only tokens[1] onward, so any further meaning inside the parameter
                // is left to the callee.
                if (tokens[0] == "ExaminationSelfStudy")
                    return ExaminationProvider.Instance.GetSelfStudyQuestionnaireDataPageXamlElement(tokens[1]);
                if (tokens[0] == "ExaminationSkill")
                    return ExaminationProvider.Instance.GetSkillQuestionnaireDataPageXamlElement(tokens[1]);
                // This is a prefix match, unlike the other branches. The whole type token (for
                // example "Information.A.B") becomes the information identifier, and the parameter
                // becomes the item title.
                if (tokens[0].StartsWith("Information."))
                    return GetInformationItemDocument(tokens[0], tokens[1]);
                if (tokens[0] == "Location")
                    return MedicalLocationRecordXamlEngine.GetLocationDataPageXamlXElement(tokens[1]);
                if (tokens[0] == "SanTrainingIndex")
                    return SanTrainingTransformer.Instance.GetIndexPageXamlXElement(tokens[1]);
                if (tokens[0] == "SanTrainingPage")
                    return SanTrainingTransformer.Instance.GetDataPageXamlXElement(tokens[1]);
                if (tokens[0] == "StressFactor")
                    return StressFactorsProvider.Instance.GetStressFactorDataPageXamlElement(tokens[1]);
                if (tokens[0] == "StudyDataPage")
                    return MedicalStudyRecordXamlEngine.GetStudyDataPageXamlXElement(tokens[1]);
                if (tokens[0] == "StudyScriptByTitleChain")
                    return GetStudyScriptByTitleChainDocument(tokens[1]);
                if (tokens[0] == "TestItem")
                    return ExaminationProvider.Instance.GetTestItemDataPageXamlElement(tokens[1]);

                // XamlFilePath loads the file as ready-made XAML. XmlTree instead loads arbitrary
                // XML and converts it to XAML through the engine's string form, and the result is
                // then parsed again.
                if (tokens[0] == "XamlFilePath")
                    return XElement.Load(tokens[1]);
                // GetXhtmlDocumentFilePath does not throw for a missing file. In that case it
                // returns a string starting with "NonConformity=>", which is passed to the XHTML
                // engine as is.
                if (tokens[0] == "XhtmlFilePath")
                    return XElement.Parse(XhtmlDocumentXamlEngine.GetDocumentXamlString(GetXhtmlDocumentFilePath(tokens[1])));
                if (tokens[0] == "XmlTree")
                    return XElement.Parse(XmlDocumentXamlEngine.GetXElementXamlString(XElement.Load(tokens[1])));
                if (tokens[0] == "XmlXsltPair")
                    return TransformXmlDataByStyleSheet(tokens[1]);
                // The message carries only the type token, but the catch below adds the full
                // identifier.
                throw new ArgumentOutOfRangeException("theUniformDocumentIdentifier.", "The Uniform Document Identifier '" + tokens[0] + "' is not implemented -");
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Get XAML Topic from Uniform Document Identifier '" + theUniformDocumentIdentifier + "' failed.", ex);
            }
        }

        /// <summary>
        /// The specification must contain exactly three "|"-separated parts: an XML data id, an
        /// XSLT file path and a topic identifier. Only the first two are read here. For example,
        /// "StressFactors|s.xslt|T" transforms the stress factors data with s.xslt. The transform's
        /// string output is parsed into an XElement, so it must be well-formed XML.
        /// </summary>
        public static XElement TransformXmlDataByStyleSheet(string theSpecification)
        {
            try
            {
                string[] files = theSpecification.Split(new string[] { "|" }, StringSplitOptions.None);
                // A path containing "|" changes the part count and is rejected by this check.
                if (files.Length != 3)
                    throw new ArgumentOutOfRangeException("theSpecification.", "Format is not '<XML Data Id>|<XSLT File Path>|<Uniform Topic Identifier>' -");
                // GetXmlData resolves files[0] either as a file path or as one of the known object
                // ids.
                string xamlString = DocumentTransformer.GetXmlDataXamlStringWriter(GetXmlData(files[0]), files[1]).ToString();
                return XElement.Parse(xamlString);

            }
            catch (Exception ex)
            {
                throw new GarbeLor("Transform XML data by style sheet from files specification '" + theSpecification + "' failed.", ex);

            }
        }

        public static XElement GetInformationItemDocument(string theUniformInformationIdentifier, string theItemTitle)
        {
            // Same rule as the private overload: at least three dot-separated parts are needed, or
            // identifierParts[2] throws. Nothing here wraps the exception, but it is caught and wrapped by
            // the static GetDocument when called from there.
            string[] identifierParts = theUniformInformationIdentifier.Split(new string[] { "." }, StringSplitOptions.None);
            // Unlike the private overload, this passes the XSLT file's full path as a string and
            // returns raw XAML rather than a ValleVanDocument.
            string xamlString = DocumentTransformer.GetXmlDataXamlStringWriter(InformationProvider.Instance.GetInformationItemDataById(identifierParts[1], identifierParts[2], theItemTitle),
                                                        InformationProvider.Instance.GetItemXsltFileInfoById(identifierParts[1], identifierParts[2]).FullName).ToString();
            return XElement.Parse(xamlString);
        }

        /// <summary>
        /// The chain is split on every dot, so it needs four or five parts: study, location,
        /// qualification, laterality and optional stress factors. A title that contains a dot
        /// shifts all later parts and can push the count out of range.
        /// </summary>
        public static XElement GetStudyScriptByTitleChainDocument(string theTitleChain)
        {
            try
            {
                string[] chain = theTitleChain.Split(new string[] { "." }, StringSplitOptions.None);
                if ((chain.Length < 4) || (chain.Length > 5))
                    throw new ArgumentOutOfRangeException("theTitleChain.", "Format is not '<Study Title>.<Location Title>.<Qualification Title>.<Laterality Title>[.<Stress Factors>]' -");
                if (chain.Length == 5)
                {
                    // The fifth part is split on commas into factor titles. For example,
                    // "S.L.Q.Left.F1,F2" gives ["F1","F2"]. An empty fifth part, as in
                    // "S.L.Q.Left.", gives a single empty string rather than null.
                    string[] factors = chain[4].Split(new string[] { "," }, StringSplitOptions.None);
                    return MedicalStudyRecordXamlEngine.GetStudyScriptXamlXElement(chain[0], chain[1], chain[2], chain[3], factors);
                }
                // With exactly four parts, null is passed to mean that no stress factors were
                // given.
                return MedicalStudyRecordXamlEngine.GetStudyScriptXamlXElement(chain[0], chain[1], chain[2], chain[3], null);
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Get study script titles from title chain '" + theTitleChain + "' failed.", ex);
            }
        }

        /// <summary>
        /// Tries the name as given, then under the relative procedures text folder, then under the
        /// relative documents text folder. The relative forms resolve against the process's current
        /// directory, and the first existing file wins. The result is always an absolute path, or
        /// the marker string below.
        /// </summary>
        public static string GetXhtmlDocumentFilePath(string theXhtmlDocument)
        {
            if (File.Exists(theXhtmlDocument))
                return new FileInfo(theXhtmlDocument).FullName;
            if (File.Exists("Data\\Procedures\\Text\\" + theXhtmlDocument))
                return new FileInfo("Data\\Procedures\\Text\\" + theXhtmlDocument).FullName;
            if (File.Exists("Data\\Documents\\Text\\" + theXhtmlDocument))
                return new FileInfo("Data\\Documents\\Text\\" + theXhtmlDocument).FullName;
            // When nothing is found, the method returns a marker prefix followed by the absolute
            // path of the argument, instead of throwing. Callers must detect the prefix themselves
            // if they need to tell this case apart.
            return "NonConformity=>FileOrDirectoryNotFound=>" + new FileInfo(theXhtmlDocument).FullName;
        }

        /// <summary>
        /// Get the document specified by Uniform Document Identifier.
        /// </summary>
        /// <param name="theUniformDocumentIdentifier">The Uniform Document Identifier -
        ///                                            format is '<Document Type>::<parameters>'.</param>
        /// <param name="theFindPattern">The text to find and mark.</param>
        /// <returns>The specified <see cref="ValleVanDocument"/>.</returns>
        public ValleVanDocument GetDocument(string theUniformDocumentIdentifier, string theFindPattern)
        {
            try
            {
                // All errors from the static dispatcher are wrapped a second time here, so the
                // caller sees two nested GarbeLors.
                return new ValleVanDocument(GetDocument(theUniformDocumentIdentifier), theFindPattern);
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Get document from Uniform Document Identifier '" + theUniformDocumentIdentifier + "' failed.", ex);
            }
        }

        /// <summary>
        /// Get the medical case documents specified by Uniform Document Identifier.
        /// </summary>
        /// <param name="theUniformDocumentIdentifier">The Uniform Document Identifier -
        ///                                            format is '<Document Type>::<file path>'.</param>
        /// <param name="theLocationTitle">The location title.</param>
        /// <param name="theQualificationTitle">The qualification title.</param>
        /// <param name="theLateralityTitle">The laterality title.</param>
        /// <param name="theStressFactorsTitles">The stress factors titles.</param>
        /// <param name="theFindPattern">The text to find and mark.</param>
        /// <returns>The specified <see cref="ValleVanDocument"/>.</returns>
        public ValleVanDocument GetDocument(string theUniformDocumentIdentifier, string theLocationTitle, string theQualificationTitle, string theLateralityTitle,
            string[] theStressFactorsTitles, string theFindPattern)
        {
            try
            {
                // Here the identifier must split into exactly two tokens, because the three-token
                // Procedure form is not accepted. tokens[1] is passed as the first argument to
                // each engine, together with the four caller-supplied titles.
                string[] tokens = theUniformDocumentIdentifier.Split(new string[] { "::" }, StringSplitOptions.None);
                if (tokens.Length != 2)
                    throw new ArgumentOutOfRangeException("theUniformDocumentIdentifier.", "Format is not '<Document Type>::<parameters>' - ");
                // All three branches pass the same title arguments, including the stress factor
                // array as given, possibly null. They differ only in which study engine method
                // builds the XAML.
                if (tokens[0] == "StudyScript")
                    return new ValleVanDocument(MedicalStudyRecordXamlEngine.GetStudyScriptXamlXElement(tokens[1],
                        theLocationTitle, theQualificationTitle, theLateralityTitle, theStressFactorsTitles), theFindPattern);
                if (tokens[0] == "StudyCallSheet")
                    return new ValleVanDocument(MedicalStudyRecordXamlEngine.GetStudyCallSheetXamlXElement(tokens[1],
                        theLocationTitle, theQualificationTitle, theLateralityTitle, theStressFactorsTitles), theFindPattern);
                if (tokens[0] == "StudyProcessing")
                    return new ValleVanDocument(MedicalStudyRecordXamlEngine.GetStudyProcessingXamlXElement(tokens[1],
                        theLocationTitle, theQualificationTitle, theLateralityTitle, theStressFactorsTitles), theFindPattern);
                throw new ArgumentOutOfRangeException("theUniformDocumentIdentifier.", "The Uniform Document Identifier '" + tokens[0] + "' is not implemented -");
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Get study script document from Uniform Document Identifier '" + theUniformDocumentIdentifier + "' failed.", ex);
            }
        }

        /// <summary>
        /// Get the training documents specified by Uniform Document Identifier.
        /// </summary>
        /// <param name="theUniformDocumentIdentifier">The Uniform Document Identifier.</param>
        /// <param name="theTraining">The training.</param>
        /// <param name="theQualificationTitle">The qualification title.</param>
        /// <param name="theFindPattern">The text to find and mark.</param>
        /// <returns>The specified <see cref="ValleVanDocument"/>.</returns>
        public ValleVanDocument GetDocument(string theUniformDocumentIdentifier, Training theTraining, string theQualificationTitle, string theFindPattern)
        {
            try
            {
                // The whole identifier is compared, without any "::" split. A value such as
                // "TrainingScripts::x" therefore falls through to the not-implemented error.
                if (theUniformDocumentIdentifier == "TrainingScripts")
                    return new ValleVanDocument(MedicalTrainingRecordXamlEngine.GetTrainingScriptsXamlXElement(theTraining, theQualificationTitle), theFindPattern);
                // Data pages take only the training. The other three training branches also take
                // the qualification title.
                if (theUniformDocumentIdentifier == "TrainingDataPages")
                    return new ValleVanDocument(MedicalTrainingRecordXamlEngine.GetTrainingDataPagesXamlXElement(theTraining), theFindPattern);
                if (theUniformDocumentIdentifier == "TrainingCallSheets")
                    return new ValleVanDocument(MedicalTrainingRecordXamlEngine.GetTrainingCallSheetsXamlXElement(theTraining, theQualificationTitle), theFindPattern);
                if (theUniformDocumentIdentifier == "TrainingProcessings")
                    return new ValleVanDocument(MedicalTrainingRecordXamlEngine.GetTrainingProcessingsXamlXElement(theTraining, theQualificationTitle), theFindPattern);
                throw new ArgumentOutOfRangeException("theUniformDocumentIdentifier.", "The Uniform Document Identifier '" + theUniformDocumentIdentifier + "' is not implemented -");
            }
            catch (Exception ex)
            {
                // The message adds the training's Title to the identifier, so theTraining is read
                // even while handling a failure.
                throw new GarbeLor("Get training document from Uniform Document Identifier '" + theUniformDocumentIdentifier + " - " + theTraining.Title + "' failed.", ex);
            }
        }

        /// <summary>
        /// Get the exercise documents specified by Uniform Document Identifier.
        /// </summary>
        /// <param name="theUniformDocumentIdentifier">The Uniform Document Identifier.</param>
        /// <param name="theExercise">The exercise.</param>
        /// <param name="theQualificationTitle">The qualification title.</param>
        /// <param name="theFindPattern">The text to find and mark.</param>
        /// <returns>The specified <see cref="ValleVanDocument"/>.</returns>
        public ValleVanDocument GetDocument(string theUniformDocumentIdentifier, Exercise theExercise, string theQualificationTitle, string theFindPattern)
        {
            try
            {
                // This has the same shape as the training overload: a whole-identifier comparison,
                // with the qualification title ignored only for data pages.
                if (theUniformDocumentIdentifier == "ExerciseScripts")
                    return new ValleVanDocument(MedicalExerciseRecordXamlEngine.GetExerciseScriptsXamlXElement(theExercise, theQualificationTitle), theFindPattern);
                if (theUniformDocumentIdentifier == "ExerciseDataPages")
                    return new ValleVanDocument(MedicalExerciseRecordXamlEngine.GetExerciseDataPagesXamlXElement(theExercise), theFindPattern);
                if (theUniformDocumentIdentifier == "ExerciseCallSheets")
                    return new ValleVanDocument(MedicalExerciseRecordXamlEngine.GetExerciseCallSheetsXamlXElement(theExercise, theQualificationTitle), theFindPattern);
                if (theUniformDocumentIdentifier == "ExerciseProcessings")
                    return new ValleVanDocument(MedicalExerciseRecordXamlEngine.GetExerciseProcessingsXamlXElement(theExercise, theQualificationTitle), theFindPattern);
                throw new ArgumentOutOfRangeException("theUniformDocumentIdentifier.", "The Uniform Document Identifier '" + theUniformDocumentIdentifier + "' is not implemented -");
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Get exercise document from Uniform Document Identifier '" + theUniformDocumentIdentifier + " - " + theExercise.Title + "' failed.", ex);
            }
        }

        /// <summary>
        /// Producing the documents specified by Uniform Document Identifier.
        /// </summary>
        /// <param name="theUniformDocumentIdentifier">The Uniform Document Identifier.</param>
        /// <param name="theDocumentData">The input document with data.</param>
        /// <param name="theFindPattern">The text to find and mark.</param>
        /// <returns>The specified <see cref="ValleVanDocument"/>.</returns>
        public ValleVanDocument GetDocument(string theUniformDocumentIdentifier, XElement theDocumentData, string theFindPattern)
        {
            try
            {
                // The split result is used without checking its length. ErrorReport and
                // StatusReport read only tokens[0], so they work with or without "::". TestScript
                // and StudyPresentation read tokens[1], so an identifier without "::" throws
                // IndexOutOfRangeException, which is then wrapped below.
                string[] tokens = theUniformDocumentIdentifier.Split(new string[] { "::" }, StringSplitOptions.None);
                if (tokens[0] == "ErrorReport")
                    return new ValleVanDocument(ErrorReportXamlEngine.GetErrorReportXamlXElement(theDocumentData), theFindPattern);
                if (tokens[0] == "StatusReport")
                    return new ValleVanDocument(StatusReportXamlEngine.GetStatusReportXamlXElement(theDocumentData), theFindPattern);
                if (tokens[0] == "TestScript")
                    return new ValleVanDocument(TestScriptXamlEngine.GetTestScriptXamlXElement(tokens[1], theDocumentData), theFindPattern);
                if (tokens[0] == "StudyPresentation")
                    return new ValleVanDocument(MedicalPresentationRecordXamlEngine.GetPresentationXamlXElement(tokens[1], theDocumentData), theFindPattern);
                throw new ArgumentOutOfRangeException("theUniformDocumentIdentifier.", "The Uniform Document Identifier '" + tokens[0] + "' is not implemented -");
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Get document from Uniform Document Identifier '" + theUniformDocumentIdentifier + "' failed.", ex);
            }
        }

        /// <summary>
        /// Producing the documents specified by Uniform Document Identifier.
        /// </summary>
        /// <param name="theUniformDocumentIdentifier">The Uniform Document Identifier.</param>
        /// <param name="theXElement">The input document with data.</param>
        /// <param name="theXsltFilePath">The Xslt style sheet file path.</param>
        /// <param name="theFindPattern">The text to find and mark.</param>
        /// <returns>The specified <see cref="ValleVanDocument"/>.</returns>
        public ValleVanDocument GetDocument(string theUniformDocumentIdentifier, XElement theXElement, FileInfo theXsltFilePath, string theFindPattern)
        {
            try
            {
                // The three branches use the inputs differently. XmlTree converts the element
                // generically and sets a title, XmlData runs it through the given XSLT, and
                // FlowDocument treats the element as ready XAML.
                if (theUniformDocumentIdentifier == "XmlTree")
                    return GetDocumentFromXmlTree(theXElement, theFindPattern);
                // Only this branch reads theXsltFilePath, so the other branches accept null for
                // it. The transform result is passed as a string, which selects the string
                // constructor of ValleVanDocument.
                if (theUniformDocumentIdentifier == "XmlData")
                    return
                        new ValleVanDocument(
                            DocumentTransformer.GetXmlDataXamlStringWriter(theXElement, theXsltFilePath.FullName).ToString(), theFindPattern);
                if (theUniformDocumentIdentifier == "FlowDocument")
                    return new ValleVanDocument(theXElement, theFindPattern);
                throw new ArgumentOutOfRangeException("theUniformDocumentIdentifier.", "The Uniform Document Identifier '" + theUniformDocumentIdentifier + "' is not implemented -");
            }
            catch (Exception ex)
            {
                // Unlike the other catches, this message includes the inner exception text, after
                // a blank line. It names the style sheet's file name only, or "no Style Sheet"
                // when none was given.
                throw new GarbeLor("Get document from Uniform Document Identifier '" + theUniformDocumentIdentifier + " - " +
                    (theXsltFilePath == null ? "no Style Sheet"                                                      : theXsltFilePath.Name) + "' failed.\n\n" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Producing the documents specified by Uniform Document Identifier.
        /// </summary>
        /// <param name="theUniformDocumentIdentifier">The Uniform Document Identifier.</param>
        /// <param name="theException">the exception.</param>
        /// <param name="theFindPattern">The text to find and mark.</param>
        /// <returns>The specified <see cref="ValleVanDocument"/>.</returns>
        public ValleVanDocument GetDocument(string theUniformDocumentIdentifier, Exception theException, string theFindPattern)
        {
            // This overload never throws to its caller. Any failure, including an identifier other
            // than "Exception", shows a modal error box and returns null. Callers must therefore
            // check for null.
            try
            {
                if (theUniformDocumentIdentifier == "Exception")
                    return new ValleVanDocument(ErrorReportXamlEngine.GetErrorReportXamlXElement(theException), theFindPattern);
                throw new ArgumentOutOfRangeException("theUniformDocumentIdentifier.", "The Uniform Document Identifier '" + theUniformDocumentIdentifier + "' is not implemented -");
            }
            catch (Exception ex)
            {
                // The box shows both the original exception's message and the failure message,
                // with a Hand icon and only an OK button. The call blocks until the user dismisses
                // it.
                MessageBox.Show("Get document from Uniform Document Identifier '" + theUniformDocumentIdentifier + " - " +
                                theException.Message + "' failed.\n\n" + ex.Message, "Exception Handling", MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }
        }
    }
}
