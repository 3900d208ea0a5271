/*
 * Fills two tables of an XHTML template with rows built from the infection records of an XML data
 * file, then saves the result under a separate target path. Create runs a fixed sequence: load the
 * template, load the data, append rows to the infections table and then the pathogens table, and
 * save. Each data row is preceded by a spacer row of three blank cells, so both tables receive two
 * rows per infection. Any exception along the way is logged and cancels the controller's worker,
 * and the target file is not written if the failure comes before saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Microsoft.Win32;

namespace TorneNex.SymeLix
{
    public class HygienePlanOrientationCreator : HygienePlanCreator
    {
        public HygienePlanOrientationCreator(DataCreationController theController)
            : base(theController)
        {
            // These are relative paths, so they resolve against the process's current directory
            // when FullName is read.
            SourceFileInfo = new FileInfo(@"Data\Documents\Templates\HygieneplanAnwenden-Orientierung.xhtml");
            TargetFileInfo = new FileInfo(@"Data\Procedures\Text\HygieneplanAnwenden-Orientierung.xhtml");
            DataFileInfo = new FileInfo(@"Data\Supplements\Infections.xml");
        }

        private FileInfo SourceFileInfo { get; set; }
        private FileInfo TargetFileInfo { get; set; }
        private FileInfo DataFileInfo { get; set; }

        /// <summary>
        /// The Read methods fill these properties; SourceDocument is modified in place and later
        /// saved as the target.
        /// </summary>
        private XElement SourceDocument { get; set; }
        private XElement DataDocument { get; set; }

        /// <summary>
        /// The two reads must come before table creation because the builders dereference
        /// SourceDocument and DataDocument. The catch covers missing files, a missing table id and
        /// missing child elements alike.
        /// </summary>
        public void Create()
        {
            try
            {
                ProtocolMajorAction("- create hygiene plan orientation");

                ReadSourceDocument();
                ReadDataDocument();

                CreateInfectionTable();

                WriteTargetDocument();
            }
            catch (Exception e)
            {
                ProtocolNormalAction($"- create hygiene plan orientation failed ({e.Message})");
                // Signals cancellation through the controller's worker arguments instead of
                // rethrowing, so the caller sees no exception.
                Controller.WorkerEventArguments.Cancel = true;
            }
        }

        private void CreateInfectionTable()
        {
            IList<XElement> lInfections = DataDocument.Elements("Infection").OrderBy(aItem => aItem.Element("Name").Value).ToList();
            // Logs how many Infection elements the data file holds; each table method queries and
            // sorts the data again in its own order.
            ProtocolNormalAction($"- {lInfections.Count.ToString()}'D infections found");

            CreateInfectionTableInfections();
            CreateInfectionTablePathogens();
        }

        private void CreateInfectionTableInfections()
        {
            ProtocolNormalAction("- create table " + @" 'Infections'");

            // Rows follow Name order under the default string comparer; an Infection without a
            // Name element throws here during ToList.
            IList<XElement> lInfections = DataDocument.Elements("Infection").OrderBy(aItem => aItem.Element("Name").Value).ToList();
            // Single throws when no table, or more than one table, carries this id, which aborts
            // the whole run through Create's catch.
            XElement lInfectionTable = SourceDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "table").Where(aTable => aTable.Attribute("id") != null && aTable.Attribute("id").Value == "TableOfInfectionsInfections").Single();
            foreach (XElement lInfection in lInfections)
            {
                ProtocolNormalAction($"- create row for infection '{lInfection.Element("Name").Value}'");

                // Rows are appended after whatever the template table already holds. For example,
                // three infections add six rows, a spacer and then a data row each time.
                lInfectionTable.Add(CreateLayoutRow());
                lInfectionTable.Add(CreateInfectionDataRow(lInfection));
            }
        }

        private void CreateInfectionTablePathogens()
        {
            ProtocolNormalAction("- create table " + @" 'Pathogens'");

            // Sorted by Definition/Pathogen instead of Name, so the same infections appear in a
            // different order than in the first table.
            IList<XElement> lInfections = DataDocument.Elements("Infection").OrderBy(aItem => aItem.Element("Definition").Element("Pathogen").Value).ToList();
            XElement lInfectionTable = SourceDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "table").Where(aTable => aTable.Attribute("id") != null && aTable.Attribute("id").Value == "TableOfInfectionsPathogens").Single();
           
            foreach (XElement lInfection in lInfections)
            {
                ProtocolNormalAction($"- create row for infection '{lInfection.Element("Name").Value}'");

                lInfectionTable.Add(CreateLayoutRow());
                lInfectionTable.Add(CreatePathogenDataRow(lInfection));
            }
        }

        /// <summary>
        /// The spacer row has three cells to match the three columns of both kinds of data row.
        /// </summary>
        private XElement CreateLayoutRow()
        {
            XElement lRow = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "tr");
            lRow.Add(CreateLayoutCell());
            lRow.Add(CreateLayoutCell());
            lRow.Add(CreateLayoutCell());
            return lRow;
        }

        private XElement CreateLayoutCell()
        {
            // The span text is one space, so the cell contains text rather than an empty span.
            XElement lSpan = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span", " ");
            XElement lParagraph = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "p", new XAttribute("class", "Absatz"), lSpan);
            return new XElement(XhtmlDocumentProvider.XhtmlNamespace + "td", lParagraph);
        }

        private XElement CreateInfectionDataRow(XElement theInfection)
        {
            XElement lRow = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "tr");
            // Column order is name, protective actions, then cleanup.
            lRow.Add(CreateInfectionNameCell(theInfection.Element("Name").Value));
            lRow.Add(CreateInfectionPreprocessingCell(theInfection.Element("ProtectiveAction")));
            lRow.Add(CreateInfectionPostprocessingCell(theInfection.Element("Cleanup")));
            return lRow;
        }

        private XElement CreatePathogenDataRow(XElement theInfection)
        {
            XElement lRow = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "tr");
            // The pathogen comes first, an empty spacer cell sits in the middle and the linked
            // name comes last, giving the same three columns as the infection rows.
            lRow.Add(CreateInfectionPathogenCell(theInfection.Element("Definition").Element("Pathogen").Value));
            lRow.Add(CreateLayoutCell());
            lRow.Add(CreateInfectionNameCell(theInfection.Element("Name").Value));
            return lRow;
        }

        private XElement CreateInfectionNameCell(string theInfectionName)
        {
            XElement lSpan = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span", theInfectionName);
            // The name is inserted verbatim after the double colon, so for Name 'X' the href ends
            // in '::X'.
            XElement lLink = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "a", new XAttribute("class", "UniformDocumentIdentifier"), new XAttribute("href", $"Information.List.Supplement-Infections::{theInfectionName}"), lSpan);
            XElement lParagraph = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "p", lLink);
            return new XElement(XhtmlDocumentProvider.XhtmlNamespace + "td", lParagraph);
        }

        private XElement CreateInfectionPathogenCell(string thePathogen)
        {
            XElement lSpan = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span", thePathogen);
            XElement lParagraph = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "p", lSpan);
            return new XElement(XhtmlDocumentProvider.XhtmlNamespace + "td", lParagraph);
        }

        /// <summary>
        /// Paramedic actions are always written and require a Paramedic element; the Patient block
        /// is added only when that element exists.
        /// </summary>
        private XElement CreateInfectionPreprocessingCell(XElement theProtectiveAction)
        {
            XElement lCell = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "td");

            CreateInfectionPreprocessingParamedicActions(theProtectiveAction, lCell);

            if (theProtectiveAction.Element("Patient") != null)
                CreateInfectionPreprocessingPatientActions(theProtectiveAction, lCell);

            return lCell;
        }

        private void CreateInfectionPreprocessingParamedicActions(XElement theProtectiveAction, XElement theCell)
        {
            theCell.Add(new XElement(XhtmlDocumentProvider.XhtmlNamespace + "p", new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span", "Sanitäter:")));
            XElement lActionList = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "ul");
            // An element with no Action children yields an empty list under the heading.
            foreach (XElement lAction in theProtectiveAction.Element("Paramedic").Elements("Action"))
            {
                lActionList.Add(new XElement(XhtmlDocumentProvider.XhtmlNamespace + "li", new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span", lAction.Value)));
            }
            theCell.Add(lActionList);
        }

        private void CreateInfectionPreprocessingPatientActions(XElement theProtectiveAction, XElement theCell)
        {
            theCell.Add(new XElement(XhtmlDocumentProvider.XhtmlNamespace + "p", new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span", "Patient:")));
            XElement lActionList = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "ul");
            // Only called after the caller has checked that Patient exists, so this Element call
            // is not null here.
            foreach (XElement lAction in theProtectiveAction.Element("Patient").Elements("Action"))
            {
                lActionList.Add(new XElement(XhtmlDocumentProvider.XhtmlNamespace + "li", new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span", lAction.Value)));
            }
            theCell.Add(lActionList);
        }

        private XElement CreateInfectionPostprocessingCell(XElement theCleanup)
        {
            // Only Cleanup/Ambulance is used; a missing Cleanup or Ambulance element throws and
            // aborts the run.
            XElement lSpan = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span", theCleanup.Element("Ambulance").Value);
            XElement lParagraph = new XElement(XhtmlDocumentProvider.XhtmlNamespace + "p", lSpan);
            return new XElement(XhtmlDocumentProvider.XhtmlNamespace + "td", lParagraph);
        }

        private void ReadSourceDocument()
        {
            ProtocolNormalAction($"- read source document '{SourceFileInfo.FullName}'");
            // XElement.Load throws on a missing file or malformed XML, and Create catches the
            // exception.
            SourceDocument = XElement.Load(SourceFileInfo.FullName);
        }

        private void ReadDataDocument()
        {
            ProtocolNormalAction($"- read data document '{DataFileInfo.FullName}'");
            DataDocument = XElement.Load(DataFileInfo.FullName);
        }

        private void WriteTargetDocument()
        {
            ProtocolNormalAction($"- write data document '{TargetFileInfo.FullName}'");
            // Saves the modified template to the target path, overwriting any existing file; the
            // template file on disk stays unchanged.
            SourceDocument.Save(TargetFileInfo.FullName);
        }
    }
}
