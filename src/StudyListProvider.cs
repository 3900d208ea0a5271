/*
 * Builds one XML element per study title for display lists, taking every fact from
 * MedicalRecordProvider.Instance. TitleItems walks StudyTitles and asks, for each title, whether
 * the study has errors. Readable studies get display title, navigator letter, colours, tooltip,
 * file path and name, and context-menu visibility from SetData. Faulty ones get a struck-through
 * silver entry with the error text from SetError. Nothing is cached, so each get of TitleItems
 * rebuilds the whole list.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TorneNex.SymeLix
{
    internal class StudyListProvider
    {
        /// <summary>
        /// Returns a fresh list in the order StudyTitles yields, and an empty list when there are
        /// no titles.
        /// </summary>
        public static IList<XElement> TitleItems
        {
            get
            {
                List<XElement> aTitleItems = new List<XElement>();

                foreach (XAttribute aTitleAttribute in MedicalRecordProvider.Instance.StudyTitles)
                {
                    string aTitle = aTitleAttribute.Value;

                    XElement aTitleItem = new XElement("Study");
                    aTitleItem.Add(new XElement("Title", aTitle));
                    // The error check decides the item's shape: error items end with an Error
                    // marker child and get no ContextMenu, and data items get the reverse.
                    if (!MedicalRecordProvider.Instance.HasStudyErrors(aTitle))
                    {
                        SetData(aTitleItem, aTitle);
                    }
                    else
                    {
                        SetError(aTitleItem, aTitle);
                    }

                    aTitleItems.Add(aTitleItem);
                }

                return aTitleItems;
            }
        }

        /// <summary>
        /// The title must be non-empty, because Substring(0, 1) throws ArgumentOutOfRangeException
        /// on an empty string.
        /// </summary>
        private static void SetData(XElement theTitleItem, string theTitle)
        {
            // Combined studies get a trailing asterisk, so 'Sturz' is shown as 'Sturz *', while
            // the Title child keeps the plain title.
            theTitleItem.Add(new XElement("DisplayTitle", MedicalRecordProvider.Instance.IsCombined(theTitle) ? $"{theTitle} *" : theTitle));
            theTitleItem.Add(new XElement("Title", theTitle));
            theTitleItem.Add(new XElement("NavigatorLetter", theTitle.Substring(0, 1)));

            // These checks are independent rather than else-if, so each true one appends its own
            // ForegroundColor element, and a study matching several origins carries several.
            if (MedicalRecordProvider.Instance.IsStudyArchiveDefined(theTitle))
                theTitleItem.Add(new XElement("ForegroundColor", "Olive"));
            if (MedicalRecordProvider.Instance.IsStudyFileDefined(theTitle))
                theTitleItem.Add(new XElement("ForegroundColor", "Chocolate"));
            if (MedicalRecordProvider.Instance.IsStudyPoolDefined(theTitle))
                theTitleItem.Add(new XElement("ForegroundColor", "Plum"));
            if (MedicalRecordProvider.Instance.IsStudyUserDefined(theTitle))
                theTitleItem.Add(new XElement("ForegroundColor", "Orange"));
            if (MedicalRecordProvider.Instance.IsStudyDubletteDefault(theTitle))
                theTitleItem.Add(new XElement("ForegroundColor", "Silver"));

            theTitleItem.Add(new XElement("ToolTip", GetToolTip(theTitle)));

            // Both helpers return null when the provider has no specification file path, and
            // XElement.Add ignores null content, so the children are simply left out.
            theTitleItem.Add(GetDataFilePath(theTitle));
            theTitleItem.Add(GetDataFileName(theTitle));

            // Visible only for file-, pool- or user-defined studies; every other study gets
            // Collapsed.
            theTitleItem.Add(new XElement("ContextMenu", (MedicalRecordProvider.Instance.IsStudyFileDefined(theTitle) || MedicalRecordProvider.Instance.IsStudyPoolDefined(theTitle) || MedicalRecordProvider.Instance.IsStudyUserDefined(theTitle)) ? "Visible" : "Collapsed"));
        }

        /// <summary>
        /// Uses a fixed silver colour and strikethrough instead of the origin colours, and a
        /// tooltip holding the load error. Like SetData, it needs a non-empty title.
        /// </summary>
        private static void SetError(XElement theTitleItem, string theTitle)
        {
            theTitleItem.Add(new XElement("DisplayTitle", theTitle));
            theTitleItem.Add(new XElement("NavigatorLetter", theTitle.Substring(0, 1)));
            theTitleItem.Add(new XElement("ForegroundColor", "Silver"));
            theTitleItem.Add(new XElement("TextDecorations", "Strikethrough"));
            theTitleItem.Add(new XElement("ToolTip", GetErrorMessage(theTitle)));

            theTitleItem.Add(GetDataFilePath(theTitle));
            theTitleItem.Add(GetDataFileName(theTitle));

            theTitleItem.Add(new XElement("Error"));
        }

        /// <summary>
        /// Concatenates the origin text, a note when the title is not unique, one bullet line per
        /// emergency display title for combined studies, and the specification file when one is
        /// known, separated by newline characters.
        /// </summary>
        private static string GetToolTip(string theStudyTitle)
        {
            System.Text.StringBuilder aToolTip = new System.Text.StringBuilder(GetOriginText(theStudyTitle));

            if (!MedicalRecordProvider.Instance.IsTitleUnique(theStudyTitle))
            {
                // The regex strips a trailing space plus two digits in square brackets, so 'Sturz
                // [02]' appears as 'Sturz'.
                aToolTip.AppendFormat(" (nicht eindeutiger Titel '{0}')", Regex.Replace(theStudyTitle, " [[][0-9][0-9][]]$", ""));
            }

            if (MedicalRecordProvider.Instance.IsCombined(theStudyTitle))
            {
                aToolTip.Append("\nmit zusammengesetztem Notfall:");
                foreach (string aEmergencyDisplayTitle in MedicalRecordProvider.Instance.GetEmergencyDisplayTitles(theStudyTitle))
                {
                    aToolTip.AppendFormat("\n▪ {0}", aEmergencyDisplayTitle);
                }
            }

            string aStudySpecificationFilePath = MedicalRecordProvider.Instance.GetStudySpecificationFilePath(theStudyTitle);
            if (aStudySpecificationFilePath != null)
            {
                aToolTip.AppendFormat("\ndefiniert in Datei '{0}'", aStudySpecificationFilePath);
            }

            return aToolTip.ToString();
        }

        private static XElement GetDataFilePath(string theStudyTitle)
        {
            string aStudySpecificationFilePath = MedicalRecordProvider.Instance.GetStudySpecificationFilePath(theStudyTitle);
            if (aStudySpecificationFilePath != null)
                return new XElement("DataFilePath", aStudySpecificationFilePath);
            else
                return null;
        }

        private static XElement GetDataFileName(string theStudyTitle)
        {
            string aStudySpecificationFilePath = MedicalRecordProvider.Instance.GetStudySpecificationFilePath(theStudyTitle);
            if (aStudySpecificationFilePath != null)
                return new XElement("DataFileName", new FileInfo(aStudySpecificationFilePath).Name);
            else
                return null;
        }

        /// <summary>
        /// Expects the study to carry a DataFilePath attribute and an Errors element with an Error
        /// child, otherwise the chained access throws NullReferenceException. Only the first
        /// Error's text is shown.
        /// </summary>
        private static string GetErrorMessage(string theTitle)
        {
            XElement aStudy = MedicalRecordProvider.Instance.GetStudy(theTitle);

            return string.Format("Datei '{0}' ist nicht lesbar oder enthält Fehler ({1}).",
                                 aStudy.Attribute("DataFilePath").Value,
                                 aStudy.Element("Errors").Element("Error").Value);
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins, so a dublette default is
        /// described as such even if it is also archive-defined. A study matching none is reported
        /// as supplied with SymeLix. The first two branches throw if GetStudy lacks the attributes
        /// they read.
        /// </summary>
        private static string GetOriginText(string theStudyTitle)
        {
            if (MedicalRecordProvider.Instance.IsStudyDubletteDefault(theStudyTitle))
                return string.Format("automatisch generiertes Fallbeispiel für nicht eindeutige Notfallart '{0}' definiert in Datei '{1}'",
                                     MedicalRecordProvider.Instance.GetStudy(theStudyTitle).Attribute("EmergencyTitle").Value,
                                     MedicalRecordProvider.Instance.GetStudy(theStudyTitle).Attribute("DataFilePath").Value);
            else
            if (MedicalRecordProvider.Instance.IsStudyEmergencyWrapper(theStudyTitle))
                return string.Format("automatisch generiertes Fallbeispiel für Notfallart '{0}'",
                                     MedicalRecordProvider.Instance.GetStudy(theStudyTitle).Attribute("Titel").Value);
            else
            if (MedicalRecordProvider.Instance.IsStudyArchiveDefined(theStudyTitle))
                return "Archiv definiertes Fallbeispiel";
            else
            if (MedicalRecordProvider.Instance.IsStudyFileDefined(theStudyTitle))
                return "extern definiertes Fallbeispiel";
            else
            if (MedicalRecordProvider.Instance.IsStudyPoolDefined(theStudyTitle))
                return "Pool definiertes Fallbeispiel";
            else
            if (MedicalRecordProvider.Instance.IsStudyUserDefined(theStudyTitle))
                return "Anwender definiertes Fallbeispiel";
            else
                return "SymeLix geliefertes Fallbeispiel";
        }
    }

}
