/*
 * Loads XHTML content files and rewrites them in memory before display. GetDocument loads the
 * file, stamps it with its path, then UpgradeDocument runs a fixed chain of transforms, each gated
 * by a Has... check: bibliography, step-by-step sequence tables, two-helper sequence tables, a
 * position drawing, and finally hyperlinks. Every transform mutates the same XElement in place.
 * Failures are wrapped in GarbeLor with the path or title, so one error can arrive nested several
 * levels deep. The title and source helpers accept a path or an already loaded element and do not
 * run the upgrade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class XhtmlDocumentProvider
    {
        /// <summary>
        /// Every element lookup in this class qualifies names with this namespace, so an element
        /// outside it, such as an unqualified p, is matched by none of the queries here.
        /// </summary>
        public static XNamespace XhtmlNamespace => "http://www.w3.org/1999/xhtml";
        public static XElement BreakParagraph
        {
            // A new element is built on every access, so callers can insert it in several places
            // without sharing one node; the span holds a single space so the paragraph is not
            // empty.
            get { return new XElement(XhtmlNamespace + "p", new XAttribute("class", "Absatz"), new XElement(XhtmlNamespace + "span", " ")); }
        }

        public static XElement GetDocument(string theDocumentFilePath)
        {
            try
            {
                XElement aDocument = LoadDocument(theDocumentFilePath);
                // The path is stored as data-filepath on the root before upgrading, so consumers
                // of the returned element can tell which file it came from.
                aDocument.Add(new XAttribute("data-filepath", theDocumentFilePath));
                UpgradeDocument(aDocument);
                return aDocument;
            }
            catch (Exception anException)
            {
                // LoadDocument already wraps its own failures in GarbeLor, so a load error reaches
                // callers as GarbeLor inside GarbeLor, with both messages naming the path.
                throw new GarbeLor(string.Format("Get XHTML Document data file '{0}' failed: {1}", theDocumentFilePath, anException.Message), anException);
            }
        }

        public static XElement LoadDocument(string theDocumentFilePath)
        {
            try
            {
                return XElement.Load(theDocumentFilePath);
            }
            catch (Exception anException)
            {
                throw new GarbeLor(string.Format("Load XHTML Document data file '{0}' failed: {1}", theDocumentFilePath, anException.Message), anException);
            }
        }

        public static string GetDocumentTitle(string theDocumentFilePath)
        {
            return GetDocumentTitle(XhtmlDocumentProvider.LoadDocument(theDocumentFilePath));
        }

        public static string GetDocumentTitle(XElement theDocument)
        {
            // Requires head as a direct child of the root and title as a direct child of head,
            // both in the XHTML namespace; Value joins all text inside title.
            return theDocument.Element(XhtmlNamespace + "head").Element(XhtmlNamespace + "title").Value;
        }

        public static string GetDocumentSource(string theDocumentFilePath)
        {
            return GetDocumentSource(XhtmlDocumentProvider.LoadDocument(theDocumentFilePath));
        }

        public static string GetDocumentSource(XElement theDocument)
        {
            // Takes the first span in document order whose full text starts with 'Quelle:'.
            XElement aSourceSpan = (from aSpan in theDocument.Descendants(XhtmlNamespace + "span")
                              where aSpan.Value.StartsWith("Quelle:")
                              select aSpan)
                              .FirstOrDefault();
            // Substring(8) drops the seven-character label plus the character after it, so
            // 'Quelle: Handbuch' yields 'Handbuch'. Returns null when no such span exists.
            return aSourceSpan != null ? aSourceSpan.Value.Substring(8) : null;
        }

        private static XElement UpgradeDocument(XElement theDocument)
        {
            try
            {
                // Later steps see the output of earlier ones: anchors are rewritten last, so
                // anchors inside content copied by the sequence steps are rewritten as well.
                if (HasBibliography(theDocument)) AddBibliography(theDocument);
                if (HasSequence(theDocument)) ReformateProcedureSequence(theDocument);
                if (HasTwoAidmanSequence(theDocument)) ReformateTwoAidmanProcedureSequence(theDocument);
                if (HasPositionProcedure(theDocument)) AddPositionDrawing(theDocument);
                if (HasAnchorTags(theDocument)) TransformAnchorTags(theDocument);
                return theDocument;
            }
            catch (Exception anException)
            {
                // The message names the document by its head/title rather than by its path.
                throw new GarbeLor(string.Format("Upgrade XHTML Document '{0}' failed: {1}", theDocument.Element(XhtmlNamespace + "head").Element(XhtmlNamespace + "title").Value, anException.Message), anException);
            }
        }
        private static bool HasAnchorTags(XElement theDocument)
        {
            return (from aAnchor in theDocument.Descendants(XhtmlNamespace + "a")
                where aAnchor.Attribute("href") != null
                select aAnchor).Any();
        }
        private static XElement TransformAnchorTags(XElement theDocument)
        {
            /// Collect @href and control the completion @class:='UniformDocumentIdentifier'. If isn't given, then verify by extension '.xhtml'  and create a path to identify them.
            try
            {
                // Only attributes change inside the loop, so the Descendants enumeration is not
                // disturbed; the first unsupported href aborts the whole pass.
                foreach (XElement anAnchor in theDocument.Descendants(XhtmlNamespace + "a"))
                {
                    TransformAnchorTag(anAnchor);
                }
                return theDocument;
            }
            catch (Exception anException)
            {
                // Single on title means the document must contain exactly one title element
                // anywhere for this message to be built.
                throw new GarbeLor("Update document '" + theDocument.Descendants(XhtmlNamespace + "title").Single().Value + "' with Study Anchors (<a href='Study' ...) failed.", anException);
            }
        }

        private static XElement TransformAnchorTag(XElement theAnchorTag)
        {
            // Anchors that already carry any class are left alone, which also makes a second pass
            // over the same document do nothing.
            if (theAnchorTag.Attribute("class") != null) return theAnchorTag; // Uniform document identifier exists - nothing to do.
            if (theAnchorTag.Attribute("href") == null) return theAnchorTag; // No hyperlink defined -nothing to do.
            // Links to .xhtml files stay unchanged and receive no class.
            if (theAnchorTag.Attribute("href").Value.EndsWith(".xhtml")) return theAnchorTag; // it is a hyperlink, but has not a uniform document identifier. -nothing to do.
            // The class is added before dispatch, so it is present even when the href turns out
            // unsupported and the exception below is thrown.
            theAnchorTag.Add(new XAttribute("class", "UniformDocumentIdentifier"));
            string anAnchor = theAnchorTag.Attribute("href").Value;
            if (anAnchor.StartsWith("Procedure::")) return TransformProcedureAnchorTag(theAnchorTag);
            if (anAnchor.StartsWith("Glossary::")) return TransformGlossaryAnchorTag(theAnchorTag);
            if (anAnchor == "Study") return TransformStudyAnchorTag(theAnchorTag);
            if (anAnchor.StartsWith("http:") || anAnchor.StartsWith("https:")) return TransformExternalAnchorTag(theAnchorTag);
            // TransformAnchorTags wraps this exception in GarbeLor together with the document
            // title.
            throw new ArgumentOutOfRangeException("xhtml:a/@href.", string.Format("The anchor hyperlink reference '{0}' is not implemented -", anAnchor));
        }

        private static XElement TransformProcedureAnchorTag(XElement theTag)
        {
            // Replace removes every occurrence of the prefix, not only the leading one.
            string aProcedureTitle = theTag.Attribute("href").Value.Replace("Procedure::", "");
            theTag.Attribute("href").Value = string.Format("XhtmlFilePath::Data\\Procedures\\Text\\{0}.xhtml", ProcedureProvider.Instance.IsProcedureTitle(aProcedureTitle) && ProcedureProvider.Instance.ContainsProcedureFile(aProcedureTitle) ? ProcedureProvider.Instance.GetProcedureFile(aProcedureTitle).Value : "TBD");
            return theTag;
        }

        private static XElement TransformGlossaryAnchorTag(XElement theTag)
        {
            // 'Glossary::Term' becomes 'Information.List.Supplement-Glossary::Term'.
            theTag.Attribute("href").Value = string.Format("Information.List.Supplement-Glossary::{0}", theTag.Attribute("href").Value.Replace("Glossary::", ""));
            return theTag;
        }

        private static XElement TransformStudyAnchorTag(XElement theTag)
        {
            // The identifier comes from the text of the anchor's first child span, split on ' / '
            // with both spaces required.
            string[] aStudyIdentifier = theTag.Element(XhtmlNamespace + "span").Value.Split(new String[] { " / " }, StringSplitOptions.None);
            // Without data-study-qualification, the qualification key defaults to 'San'.
            string aPritschenkonzeption = theTag.Attribute("data-study-qualification") == null ? "San" : theTag.Attribute("data-study-qualification").Value;

            // Example: span text 'A' gives 'StudyDataPage::A'; 'A / B' with no qualification
            // attribute gives 'StudyScriptByTitleChain::A.B.<title>.rechts', where <title> is
            // GetQualificationTitle("San"); 'A / B / C' appends '.C'.
            if (aStudyIdentifier.Count() == 1) theTag.Attribute("href").Value = "StudyDataPage::" + aStudyIdentifier[0];
            if (aStudyIdentifier.Count() == 2) theTag.Attribute("href").Value = "StudyScriptByTitleChain::" + aStudyIdentifier[0] + "." + aStudyIdentifier[1] + "." + QualificationProvider.Instance.GetQualificationTitle(aPritschenkonzeption) + ".rechts";
            if (aStudyIdentifier.Count() == 3) theTag.Attribute("href").Value = "StudyScriptByTitleChain::" + aStudyIdentifier[0] + "." + aStudyIdentifier[1] + "." + QualificationProvider.Instance.GetQualificationTitle(aPritschenkonzeption) + ".rechts" + "." + aStudyIdentifier[2];
            // Split returns at least one part, so this rejects four or more parts, a case in which
            // none of the three assignments above has fired.
            if (aStudyIdentifier.Count() < 1 || aStudyIdentifier.Count() > 3)
                throw new ArgumentOutOfRangeException("xhtml:a/@href.", string.Format("Identifier starts not with '<StudyScript | ScriptByTitleChainScript>::' -"));
            return theTag;
        }

        private static XElement TransformExternalAnchorTag(XElement theTag)
        {
            // The complete original URL is kept after the '/ExternalLink/' prefix.
            theTag.Attribute("href").Value = string.Format("/ExternalLink/{0}", theTag.Attribute("href").Value);
            return theTag;
        }

        private static bool HasSequence(XElement theDocument)
        {
            // The class must equal 'Sequence' exactly; a class list that contains Sequence among
            // other names does not match.
            return (from aTable in theDocument.Descendants(XhtmlNamespace + "table")
                where aTable.Attribute("class") != null && aTable.Attribute("class").Value == "Sequence"
                select aTable).Any();
        }

        private static XElement ReformateProcedureSequence(XElement theDocument)
        {
            try
            {
                // Materialized with ToList because the loop removes each table from the document,
                // which would disturb a lazy Descendants enumeration.
                IList<XElement> aProcedureSequenceList = (from aIdTable in theDocument.Descendants(XhtmlNamespace + "table")
                    where aIdTable.Attribute("class") != null && aIdTable.Attribute("class").Value == "Sequence"
                    select aIdTable)
                    .ToList();

                for (int ii = 0; ii < aProcedureSequenceList.Count(); ii++)
                {
                    /// Create a sequence list before the item and add this to the document.
                    aProcedureSequenceList[ii].AddBeforeSelf(GetSequenceList(aProcedureSequenceList[ii]));
                    // The bulleted list always replaces the table; a picture table is appended
                    // only when at least one image has a src other than 'xx'.
                    if (ExistsDefinedProcedureSequenceImgTags(aProcedureSequenceList[ii]))
                    {
                        // Only the first sequence table can add the heading, using its title. If
                        // that table has no usable images, no heading is added even when later
                        // tables add picture tables. Heading and picture tables always go to the
                        // end of body.
                        if (ii == 0) theDocument.Descendants(XhtmlNamespace + "body").Single().Add(new XElement(XhtmlNamespace + "h2", new XElement(XhtmlNamespace + "span", GetSequenceStepByStepTitle(aProcedureSequenceList[ii]))));
                        theDocument.Descendants(XhtmlNamespace + "body").Single().Add(ReformateProcedureSequenceTable(aProcedureSequenceList[ii]));
                    }

                    /// Remove the sequence item.
                    aProcedureSequenceList[ii].Remove();
                }
                return theDocument;
            }
            catch (Exception anException)
            {
                throw new GarbeLor("Update document '" + theDocument.Descendants(XhtmlNamespace + "title").Single().Value + "' with Sequence (step by step images) failed.", anException);
            }
        }

        private static XElement GetSequenceList(XElement theTable)
        {
            XElement anUnorderedList = new XElement(XhtmlNamespace + "ul");
            // One li per direct tr child; rows nested inside tbody or thead are not picked up.
            foreach (XElement aRow in theTable.Elements(XhtmlNamespace + "tr"))
            {
                anUnorderedList.Add(GetSequenceListItem(aRow));
            }
            return anUnorderedList;
        }

        private static bool ExistsDefinedProcedureSequenceImgTags(XElement theTable)
        {
            // True as soon as any img in the table has a src other than 'xx'.
            if ((from aTag in theTable.Descendants(XhtmlNamespace + "img")
                where aTag.Attribute("src").Value != "xx"
                select aTag).Count() > 0) return true;
            return false;
        }

        private static string GetSequenceStepByStepTitle(XElement theTable)
        {
            // With title 'Verband' the heading reads 'Arbeitstechnik in Bildern - Verband';
            // without a title attribute only the fixed text remains.
            StringBuilder aTitle = new StringBuilder("Arbeitstechnik in Bildern");
            if (theTable.Attribute("title") != null) aTitle.AppendFormat(" - {0}", theTable.Attribute("title").Value);
            return aTitle.ToString();
        }

        private static XElement ReformateProcedureSequenceTable(XElement theTable)
        {
            XElement aTable = new XElement(XhtmlNamespace + "table");
            foreach (XElement aRow in theTable.Elements(XhtmlNamespace + "tr"))
            {
                // Rows containing an img whose src is 'xx' are left out of the picture table.
                if ((from aTag in aRow.Descendants(XhtmlNamespace + "img")
                    where aTag.Attribute("src").Value == "xx"
                    select aTag).Count() > 0) continue;
                // Adding a node that already has a parent adds a copy, so these two lines move the
                // first cell to the end of the row, placing the text cell after the image cell.
                aRow.Add(aRow.FirstNode);
                aRow.FirstNode.Remove();
                // The row still belongs to the source table, so the new table receives a copy; the
                // caller removes the source table afterwards.
                aTable.Add(aRow);
            }
            return aTable;
        }

        private static XElement GetSequenceListItem(XElement theRow)
        {
            // Expects the text in the first td and the img as the first child of the first child
            // of the second td; ElementAt throws when that shape is missing.
            XElement aTextCell = theRow.Elements(XhtmlNamespace + "td").ElementAt(0);
            XElement anImageCell = theRow.Elements(XhtmlNamespace + "td").ElementAt(1).Elements().ElementAt(0).Elements().ElementAt(0);

            // Class and id are written onto the original text cell before its children are copied
            // into the li, so the list item carries them.
            if (anImageCell.Attribute("src").Value != "xx") AddProcedureSequenceClipartType(aTextCell, anImageCell); 
            // The li receives copies of the cell's children, since they still have a parent.
            return new XElement(XhtmlNamespace + "li", aTextCell.Elements());
        }

        private static void AddProcedureSequenceClipartType(XElement theText, XElement theImage)
        {
            // Chooses by the name of the text cell's first child; any name other than p, h5 or div
            // leaves the text unmarked.
            if (theText.Elements().ElementAt(0).Name == XhtmlNamespace + "p") ManageStandardProcedureSequenceListItem(theText, theImage);
            if (theText.Elements().ElementAt(0).Name == XhtmlNamespace + "h5") ManageStandardProcedureSequenceListItem(theText, theImage);
            if (theText.Elements().ElementAt(0).Name == XhtmlNamespace + "div") ManageReferenceEncapsulatedProcedureSequenceListItem(theText, theImage);
        }

        private static void ManageStandardProcedureSequenceListItem(XElement theText, XElement theImage)
        {
            // Example: src '..\..\..\..\..\Sf-Images\Folder\pic.jpg' gives an id of
            // ImagesRootDirectoryPath followed by '\Folder\pic.jpg'.
            theText.Elements().ElementAt(0).Add(
                    new XAttribute("class", GetProcedureSequenceClipartType(theImage.Attribute("alt").Value)),
                    new XAttribute("id", string.Format("{0}{1}", PathProvider.Instance.ImagesRootDirectoryPath, theImage.Attribute("src").Value.Replace(@"..\..\..\..\..\Sf-Images", ""))));
        }

        private static void ManageReferenceEncapsulatedProcedureSequenceListItem(XElement theText, XElement theImage)
        {
            // Inside a div, the attributes go onto the first p anywhere beneath the text cell
            // instead of onto its first child.
            theText.Descendants(XhtmlNamespace + "p").ElementAt(0).Add(
                    new XAttribute("class", GetProcedureSequenceClipartType(theImage.Attribute("alt").Value)),
                    new XAttribute("id", string.Format("{0}{1}", PathProvider.Instance.ImagesRootDirectoryPath, theImage.Attribute("src").Value.Replace(@"..\..\..\..\..\Sf-Images", ""))));
        }

        private static string GetProcedureSequenceClipartType(string theCopyRightString)
        {
            // The alt text is matched by prefix and case-sensitively; for example, alt 'Foto: ...'
            // yields the photography class.
            if (theCopyRightString.StartsWith("Foto")) return "WithProcedureSequencePhotography";
            if (theCopyRightString.StartsWith("Grafik")) return "WithProcedureSequenceDrawing";
            if (theCopyRightString.StartsWith("Montage")) return "WithProcedureSequenceComposition";
            if (theCopyRightString.StartsWith("Erklärbild")) return "WithProcedureSequenceCollage";
            throw new GarbeLor(string.Format("Get procedure sequence clipart type failed. The copy right string '{0}' starts not by {{'Erklärbild', 'Foto', 'Grafik', 'Montage'}}.", theCopyRightString));
        }

        private static bool HasTwoAidmanSequence(XElement theDocument)
        {
            return (from aTable in theDocument.Descendants(XhtmlNamespace + "table")
                    where aTable.Attribute("class") != null && aTable.Attribute("class").Value == "TwoAidmanSequence"
                    select aTable).Any();
        }

        private static XElement ReformateTwoAidmanProcedureSequence(XElement theDocument)
        {
            // Materialized before the loop appends to body, so the query never runs over a tree it
            // is changing.
            IList<XElement> aTwoAidmanProcedureSequenceList = (from aIdTable in theDocument.Descendants(XhtmlNamespace + "table")
                    where aIdTable.Attribute("class") != null && aIdTable.Attribute("class").Value == "TwoAidmanSequence"
                    select aIdTable)
                    .ToList();
            foreach (XElement aTwoAidmanProcedure in aTwoAidmanProcedureSequenceList)
            {
                if (ExistsDefinedTwoAidmanProcedureSequenceImgTags(aTwoAidmanProcedure))
                {
                    // Unlike single-helper sequences, each table gets its own heading, and the
                    // source table stays in place.
                    theDocument.Descendants(XhtmlNamespace + "body").Single().Add(new XElement(XhtmlNamespace + "h2", new XElement(XhtmlNamespace + "span", GetSequenceStepByStepTitle(aTwoAidmanProcedure))));
                    theDocument.Descendants(XhtmlNamespace + "body").Single().Add(ReformateTwoAidmanProcedureSequenceTable(aTwoAidmanProcedure));
                }
            }
            return theDocument;
        }

        private static bool ExistsDefinedTwoAidmanProcedureSequenceImgTags(XElement theTable)
        {
            if ((from aTag in theTable.Descendants(XhtmlNamespace + "img")
                 where aTag.Attribute("src").Value != "xx"
                 select aTag).Count() > 0) return true;
            return false;
        }

        private static XElement ReformateTwoAidmanProcedureSequenceTable(XElement theTable)
        {
            XElement aTable = new XElement(XhtmlNamespace + "table");
            foreach (XElement aRow in theTable.Elements(XhtmlNamespace + "tr"))
            {
                // SingleOrDefault skips rows without an img below and throws for rows with two or
                // more img.
                XElement anImgTag = (from aTag in aRow.Descendants(XhtmlNamespace + "img")
                    select aTag)
                    .SingleOrDefault();
                if (anImgTag == null || anImgTag.Attribute("src").Value == "xx") continue;
                // Unlike single-helper sequences, class and id go onto the img itself, and the
                // source table's img keeps them too.
                anImgTag.Add(new XAttribute("class", GetProcedureSequenceClipartType(anImgTag.Attribute("alt").Value)),
                    new XAttribute("id", string.Format("{0}{1}", PathProvider.Instance.ImagesRootDirectoryPath, anImgTag.Attribute("src").Value.Replace(@"..\..\..\..\..\Sf-Images", ""))));
                aTable.Add(RecreateTwoAidmanProcedureSequenceTableRow(aRow));
            }
            return aTable;
        }

        private static XElement RecreateTwoAidmanProcedureSequenceTableRow(XElement theRow)
        {
            XElement aRow = new XElement(XhtmlNamespace + "tr");
            aRow.Add(RecreateTwoAidmanProcedureSequenceImageCell(theRow));
            aRow.Add(RecreateTwoAidmanProcedureSequenceTextCell(theRow));
            return aRow;
        }

        private static XElement RecreateTwoAidmanProcedureSequenceImageCell(XElement theRow)
        {
            // Picks the td that holds exactly one img, and the row must have exactly one such
            // cell; because it still belongs to the source row, the new row gets a copy.
            return (from aCell in theRow.Elements(XhtmlNamespace + "td")
                    where aCell.Descendants(XhtmlNamespace + "img").Count() == 1
                    select aCell)
                    .Single();
        }

        private static XElement RecreateTwoAidmanProcedureSequenceTextCell(XElement theRow)
        {
            IList<XElement> aCells = (from aCell in theRow.Elements(XhtmlNamespace + "td")
                select aCell)
                .ToList();
            // The count includes every td, image cell among them. Four cells make a joint step
            // using only cell 1's text; three cells split the work into cell 0 for helper 1 and
            // cell 1 for helper 2.
            if (aCells.Count == 4) return CreateTwoAidmanStep(aCells);
            if (aCells.Count == 3) return CreateOneByOneAidmanStep(aCells);
            throw new GarbeLor(string.Format("Recreate two-aidman procedure failed. The given row has {0}'D cells (expected {{3'D, 4'D}}).", aCells.Count.ToString()));
        }

        private static XElement CreateTwoAidmanStep(IList<XElement> theCells)
        {
            XElement aCell = new XElement(XhtmlNamespace + "td");
            aCell.Add(new XElement(XhtmlNamespace + "h5", new XElement(XhtmlNamespace + "span", "Helfer 1 und Helfer 2")));
            // Only the flattened text of cell 1 is kept, so any markup inside it is lost.
            aCell.Add(new XElement(XhtmlNamespace + "p", new XElement(XhtmlNamespace + "span", (theCells[1]).Value)));
            return aCell;
        }

        private static XElement CreateOneByOneAidmanStep(IList<XElement> theCells)
        {
            XElement aCell = new XElement(XhtmlNamespace + "td");
            // Blank cells are skipped, so a helper heading appears only when that helper has text;
            // if both cells are blank, the td stays empty.
            if (theCells[0].Value.Trim() != "")
            {
                aCell.Add(new XElement(XhtmlNamespace + "h5", new XElement(XhtmlNamespace + "span", "Helfer 1")));
                aCell.Add(new XElement(XhtmlNamespace + "p", new XElement(XhtmlNamespace + "span", (theCells[0]).Value)));
            }
            if (theCells[1].Value.Trim() != "")
            {
                aCell.Add(new XElement(XhtmlNamespace + "h5", new XElement(XhtmlNamespace + "span", "Helfer 2")));
                aCell.Add(new XElement(XhtmlNamespace + "p", new XElement(XhtmlNamespace + "span", (theCells[1]).Value)));
            }

            return aCell;
        }

        private static bool HasPositionProcedure(XElement theDocument)
        {
            // The body must carry class exactly 'PositionProcedure'.
            return (from aBody in theDocument.Descendants(XhtmlNamespace + "body")
                where aBody.Attribute("class") != null && aBody.Attribute("class").Value == "PositionProcedure"
                select aBody).Any();
        }

        private static XElement AddPositionDrawing(XElement theDocument)
        {
            // The drawing is looked up by the document title and inserted right after the div
            // carrying data-pictogram; Single requires exactly one title and exactly one such div.
            XElement aDrawing = (new PositionXamlEngine()).GetDrawing(theDocument.Descendants(XhtmlNamespace + "title").Single().Value);
            (from aDiv in theDocument.Descendants(XhtmlNamespace + "div")
                where aDiv.Attribute("data-pictogram") != null
                select aDiv).Single().AddAfterSelf(aDrawing);
            return theDocument;
        }

        private static bool HasBibliography(XElement theDocument)
        {
            // A div with data-citation or a div with data-further-reading is enough to start
            // bibliography generation.
            return HasReference(theDocument) || HasFurtherReading(theDocument);
        }

        private static bool HasReference(XElement theDocument)
        {
            return (from aDiv in theDocument.Descendants(XhtmlNamespace + "div")
                where aDiv.Attribute("data-citation") != null
                select aDiv).Any();
        }

        private static bool HasFurtherReading(XElement theDocument)
        {
            return (from aDiv in theDocument.Descendants(XhtmlNamespace + "div")
                where aDiv.Attribute("data-further-reading") != null
                select aDiv).Any();
        }

        private static XElement AddBibliography(XElement theDocument)
        {
            try
            {
                ReferenceFactory aBibliographyFactory = new ReferenceFactory();
                // Each call consumes the previous result: references are gathered from the
                // document, numbered, wrapped into one bibliography element, inserted, and only
                // then used for the citation labels.
                IList<XElement> aNormalizedReferences = aBibliographyFactory.CreateNormalizedReferences(theDocument);
                aNormalizedReferences = aBibliographyFactory.NumberNormalizedReferences(aNormalizedReferences);
                XElement aBibliography = aBibliographyFactory.EnvelopReferences(aNormalizedReferences);
                aBibliographyFactory.AddBibliographyToDocument(theDocument, aBibliography);
                aBibliographyFactory.AddCitationLabelsToDocument(theDocument, aBibliography);
                return theDocument;
            }
            catch (Exception anException)
            {
                throw new GarbeLor("Update document '" + theDocument.Descendants(XhtmlNamespace + "title").Single().Value + "' with bibliography failed.", anException);
            }
        }
    }
}
