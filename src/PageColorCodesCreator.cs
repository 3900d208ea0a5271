/*
 * Builds one XHTML page that gathers every div of class "Farbcode" found in the procedure files
 * and writes it into a copy of a template. Create wraps the work in protocol entries and reports
 * success through the controller's shared cancel flag, which the pipeline sets on any exception.
 * Collecting tags each div with its source path and titles as attributes. The divs are then
 * sorted, their h3 is turned into h2, and a spacer paragraph and a link back to the procedure are
 * appended. Finally each div is inserted after the template's single h1, and the result is saved
 * to the target path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    #region class PageColorCodesCreator

    public class PageColorCodesCreator : ProductDataCreator
    {
        #region Properties

        /// <summary>
        /// All three paths are relative, so they resolve against the process working directory.
        /// </summary>
        private string SourceDirectoryPath { get; } = @"Data\Procedures\Text";

        private string TemplateFilePath { get; } = @"Data\Equipment\Farbcodes-Template.xhtml";

        private string TargetFilePath { get; } = @"Data\Equipment\Text\Farbcodes.xhtml";
        #endregion Properties

        #region Construction

        private PageColorCodesCreator()
        {
        }

        public PageColorCodesCreator(DataCreationController theController) : base(theController)
        { }
        #endregion Construction

        #region Creation

        /// <summary>
        /// Update is successfull, if the eventing has not been canceled.
        /// </summary>
        /// <returns></returns>
        public bool Create()
        {
            ProtocolTaskStart("Create Page 'Farbcodes'");

            CreateTaskArtefacts();

            ProtocolTaskStop("Create Page 'Farbcodes'");

            // The flag is controller-wide, so a cancel set by an earlier task also makes this
            // return false.
            return !Controller.WorkerEventArguments.Cancel;
        }

        private void CreateTaskArtefacts()
        {
            try
            {
                IList<XElement> colorCodes = CollectAndEditColorCodeTags();

                ComposeColorCodesToNewColorCodeFile(colorCodes);
            }
            catch (Exception exception)
            {
                ProtocolMajorAction(String.Format("- create Ausbildungshilfen Farbcodes XHTML file failed:{0}",
                        ConcatenateExceptionMessages(exception)));
                // Setting Cancel is how failure reaches Create and the controller, because the
                // exception itself is not rethrown.
                Controller.WorkerEventArguments.Cancel = true;
            }
        }

        /// <summary>
        /// Source data are the XHTML files of each procedure.
        /// </summary>
        /// <returns></returns>
        private IList<XElement> CollectAndEditColorCodeTags()
        {
            // Steps must run in this order: the later steps read the data.* attributes that
            // collecting adds, and sorting reads the h3 before it is renamed to h2.
            IList<XElement> colorCodeTags = GetColorCodeTagsFromProcedures();

            colorCodeTags = SortFoundColorCodeTags(colorCodeTags);

            colorCodeTags = RefactoreSortedColorCodeTags(colorCodeTags);

            ProtocolMajorAction(String.Format("- {0}'D color code tags found and edit", colorCodeTags.Count.ToString()));

            return colorCodeTags;
        }

        private void ComposeColorCodesToNewColorCodeFile(IList<XElement> theColorCodes)
        {
            XElement template = XElement.Load(TemplateFilePath);

            // Single throws unless the template holds exactly one XHTML h1, and that error cancels
            // the task.
            XElement headLine = template.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "h1").Single();

            // Each AddAfterSelf puts its node directly after h1, so the last item inserted ends up
            // first. With h3 texts "Blau" and "Rot", sorting gives Rot, Blau, and the page shows
            // Blau then Rot, each preceded by two empty comments.
            foreach (XElement colorCode in theColorCodes)
            {
                headLine.AddAfterSelf(colorCode);

                headLine.AddAfterSelf(new XComment(""));

                headLine.AddAfterSelf(new XComment(""));
            }

            // OmitDuplicateNamespaces drops namespace declarations that repeat ones already
            // declared on an ancestor. The data.* attributes stay in the output.
            template.Save(TargetFilePath, SaveOptions.OmitDuplicateNamespaces);

            ProtocolMajorAction(String.Format("- Compose color codes to update file '{0}', using template '{1}'",
                    TargetFilePath, TemplateFilePath));
        }

        #endregion Creation

        #region Color code collection and deployment        

        /// <summary>
        /// Names of color code XHTML files are pre-defined.
        /// </summary>
        /// <returns></returns>
        private IList<XElement> GetColorCodeTagsFromProcedures()
        {
            IList<XElement> colorCodeTags = new List<XElement>();

            XElement procedure;

            // Every file in the directory is loaded as XML, whatever its extension, and a file
            // that does not parse aborts the whole task.
            foreach (string file in Directory.GetFiles(SourceDirectoryPath))
            {
                procedure = XElement.Load(file);

                // Only a class attribute exactly equal to "Farbcode" matches. A div with several
                // classes is skipped.
                foreach (XElement colorCode in procedure.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "div").
                Where(aDiv => aDiv.Attribute("class") != null && aDiv.Attribute("class").Value == "Farbcode"))
                {
                    // Keeping context in an additional attribute will help to find
                    // the source document, e.g. for debugging.
                    colorCode.Add(new XAttribute("data.source-file-path", file));

                    // The procedure must have exactly one h1 with a span child, or Single or Value
                    // throws. This is checked only for files that contain a color code.
                    colorCode.Add(new XAttribute("data.source-title",
                    procedure.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "h1").Single().
                    Element(XhtmlDocumentProvider.XhtmlNamespace + "span").Value));

                    // The color code title comes from the span of the div's direct h3 child. A
                    // missing h3 or span throws a NullReferenceException.
                    colorCode.Add(new XAttribute("data.color-code-title",
                    colorCode.Element(XhtmlDocumentProvider.XhtmlNamespace + "h3").
                    Element(XhtmlDocumentProvider.XhtmlNamespace + "span").Value));

                    colorCodeTags.Add(colorCode);

                    ProtocolNormalAction(string.Format("- edit color code '{0}' found in procedure '{1}' (file: '{2}')",
                        colorCode.Attribute("data.color-code-title").Value, 
                        colorCode.Attribute("data.source-title").Value,
                        colorCode.Attribute("data.source-file-path").Value));
                }
            }

            return colorCodeTags;
        }

        /// <summary>
        /// Keep order equal to procedures order in the data base.
        /// </summary>
        /// <param name="theColorCodes"></param>
        /// <returns></returns>
        private IList<XElement> SortFoundColorCodeTags(IList<XElement> theColorCodes)
        {
            // The sort is descending on the full text of h3, including all nested text. Because
            // insertion reverses the list, the page ends up in ascending order.
            return theColorCodes.OrderByDescending(aItem =>
            aItem.Element(XhtmlDocumentProvider.XhtmlNamespace + "h3").Value).ToList();
        }

        private IList<XElement> RefactoreSortedColorCodeTags(IList<XElement> theColorCodes)
        {
            foreach (XElement colorCode in theColorCodes)
            {
                UpdateHeadLineTag(colorCode);

                AddReferenceToColorCodeContainingProcedure(colorCode);
            }

            return theColorCodes;
        }

        private void UpdateHeadLineTag(XElement theColorCode)
        {
            // Renaming keeps the element's attributes and content and changes only its tag.
            theColorCode.Element(XhtmlDocumentProvider.XhtmlNamespace + "h3").Name =
            XhtmlDocumentProvider.XhtmlNamespace + "h2";
        }

        private void AddReferenceToColorCodeContainingProcedure(XElement theColorCode)
        {
            // The spacer is appended before the reference paragraph, so both follow the div's
            // existing content in that order.
            theColorCode.Add(CreateInterspaceParagraph());

            theColorCode.Add(CreateRefernceParagraph(theColorCode));
        }

        private XElement CreateInterspaceParagraph()
        {
            // The span holds a non-breaking space, so the paragraph is not empty and renders as a
            // blank line.
            return new XElement(
                XhtmlDocumentProvider.XhtmlNamespace + "p", new XAttribute("class", "Absatz"),
                new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span", "\u00A0"));
        }

        private XElement CreateRefernceParagraph(XElement theColorCode)
        {
            XElement paragraph = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "p");

            // With color code title T, the text reads "Mehr Informationen zum T finden sie in der
            // Praxisanleitung", followed by a non-breaking space, the link and a closing ".".
            paragraph.Add(new XElement(
                XhtmlDocumentProvider.XhtmlNamespace + "span", string.Format("Mehr Informationen zum {0} finden sie in der Praxisanleitung\u00A0",
                theColorCode.Attribute("data.color-code-title").Value)));

            paragraph.Add(CreateReferenceAnchor(theColorCode));

            paragraph.Add(
                new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span", ".")
            );

            return paragraph;
        }

        private XElement CreateReferenceAnchor(XElement theColorCode)
        {
            XElement anchor = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "a");

            // The link target is the source path as returned by Directory.GetFiles, relative to
            // the working directory, as a uniform document identifier.
            anchor.Add(new XAttribute("class", "UniformDocumentIdentifier"), new XAttribute("href", "XhtmlFilePath::" + theColorCode.Attribute("data.source-file-path").Value));

            // Replace removes every occurrence of "Praxisanleitung: ", so a title
            // "Praxisanleitung: X" shows as "X" and does not repeat the word that ends the
            // sentence.
            anchor.Add(new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span",
                theColorCode.Attribute("data.source-title").Value.Replace("Praxisanleitung: ", "")));

            return anchor;
        }

        #endregion Color code collection and deployment       
    }

    #endregion
}
