/*
 * Builds XML for a training whose sequences are studies: the Training document, a table of
 * contents per layout, remark data, new scene sequences and per-sequence description sections.
 * Scene creation and description are static so they work on any sequence element, while the
 * instance methods read the inherited sequence list by position. Inapplicable sequences are left
 * out of the table of contents but still get a description, with an error report section appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.Schema;


namespace TorneNex.SymeLix
{
  public class Training : Screenplay
  {
    #region construction and destruction...
    public Training() : base()
    {

    }

    public Training(string theDataFilePath) : base(theDataFilePath)
    {
    }
    #endregion


    #region methods...
    #region public...
    /// <summary>
    /// The Training element is filled completely before it is attached, so a failure in
    /// WriteBasisData or WriteSequences leaves theDocument without it; any exception, including one
    /// from Add on a document that already has a root, is rethrown wrapped in GarbeLor.
    /// </summary>
    public void WriteDocument(XDocument theDocument)
    {
      try
      {
        XElement myTrainingElement = new XElement("Training");
        WriteBasisData(myTrainingElement);
        WriteSequences(myTrainingElement);
        theDocument.Add(myTrainingElement);
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Write training document failed.", ex);
      }
    }

    public static XmlSchemaSet GetSchemaSet()
    {
      return GetSchemaSet(@"Data\Xsd\Training.xsd");
    }


    /// <summary>
    /// Indices come from the full sequence list, so numbering can have gaps: with sequences 0, 1
    /// and 2 and sequence 1 inapplicable, the entries read "Sequenz 1" and "Sequenz 3". An unknown
    /// layout throws at the first applicable sequence; with none applicable an empty TableOfContent
    /// is returned.
    /// </summary>
    public XElement GetTableOfContent(string theLayout)
    {
      XElement myTableOfContentElement = new XElement("TableOfContent");
      for (int i = 0; i < Sequences.Count(); i++)
      {
        if (IsSequenceApplicable(GetSequence(i)))
          myTableOfContentElement.Add(GetTableOfContentEntry(theLayout, GetSequence(i), i));
      }
      return myTableOfContentElement;
    }
    
    
    public XElement GetRemarksInformation()
    {
      return base.GetRemarksInformation("TrainingFiles");
    }
      

    public XElement AddRemarksToXamlData(XElement theTrainingXamlData)
    {
      return base.AddRemarksToXamlData(theTrainingXamlData, "TrainingRemarks");
    }

    /// <summary>
    /// A null study or location title becomes "-", so the StoryBook and Location elements that the
    /// description and list code read are present; laterality and stress factors are added only
    /// when given.
    /// </summary>
    public static XElement CreateScene(string theStudyTitle, string theLocationTitle, string theLateralityTitle, string[] theStressFactorTitles)
    {
      XElement mySequenceElement = new XElement("Sequence", new XAttribute("Type", "Study"));
      mySequenceElement.Add(new XElement("StoryBook", ((object)theStudyTitle == null) ? "-" : theStudyTitle));
      mySequenceElement.Add(new XElement("Location", ((object)theLocationTitle == null) ? "-" : theLocationTitle));
      if ((object)theLateralityTitle != null) mySequenceElement.Add(new XElement("Laterality", theLateralityTitle));
      if (theStressFactorTitles != null) Screenplay.CreateStressFactors(mySequenceElement, theStressFactorTitles);
      return mySequenceElement;
    }

    /// <summary>
    /// Any failure from GetSequence or from building the description is rethrown in GarbeLor with
    /// the index in the message.
    /// </summary>
    public XElement CreateSceneSequenceDescription(int theIndex)
    {
      try
      {
        return CreateSceneSequenceDescription(this.GetSequence(theIndex), theIndex);
      }
      catch (Exception ex)
      {
        throw new GarbeLor(string.Format("Create training scene sequence description with index {0}'D failed.", theIndex.ToString()), ex);
      }
    }

    /// <summary>
    /// An index of -1 gives the title "Sequenz neu", and index 0 gives "Sequenz 1". StoryBook and
    /// Location must be present or reading Value throws; sections are added in a fixed order, with
    /// laterality only when the sequence has it.
    /// </summary>
    public static XElement CreateSceneSequenceDescription(XElement theSequence, int theIndex)
    {
      XElement mySequenceDescriptionElement = new XElement("SequenceDescription",
        new XAttribute("Type", "Study"),
        new XAttribute("Title", string.Format("Sequenz {0}", (theIndex == -1 ) ? "neu" : (theIndex + 1).ToString()))
      );
      mySequenceDescriptionElement.Add(new XElement("Section",
        new XAttribute("Title", "Notfallart"),
          new XElement("List",
            new XElement("Item",
              new XAttribute("Id", "StoryBook"),
                theSequence.Element("StoryBook").Value
            )
          )
        )
      );
      mySequenceDescriptionElement.Add(new XElement("Section",
        new XAttribute("Title", "Notfallort"),
          new XElement("List",
            new XElement("Item",
              new XAttribute("Id", "Location"),
                theSequence.Element("Location").Value
            )
          )
        )
      );
      if (theSequence.Element("Laterality") != null)
        mySequenceDescriptionElement.Add(new XElement("Section",
          new XAttribute("Title", "Seitigkeit"),
            new XElement("List",
              new XElement("Item",
                new XAttribute("Id", "Laterality"),
                  theSequence.Element("Laterality").Value
              )
            )
          )
        );
      mySequenceDescriptionElement.Add(new XElement("Section",
        new XAttribute("Title", "Stressfaktoren"),
        Screenplay.CreateStressFactorsDescription(theSequence)
        )
      );
      // CheckSequence runs on a copy before its Errors element is read, since that element is then copied
      // into the error section; the copy keeps the sequence itself unaltered.
      if (!Study.IsSequenceApplicable(theSequence))
      {
        XElement myCheckedSequence = new XElement(theSequence);
        Study.CheckSequence(myCheckedSequence);
        mySequenceDescriptionElement.Add(new XElement("Section",
          new XAttribute("Title", "Fehlerreport"),
            new XElement(myCheckedSequence.Element("Errors")
          )
        )
        );
      }
      return mySequenceDescriptionElement;
    }
            
    
    #region helper methods...
    /// <summary>
    /// Matching is exact and case-sensitive; any other name, null included, throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private XElement GetTableOfContentEntry(string theLayout, XElement theSequence, int theIndex)
    {
      if (theLayout == "Scripts")
        return GetScriptsTableOfContentEntry(theSequence, theIndex);
      else
      if (theLayout == "DataPages")
        return GetDataPagesTableOfContentEntry(theSequence, theIndex);
      else
      if (theLayout == "CallSheets")
        return GetCallSheetsTableOfContentEntry(theSequence, theIndex);
      else
      if (theLayout == "Processings")
        return GetProcessingsTableOfContentEntry(theSequence, theIndex);
      else throw new ArgumentOutOfRangeException(string.Format("Layout '{0}' not supported.", theLayout));
    }    

    /// <summary>
    /// The sequence number is one-based, so index 2 shows as "Sequenz 3".
    /// </summary>
    private XElement GetScriptsTableOfContentEntry(XElement theSequence, int theIndex)
    {
      return new XElement("TableOfContentEntry",
        String.Format("Sequenz {0}: {1} / {2}", 
          (theIndex + 1).ToString(),
          theSequence.Element("StoryBook").Value,
          theSequence.Element("Location").Value
        )
      );
    }

    /// <summary>
    /// Unlike the other three layouts, which share the "Sequenz 3: StoryBook / Location" form, this
    /// one shows only the story book, as "Sequenz 3: StoryBook".
    /// </summary>
    private XElement GetDataPagesTableOfContentEntry(XElement theSequence, int theIndex)
    {
      return new XElement("TableOfContentEntry",
        String.Format("Sequenz {0}: {1}",
          (theIndex + 1).ToString(),
          theSequence.Element("StoryBook").Value
        )
      );
    }

    private XElement GetCallSheetsTableOfContentEntry(XElement theSequence, int theIndex)
    {
      return new XElement("TableOfContentEntry",
        String.Format("Sequenz {0}: {1} / {2}",
          (theIndex + 1).ToString(),
          theSequence.Element("StoryBook").Value,
          theSequence.Element("Location").Value
        )
      );
    }

    private XElement GetProcessingsTableOfContentEntry(XElement theSequence, int theIndex)
    {
      return new XElement("TableOfContentEntry",
        String.Format("Sequenz {0}: {1} / {2}",
          (theIndex + 1).ToString(),
          theSequence.Element("StoryBook").Value,
          theSequence.Element("Location").Value
        )
      );
    }
    #endregion
    #endregion
    #endregion
  }
}
