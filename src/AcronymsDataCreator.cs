/*
 * Builds an acronym XML file by scanning every file in a procedures text directory for XHTML body
 * or div elements that carry a data.acronym attribute. Each match becomes an Acronym element
 * holding the code, the title, the source file path and the source title. The steps run in a fixed
 * order: collect, sort by code, wrap under a root element stamped with the date, then save to
 * AcronymsProvider.AcronymsDataFilePath. Failures set Cancel on the shared worker arguments
 * instead of propagating, and Create reports success only while that flag is unset.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace TorneNex.SymeLix
  {
  public class AcronymsDataCreator : ProductDataCreator
    {
    /// <summary>
    /// The path is relative, so it resolves against the process's current working directory.
    /// Directory.GetFiles is called without a pattern, so it returns every file in that directory.
    /// </summary>
    private string SourceDirectoryPath { get; } = "Data\\Procedures\\Text";

    private AcronymsDataCreator()
      {
      }

    public AcronymsDataCreator(DataCreationController theController) : base(theController)
      {
      }

    public bool Create()
      {
      ProtocolTaskStart("Create Acronyms Data");
      CreateTaskArtefacts();
      ProtocolTaskStop("Create Acronyms Data");
      // Success is read only from the shared Cancel flag, so a Cancel left set by an earlier task
      // on the same controller also makes this return false.
      return (Controller.WorkerEventArguments.Cancel == false);
      }

    private void CreateTaskArtefacts()
      {
      try
        {
        var acronyms = CollectAcronymTags();
        var document = GetAcronymItemsDocument(acronyms);
        SaveAcronymItemsDocument(document);
        }
      catch(Exception ex)
        {
        // Logs every nested exception message. Save errors are caught inside
        // SaveAcronymItemsDocument and never reach this handler.
        ProtocolMajorAction(string.Format("- create acronyms data file failed:{0}", ConcatenateExceptionMessages(ex)));
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    private IList<XElement> CollectAcronymTags()
      {
      var result = GetAcronymTagsFromProcedures();
      // Orders by the AcronymCode text with the default string comparer, so the output lists
      // acronyms by code rather than by file order.
      result = SortFoundAcronymTags(result);
      ProtocolMajorAction(string.Format("- {0}'D akronyme tags found", result.Count.ToString()));
      return result;
      }

    /// <summary>
    /// build the acronyms XML document for decoding acronyms in XHTML documents
    /// </summary>
    /// <param name="theAcronyms"></param>
    /// <returns></returns>
    private XDocument GetAcronymItemsDocument(IList<XElement> theAcronyms)
      {
      var document = new XDocument(new XDeclaration("1.0", "utf-8", null));
      // The Version attribute holds the current local date in yyyy-MM-dd form, so each run stamps
      // the file with the day it was created.
      document.Add(new XElement("Acronyms", new XAttribute("Version", DateTime.Now.ToString("yyyy-MM-dd"))));

      foreach(var item in theAcronyms)
        {
        ProtocolNormalAction(string.Format("- add acronym item '{0} - {1}' to acronym items document", item.Element("AcronymCode").Value, item.Element("AcronymTitle").Value));
        document.Root.Add(item);
        }

      return document;
      }

    private void SaveAcronymItemsDocument(XDocument theDocument)
      {
      var file = new FileInfo(AcronymsProvider.AcronymsDataFilePath);

      try
        {
        ProtocolMajorAction(string.Format("- save acronym items document to file '{0}'", file.FullName));
        theDocument.Save(file.FullName);
        }
      catch(Exception ex)
        {
        ProtocolNormalAction(string.Format("- save acronym items document file '{0}' failed: ({1})", file.FullName, ex.Message));
        // Only the top-level exception message is logged here. Setting Cancel makes Create return
        // false even though no exception escapes.
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    /// <summary>
    /// user the akronyme procedures for the resulting ACRONYMS XML document
    /// </summary>
    /// <returns></returns>
    private IList<XElement> GetAcronymTagsFromProcedures()
      {
      IList<XElement> result = new List<XElement>();

      foreach(var file in Directory.GetFiles(SourceDirectoryPath))
        {
        // XElement.Load throws on any file that is not well-formed XML, and that throw ends the
        // whole collection through the catch in CreateTaskArtefacts.
        var document = XElement.Load(file);

        // Only body and div elements in the XHTML namespace are examined. Elements with other
        // names or namespaces are ignored even if they carry data.acronym.
        var tags = from aTag in document.Descendants() where ((aTag.Name == XhtmlDocumentProvider.XhtmlNamespace + "body") || (aTag.Name == XhtmlDocumentProvider.XhtmlNamespace + "div")) select aTag;
        foreach(var tag in tags)
          {
          // The presence of data.acronym selects the tag. data.acronym-title must then also be
          // present, or reading its Value throws and the run is cancelled.
          if(tag.Attribute("data.acronym") != null)
            {
            var item = new XElement("Acronym");

            item.Add(new XElement("AcronymCode", tag.Attribute("data.acronym").Value));
            item.Add(new XElement("AcronymTitle", tag.Attribute("data.acronym-title").Value));
            item.Add(new XElement("SourceFilePath", file));
            // Single throws unless the document has exactly one h1, and a missing span inside it
            // throws as well. Either case stops collection for all files.
            item.Add(new XElement("SourceTitle", document.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "h1").Single().Element(XhtmlDocumentProvider.XhtmlNamespace + "span").Value));
            result.Add(item);

            ProtocolNormalAction(string.Format("- get akronym '{0} - {1}' found in procedure '{2}' (file: '{3}')", item.Element("AcronymCode").Value, item.Element("AcronymTitle").Value, item.Element("SourceTitle").Value, item.Element("SourceFilePath").Value));
            }
          }
        }

      return result;
      }

    private IList<XElement> SortFoundAcronymTags(IList<XElement> theAcronyms)
      {
      return (from aItem in theAcronyms orderby aItem.Element("AcronymCode").Value select aItem).ToList();
      }
    }
  }
