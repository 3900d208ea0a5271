/*
 * Builds the list a UI binds to for a training's sequences: one title item per sequence with story
 * book, location and a "StoryBook / Location" display title. Items for inapplicable or malformed
 * sequences are switched to Type "Error" with a tooltip and strikethrough styling rather than
 * dropped, so every sequence keeps its place in the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
  public class TrainingSequenceListProvider
  {    
    #region properties...
    private Training myTraining = null;
    #endregion


    #region construction and destruction...
    public TrainingSequenceListProvider(Training theTraining) : base()
    {
      myTraining = theTraining;
    }
    #endregion


    #region attributes...
    #region public...
    /// <summary>
    /// Rebuilt on every read; a null Sequences collection gives an empty list, not null.
    /// </summary>
    public IList<XElement> TitleItems
    {
      get
      {
        List<XElement> myTitleItems = new List<XElement>();
        if (myTraining.Sequences != null)
        {
          foreach (XElement aSequence in myTraining.Sequences)
          {
            myTitleItems.Add(SetScene(aSequence));
          }
        }
        return myTitleItems;
      }
    }
    #endregion
    #endregion


    #region methods...
    #region helper methods...
    /// <summary>
    /// A sequence missing Type, StoryBook or Location is still listed, marked as error with the
    /// exception message.
    /// </summary>
    private XElement SetScene(XElement theSequence)
    {
      XElement myTitleItem = null;
      try
      {
        // Copying the Type attribute throws when the sequence has none, before myTitleItem is
        // assigned; a missing StoryBook or Location throws later, leaving a partly filled item
        // that the catch keeps and marks.
        myTitleItem = new XElement("Sequence", new XAttribute(theSequence.Attribute("Type")));
        myTitleItem.Add(new XElement("StoryBook", theSequence.Element("StoryBook").Value));
        myTitleItem.Add(new XElement("Location", theSequence.Element("Location").Value));
        myTitleItem.Add(new XElement("DisplayTitle", String.Format("{0} / {1}", theSequence.Element("StoryBook").Value, theSequence.Element("Location").Value)));
        if (!Study.IsSequenceApplicable(theSequence)) SetSequenceToError(myTitleItem, "Sequence is not applicable.");
        return myTitleItem;
      }
      catch (Exception ex)
      {
        // If the element could not even be created, an empty item is created here so it can be
        // marked as error.
        if (myTitleItem == null) myTitleItem = new XElement("Sequence", new XAttribute("Type", String.Empty));
        SetSequenceToError(myTitleItem, ex.Message);
        return myTitleItem;
      }
    }

    private void SetSequenceToError(XElement theTitleItem, string theErrorMessage)
    {
      // Type exists on both paths into this method, the copied attribute or the empty fallback, so
      // it can be overwritten here.
      theTitleItem.Attribute("Type").Value = "Error";
      theTitleItem.Add(new XElement("ToolTip", 
        String.Format("Szene ist fehlerhaft und kann ohne Korrektur für das Training nicht verwendet werden. {0}", 
        theErrorMessage))
      );
      theTitleItem.Add(new XElement("ForegroundColor", "Silver"));
      theTitleItem.Add(new XElement("TextDecorations", "Strikethrough"));
    }
    #endregion
    #endregion
  }
}
