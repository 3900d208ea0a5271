/*
 * Turns one index-generator XML element into a flat list of new "Topic" elements, each carrying a
 * Title and a UniformDocumentIdentifier. GetTopics reads the generator's Transformer attribute and
 * hands the whole element to one builder per known name. Some builders walk child elements of the
 * generator itself (Topic, Entry, Template). Others pull titles or records from the Instance
 * objects of provider classes and take only settings such as a prefix, a Category or a Titles set
 * name from the generator. The class keeps no state, so every call builds fresh elements and calls
 * can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix {

  public class IndexGenerator {

    /// <summary>
    /// Dispatch is an exact, case-sensitive string match on Transformer, so "dataList" or a name
    /// with trailing spaces matches no branch and ends in the exception below.
    /// </summary>
    public static IList < XElement > GetTopics(XElement theIndexGenerator) {

      // A missing Transformer attribute becomes the empty string, which matches no branch, so the
      // caller gets the ArgumentOutOfRangeException rather than a null dereference.
      string vTransformerName = theIndexGenerator.Attribute("Transformer") != null ? theIndexGenerator.Attribute("Transformer").Value : "";

      if (vTransformerName == "BibliographyProvider") return GetTopicsByBibliographyProvider(theIndexGenerator);

      else if (vTransformerName == "DataList") return GetTopicsByDataList(theIndexGenerator);

      else if (vTransformerName == "EntryList") return GetTopicsByEntryList(theIndexGenerator);

      else if (vTransformerName == "EquipmentListsProvider") return GetTopicsByEquipmentListsProvider(theIndexGenerator);

      else if (vTransformerName == "ExaminationProvider") return GetTopicsByExaminationProvider(theIndexGenerator);

      else if (vTransformerName == "IllustrationsProvider") return GetTopicsByIllustrationsProvider(theIndexGenerator);

      else if (vTransformerName == "MedicalRecordProvider") return GetTopicsByMedicalRecordProvider(theIndexGenerator);

      else if (vTransformerName == "PositionProvider") return GetTopicsByPositionProvider(theIndexGenerator);

      else if (vTransformerName == "ProcedureProvider") return GetTopicsByProcedureProvider(theIndexGenerator);

      else if (vTransformerName == "SanTrainingProvider") return GetTopicsBySanTrainingProvider(theIndexGenerator);

      else if (vTransformerName == "StressFactorsProvider") return GetTopicsByStressFactorsProvider(theIndexGenerator);

      else if (vTransformerName == "SupplementProvider") return GetTopicsBySupplementProvider(theIndexGenerator);

      else if (vTransformerName == "TemplateList") return GetTopicsByTemplateList(theIndexGenerator);

      else if (vTransformerName == "TopicList") return GetTopicsByTopicList(theIndexGenerator);

      // Reached for any unmatched name, including the empty one. The first argument is a
      // descriptive label, not the name of a real parameter.
      throw new ArgumentOutOfRangeException("theIndexGenerator => Transformer Name", $"Get Topics with Transformator '{vTransformerName}' failed.");
    }

    private static IList < XElement > GetTopicsByBibliographyProvider(XElement theIndexGenerator) {

      return GetTopicsByBibliographyProviderTitles(theIndexGenerator);
    }

    /// <summary>
    /// Titles are sorted by value with the default string comparer, which is culture-sensitive.
    /// Each identifier joins the generator's UniformDocumentIdentifierPrefix and the title with
    /// "::", so prefix "Bib" and title "Anatomy" give "Bib::Anatomy".
    /// </summary>
    private static IList < XElement > GetTopicsByBibliographyProviderTitles(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      foreach (XAttribute vReferenceTitle in BibliographyProvider.Instance.ReferenceTitles.OrderBy(aTitle => aTitle.Value)) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", vReferenceTitle.Value));
        // UniformDocumentIdentifierPrefix is read with no null check, so a generator without it
        // throws NullReferenceException on the first title, but returns an empty list if there are
        // no titles at all.
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{vReferenceTitle.Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsByDataList(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      // Topics keep the document order of the generator's own Topic children, and no sorting is
      // applied.
      foreach (XElement vTopicListItem in theIndexGenerator.Elements("Topic")) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", GetDocumentIndexTitle(vTopicListItem))); 
        // The identifier has three pipe-separated parts after the prefix: prefix "P", XmlDataId
        // "d1" and XsltFile "t.xslt" give "P::d1|t.xslt|uniform-document-identifier". Both
        // attributes are required on every Topic child.
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{vTopicListItem.Attribute("XmlDataId").Value}|{vTopicListItem.Attribute("XsltFile").Value}|" + "uniform-document-identifier"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsByEntryList(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      // The text of each Entry element serves as both title and key, so two entries with equal
      // text yield two identical topics.
      foreach (XElement vEntry in theIndexGenerator.Elements("Entry")) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", vEntry.Value));
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{vEntry.Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsByEquipmentListsProvider(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement > ();
      XElement vTopic;

      // Equipment lists keep the order the provider returns them in, and the title comes from the
      // IndexTitle attribute.
      foreach (XElement vTopicListItem in EquipmentListsProvider.Instance.EquipmentLists) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", vTopicListItem.Attribute("IndexTitle").Value));
        // The key is not SourceFile itself but the path the provider's GetEquipmentListFilePath
        // builds from it.
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{EquipmentListsProvider.Instance.GetEquipmentListFilePath(vTopicListItem.Attribute("SourceFile").Value)}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }
    private static IList < XElement > GetTopicsByExaminationProvider(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      // Skills keep provider order, and the skill's Title attribute is used both as the displayed
      // title and as the key after "::".
      foreach (XElement vSkill in ExaminationProvider.Instance.Skills) {
        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", vSkill.Attribute("Title").Value));
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{vSkill.Attribute("Title").Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }
    private static IList < XElement > GetTopicsByIllustrationsProvider(XElement theIndexGenerator) {

      return GetTopicsByIllustrationsProviderTitles(theIndexGenerator);
    }

    private static IList < XElement > GetTopicsByIllustrationsProviderTitles(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      // Built the same way as the bibliography titles: a culture-sensitive sort by value, then
      // prefix "::" title.
      foreach (XAttribute vReferenceTitle in IllustrationsProvider.Instance.ReferenceTitles.OrderBy(aTitle => aTitle.Value)) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", vReferenceTitle.Value));
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{vReferenceTitle.Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsByMedicalRecordProvider(XElement theIndexGenerator) {

      // The set is chosen by the text of the Titles child element, not an attribute. If that
      // element is missing, the text is treated as empty and the call throws below.
      string vTitlesName = theIndexGenerator.Element("Titles") != null ? theIndexGenerator.Element("Titles").Value : "";

      if (vTitlesName == "Location") return GetTopicsByMedicalRecordProviderLocationTitles();

      else if (vTitlesName == "Study") return GetTopicsByMedicalRecordProviderStudyTitles();

      // Neither medical-record builder uses UniformDocumentIdentifierPrefix. Their identifier
      // prefixes are fixed in code.
      throw new ArgumentOutOfRangeException("theIndexGenerator => Transformer 'MedicalRecordProvider' Titles", $"Get Topics with Transformator 'MedicalRecordProvider' Titles Set '{vTitlesName}' failed.");
    }

    private static IList < XElement > GetTopicsByMedicalRecordProviderStudyTitles() {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      foreach (XAttribute vStudyTitle in MedicalRecordProvider.Instance.StudyTitles.OrderBy(aTitle => aTitle.Value)) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", vStudyTitle.Value));
        // Example: study title "Blood" gives "StudyDataPage::Blood", whatever prefix the generator
        // declares.
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"StudyDataPage::{vStudyTitle.Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsByMedicalRecordProviderLocationTitles() {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      foreach (XAttribute vLocationTitle in MedicalRecordProvider.Instance.LocationTitles.OrderBy(aTitle => aTitle.Value)) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", vLocationTitle.Value));
        // Example: location title "Ward 3" gives "Location::Ward 3".
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"Location::{vLocationTitle.Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsByStressFactorsProvider(XElement theIndexGenerator) {

      string vTitlesName = theIndexGenerator.Element("Titles") != null ? theIndexGenerator.Element("Titles").Value : "";

      // "StressFactor" is the only set name accepted here, and any other Titles text, or none,
      // throws.
      if (vTitlesName == "StressFactor") return GetTopicsByStressFactorsProviderStressFactorTitles();

      throw new ArgumentOutOfRangeException("theIndexGenerator => Transformer 'StressFactorsProvider' Titles", $"Get Topics with Transformator 'StressFactorsProvider' Titles Set '{vTitlesName}' failed.");
    }

    private static IList < XElement > GetTopicsByStressFactorsProviderStressFactorTitles() {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      foreach (XAttribute vStressFactorTitle in StressFactorsProvider.Instance.StressFactorTitles.OrderBy(aTitle => aTitle.Value)) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", vStressFactorTitle.Value));
        // Like the medical-record sets, the identifier ignores the generator prefix and always
        // starts with "StressFactor::".
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"StressFactor::{vStressFactorTitle.Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsByPositionProvider(XElement theIndexGenerator) {

      return GetTopicsByPositionProviderProcedureTitles(theIndexGenerator);
    }
    private static IList < XElement > GetTopicsByPositionProviderProcedureTitles(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      // Procedure titles are elements, and sorting uses the full element value before any text is
      // removed.
      foreach (XElement vPositionProcedureTitle in PositionProvider.Instance.PositionProcedureTitles.OrderBy(aTitle => aTitle.Value)) {

        vTopic = new XElement("Topic");
        // Replace removes every case-sensitive occurrence of " herstellen" from the displayed
        // title only. "Seitenlage herstellen" shows as "Seitenlage", while its identifier below
        // still ends in "Seitenlage herstellen".
        vTopic.Add (new XAttribute("Title", vPositionProcedureTitle.Value.Replace(" herstellen", "")));
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{vPositionProcedureTitle.Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsByProcedureProvider(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement > ();
      XElement vTopic;

      // Only procedures whose Category attribute equals the text of the generator's Category child
      // are kept. If either side is missing, the query throws NullReferenceException. SortId is
      // compared as a string, so "10" sorts before "2".
      foreach (XElement vProcedure in ProcedureProvider.Instance.DocumentProcedures.Where(aProcedure => aProcedure.Attribute("Category").Value == theIndexGenerator.Element("Category").Value).OrderBy(aProcedure => aProcedure.Attribute("SortId").Value)) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", vProcedure.Attribute("DisplayTitle").Value));
        // The path is built from the File attribute inside Data\Procedures\Text with an .xhtml
        // extension. Prefix "P" and File "cpr" give "P::Data\Procedures\Text\cpr.xhtml". A
        // procedure without File gets the name "TBD" instead of throwing.
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::Data\\Procedures\\Text\\{ ( vProcedure.Attribute("File") != null ? vProcedure.Attribute("File").Value : "TBD")}.xhtml"));
        // This is the only builder that copies extra attributes (State, IllustrationStatus,
        // IllustrationStatusHelpText) onto its topics. All three are required on every matching
        // procedure.
        vTopic.Add (new XAttribute("State", vProcedure.Attribute("State").Value));
        vTopic.Add (new XAttribute("IllustrationStatus", vProcedure.Attribute("IllustrationStatus").Value));
        vTopic.Add (new XAttribute("IllustrationStatusHelpText", vProcedure.Attribute("IllustrationStatusHelpText").Value));
        vTopics.Add (vTopic);
      }
      return vTopics;
    }

    private static IList < XElement > GetTopicsBySanTrainingProvider(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      // The SectionName child element is required and selects which topics the provider returns.
      // Title and key are both derived from each item by the provider's static helpers.
      foreach (XElement vTopicListItem in SanTrainingProvider.Instance.GetSectionTopics(theIndexGenerator.Element("SectionName").Value)) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", SanTrainingProvider.GetTopicTitle(vTopicListItem)));
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{SanTrainingProvider.GetTopicIdentifier(vTopicListItem)}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsBySupplementProvider(XElement theIndexGenerator) {

      string vTitlesName = theIndexGenerator.Element("Titles") != null ? theIndexGenerator.Element("Titles").Value : "";

      // The set name is checked with the provider before any titles are requested, so an unknown
      // name throws this exception here.
      if ( ! SupplementProvider.Instance.IsSupplementSetName(vTitlesName)) throw new ArgumentOutOfRangeException("theIndexGenerator => Transformer 'SupplementProvider' Titles", $"Get Topics with Transformator 'SupplementProvider' Titles Set '{vTitlesName}' failed.");

      return GetTopicsBySupplementProviderTitles(theIndexGenerator);
    }

    private static IList < XElement > GetTopicsBySupplementProviderTitles(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      // The Titles text is read again to fetch that set's titles, which are then sorted by value
      // and keyed as prefix "::" title.
      foreach (XAttribute vReferenceTitle in SupplementProvider.Instance.GetTitles(theIndexGenerator.Element("Titles").Value).OrderBy(aTitle => aTitle.Value)) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", vReferenceTitle.Value));
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{vReferenceTitle.Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsByTemplateList(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      // Template children keep document order, and each must carry both Title and File attributes.
      foreach (XElement vTopicListItem in theIndexGenerator.Elements("Template")) {

        vTopic = new XElement("Topic");
        // The XAttribute copy constructor takes over both the name and the value of Title. A
        // Template without Title passes null here and throws ArgumentNullException.
        vTopic.Add (new XAttribute(vTopicListItem.Attribute("Title")));
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{vTopicListItem.Attribute("File").Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    private static IList < XElement > GetTopicsByTopicList(XElement theIndexGenerator) {

      IList < XElement > vTopics = new List < XElement>();
      XElement vTopic;

      // Title resolution is shared with DataList, but here the key is the File attribute instead
      // of the XmlDataId and XsltFile pair.
      foreach (XElement vTopicListItem in theIndexGenerator.Elements("Topic")) {

        vTopic = new XElement("Topic");
        vTopic.Add (new XAttribute("Title", GetDocumentIndexTitle(vTopicListItem))); 
        vTopic.Add (new XAttribute("UniformDocumentIdentifier", $"{theIndexGenerator.Attribute("UniformDocumentIdentifierPrefix").Value}::{vTopicListItem.Attribute("File").Value}"));
        vTopics.Add (vTopic);
      }

      return vTopics;
    }

    /// <summary>
    /// The title is picked in a fixed order: DisplayTitle if present, otherwise IndexTitle, and
    /// only when both are absent is the title read from the XHTML document named by File. If all
    /// three are missing, reading File throws NullReferenceException.
    /// </summary>
    private static string GetDocumentIndexTitle(XElement theTopicListItem) {

      if (theTopicListItem.Attribute("DisplayTitle") != null) return theTopicListItem.Attribute("DisplayTitle").Value;
      else if (theTopicListItem.Attribute("IndexTitle") == null) return XhtmlDocumentProvider.GetDocumentTitle(theTopicListItem.Attribute("File").Value);
      else return theTopicListItem.Attribute("IndexTitle").Value;
    }
  }
}
