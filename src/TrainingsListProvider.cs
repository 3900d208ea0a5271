/*
 * Builds new, flat XML items for a trainings list view from the training elements held by the
 * TrainingsProvider singleton. Each getter walks the trainings and passes each one to
 * SetTitleItemToTitleList. That method creates a new "Training" element with a title and a display
 * title, then hands it to SetData for a readable training or to SetError for one that carries an
 * "Errors" element. Those add the file, color and tool tip fields. Every getter call builds a
 * fresh list, so later reloads in the provider show up only on the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  /// <summary>
  /// This class provides the data collection of trainings for binding to the trainings list view items source.
  /// </summary>
  internal class TrainingsListProvider 
  {
    // prepared item collections for binding
    public static IList<XElement> TitleItems
    {
      get
      {
        // A new list on each access means items handed out earlier are not updated when the
        // provider reloads.
        var myTitleItems = new List<XElement>();
        foreach (XElement myTraining in TrainingsProvider.Instance.Trainings)
        {
          SetTitleItemToTitleList(myTitleItems, myTraining);
        }
        return myTitleItems;
      }
    }

    public static IList<XElement> UserTitleItems
    {
      get
      {
        var myTitleItems = new List<XElement>();
        // Only trainings whose Origin is exactly "User" pass, compared case-sensitively.
        // GetTrainingSpecification puts Origin on every training it builds, including failed ones,
        // so the attribute read has a value.
        foreach (XElement myTraining in TrainingsProvider.Instance.Trainings.Where(aItem => aItem.Attribute("Origin").Value == "User"))
        {
          SetTitleItemToTitleList(myTitleItems, myTraining);
        }
        return myTitleItems;
      }
    }

    /// <summary>
    /// Sets a training as title item to title list data source.
    /// </summary>
    /// <param name="aTitleItems"></param>
    /// <param name="aTraining"></param>
    private static void SetTitleItemToTitleList(List<XElement> aTitleItems, XElement aTraining)
    {
      XElement myTitleItem = new XElement("Training");

      // With no Title element, the ?.Value gives null and the new Title element is empty, while
      // DisplayTitle below falls back to "ohne Titel".
      myTitleItem.Add(new XElement("Title", aTraining.Element("Title")?.Value));
      myTitleItem.Add(new XElement("DisplayTitle", aTraining.Element("Title") == null ? "ohne Titel" : aTraining.Element("Title").Value));

      // GetTrainingSpecification adds "Errors" when loading or schema validation of the file
      // threw, so such trainings take the error branch instead of reading their data fields.
      if (aTraining.Element("Errors") == null)
      {
        SetData(myTitleItem, aTraining);
      }
      else
      {
        SetError(myTitleItem, aTraining);
      }

      aTitleItems.Add(myTitleItem);
    }

    /// <summary>
    /// Sets training specification data to title item.
    /// </summary>
    /// <param name="theTitleItem"></param>
    /// <param name="theTraining"></param>
    private static void SetData(XElement theTitleItem, XElement theTraining)
    {
      theTitleItem.Add(new XElement("Origin", theTraining.Attribute("Origin").Value));
      // Only these four origins get a ForegroundColor element; any other origin leaves the item
      // without one.
      if (theTraining.Attribute("Origin").Value == "Archive") theTitleItem.Add(new XElement("ForegroundColor", "Olive"));
      if (theTraining.Attribute("Origin").Value == "Pool") theTitleItem.Add(new XElement("ForegroundColor", "Plum"));
      if (theTraining.Attribute("Origin").Value == "User") theTitleItem.Add(new XElement("ForegroundColor", "Orange"));
      if (theTraining.Attribute("Origin").Value == "File") theTitleItem.Add(new XElement("ForegroundColor", "Chocolate"));

      // FileInfo is used only to split the path: Name keeps the last segment, e.g.
      // "Fallsammlung--a.xml", while FullName resolves a relative path such as
      // "Data-Pool\Trainings\x\Fallsammlung--a.xml" against the current directory.
      theTitleItem.Add(new XElement("DataFileName", new System.IO.FileInfo(theTraining.Attribute("DataFilePath").Value).Name));
      theTitleItem.Add(new XElement("DataFilePath", new System.IO.FileInfo(theTraining.Attribute("DataFilePath").Value).FullName));

      // training specification information file
      if (theTraining.Element("InformationFileName") != null)
      {
        // The flag, status text and visibility are set in both branches, so every valid item has
        // them. Name and path are added only when an information file is named.
        theTitleItem.Add(new XElement("InformationFileStatusFlag", "True"));
        theTitleItem.Add(new XElement("InformationFileStatusText", ""));
        theTitleItem.Add(new XElement("InformationFileVisibility", "Visible"));
        theTitleItem.Add(new XElement("InformationFileName", theTraining.Element("InformationFileName").Value));
        // Joins the data file's directory and the information file name with a backslash. For
        // example, directory "C:\App\Data-User\Trainings\T1" and "Info.pdf" give
        // "C:\App\Data-User\Trainings\T1\Info.pdf".
        theTitleItem.Add(new XElement("InformationFilePath", string.Format("{0}\\{1}", new System.IO.FileInfo(theTraining.Attribute("DataFilePath").Value).DirectoryName, theTraining.Element("InformationFileName").Value)));
      }
      else
      {
        theTitleItem.Add(new XElement("InformationFileStatusFlag", "False"));
        theTitleItem.Add(new XElement("InformationFileStatusText", "keine"));
        theTitleItem.Add(new XElement("InformationFileVisibility", "Collapsed"));
      }

      theTitleItem.Add(new XElement("ToolTip", GetToolTip(theTraining)));
    }

    /// <summary>
    /// Sets training file error to title item.
    /// </summary>
    /// <param name="theTitleItem"></param>
    /// <param name="theTraining"></param>
    private static void SetError(XElement theTitleItem, XElement theTraining)
    {
      // Error items get the file fields, grey strikethrough styling and an empty "Error" element,
      // but no Origin or InformationFile fields.
      theTitleItem.Add(new XElement("DataFileName", new System.IO.FileInfo(theTraining.Attribute("DataFilePath").Value).Name));
      theTitleItem.Add(new XElement("DataFilePath", new System.IO.FileInfo(theTraining.Attribute("DataFilePath").Value).FullName));
      theTitleItem.Add(new XElement("ForegroundColor", "Silver"));
      theTitleItem.Add(new XElement("TextDecorations", "Strikethrough"));
      theTitleItem.Add(new XElement("ToolTip", GetErrorMessage(theTraining)));
      theTitleItem.Add(new XElement("Error"));
    }

    /// <summary>
    /// Gets training type specific tool tip.
    /// </summary>
    /// <param name="theTraining"></param>
    /// <returns></returns>
    private static string GetToolTip(XElement theTraining)
    {
      // Each known origin builds "author (source)": the author comes from the Creator element when
      // present, otherwise from an origin-specific default. For example, a User training without
      // Creator gives "User definiertes Training (aus Userdatei '…\Fallsammlung--a.xml' geladen)".
      if (theTraining.Attribute("Origin").Value == "Archive")
      {
        string myAuthorText = theTraining.Element("Creator") != null ? string.Format("von '{0}' definiertes Training", theTraining.Element("Creator").Value) : "Archiv definiertes Training";
        string mySourceFileText = string.Format("aus Archivdatei '{0}' geladen", new System.IO.FileInfo(theTraining.Attribute("DataFilePath").Value).FullName);
        return string.Format("{0} ({1})", myAuthorText, mySourceFileText);
      }
      else if (theTraining.Attribute("Origin").Value == "Pool")
      {
        string myAuthorText = theTraining.Element("Creator") != null ? string.Format("von '{0}' definiertes Training", theTraining.Element("Creator").Value) : "Pool definiertes Training";
        string mySourceFileText = string.Format("aus Pooldatei '{0}' geladen", new System.IO.FileInfo(theTraining.Attribute("DataFilePath").Value).FullName);
        return string.Format("{0} ({1})", myAuthorText, mySourceFileText);
      }
      else if (theTraining.Attribute("Origin").Value == "User")
      {
        string myAuthorText = theTraining.Element("Creator") != null ? string.Format("von '{0}' definiertes Training", theTraining.Element("Creator").Value) : "User definiertes Training";
        string mySourceFileText = string.Format("aus Userdatei '{0}' geladen", new System.IO.FileInfo(theTraining.Attribute("DataFilePath").Value).FullName);
        return string.Format("{0} ({1})", myAuthorText, mySourceFileText);
      }
      else if (theTraining.Attribute("Origin").Value == "File")
      {
        string myAuthorText = theTraining.Element("Creator") != null ? string.Format("von '{0}' definiertes Training", theTraining.Element("Creator").Value) : "Extern definiertes Training";
        string mySourceFileText = string.Format("aus externer Datei '{0}' geladen", new System.IO.FileInfo(theTraining.Attribute("DataFilePath").Value).FullName);
        return string.Format("{0} ({1})", myAuthorText, mySourceFileText);
      }
      // Reached for any Origin other than the four handled above.
      return "Training unbekannter Herkunft";
    }

    /// <summary>
    /// Gets training error info.
    /// </summary>
    /// <param name="theTraining"></param>
    /// <returns></returns>
    private static string GetErrorMessage(XElement theTraining)
    {
      // Uses the first Error child of Errors, which GetTrainingSpecification fills with the
      // message of the exception that made the file fail.
      return string.Format("Datei '{0}' ist nicht lesbar oder enthält Fehler ({1}).", new System.IO.FileInfo(theTraining.Attribute("DataFilePath").Value).FullName, theTraining.Element("Errors").Element("Error").Value);
    }
  }
}
