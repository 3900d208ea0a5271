/*
 * Wraps one progress message as an Item XML element that holds the text and its display styling:
 * foreground color, font size and font weight. The static factories fix the styling for each
 * level: titles at 24 with a red background, subtitles and creation messages at 18, tasks at 14,
 * action groups at 12 and single actions at 11. Stop factories choose the suffix and color from
 * the cancelled flag. Single actions take a color chosen from keywords in the message.
 */
using System.Xml.Linq;

namespace TorneNex.SymeLix
  {
  public class CreatorProgressData
    {
    /// <summary>
    /// Set only in the constructor. GetTitleProgressData is the only factory that adds a further
    /// element afterwards.
    /// </summary>
    public XElement ProgressInformation { get; private set; } = null;

    public CreatorProgressData(string theText, string theForegroundColor, string theFontSize, string theFontWeight)
      {
      // Every value is stored as element text in the order Text, ForegroundColor, FontSize,
      // FontWeight. For example, a task start carries FontSize "14".
      ProgressInformation = new XElement("Item", new XElement("Text", theText), new XElement("ForegroundColor", theForegroundColor), new XElement("FontSize", theFontSize), new XElement("FontWeight", theFontWeight));
      }

    public static CreatorProgressData GetTitleProgressData(string theTitle)
      {
      var result = new CreatorProgressData(theTitle, "White", "24", "Bold");

      // BackgroundColor is appended after the four standard elements, so only title items carry
      // it.
      result.ProgressInformation.Add(new XElement("BackgroundColor", "Red"));

      return result;
      }

    public static CreatorProgressData GetSubtitleProgressData(string theTitle)
      {
      return new CreatorProgressData(theTitle, "Black", "18", "Bold");
      }

    public static CreatorProgressData GetTitleGapProgressData()
      {
      // The Text element is still created, only with empty content, and it uses subtitle styling.
      return new CreatorProgressData("", "Black", "18", "Bold");
      }

    public static CreatorProgressData GetCreationStartProgressData(string theMessage)
      {
      return new CreatorProgressData(string.Format("{0} - start", theMessage), "Black", "18", "Bold");
      }

    public static CreatorProgressData GetCreationStopProgressData(string theMessage, bool theCancelledFlag)
      {
      if(theCancelledFlag == true) return new CreatorProgressData(string.Format("{0} - cancelled", theMessage), "Red", "18", "Bold");

      return new CreatorProgressData(string.Format("{0} - successed", theMessage), "Green", "18", "Bold");
      }

    public static CreatorProgressData GetTaskStartProgressData(string theMessage)
      {
      return new CreatorProgressData(string.Format("{0} - start", theMessage), "Black", "14", "Bold");
      }

    public static CreatorProgressData GetTaskStopProgressData(string theMessage, bool theCancelledFlag)
      {
      if(theCancelledFlag == true) return new CreatorProgressData(string.Format("{0} - cancelled", theMessage), "Red", "14", "Bold");

      return new CreatorProgressData(string.Format("{0} - successed", theMessage), "Green", "14", "Bold");
      }

    public static CreatorProgressData GetActionsStartProgressData(string theMessage)
      {
      return new CreatorProgressData(string.Format("{0} - start", theMessage), "Black", "12", "Regular");
      }

    public static CreatorProgressData GetActionsStopProgressData(string theMessage, bool theCancelledFlag)
      {
      if(theCancelledFlag == true) return new CreatorProgressData(string.Format("{0} - cancelled", theMessage), "Red", "12", "Regular");

      // Unlike creation and task stops, a successful action-group stop stays black rather than
      // green.
      return new CreatorProgressData(string.Format("{0} - successed", theMessage), "Black", "12", "Regular");
      }

    public static CreatorProgressData GetActionProgressData(string theMessage)
      {
      return new CreatorProgressData(theMessage, GetMessageColor(theMessage), "11", "Regular");
      }

    /// <summary>
    /// The checks run in order, so a message containing both "failed" and "warning" is red.
    /// Matching is case-sensitive, so "Failed" stays black, and "debug: " must include the colon
    /// and space. The same "failed" and "warning" substrings decide DataCreationLogBook's error and
    /// warning lists.
    /// </summary>
    private static string GetMessageColor(string theMessage)
      {
      if(theMessage.Contains("failed") == true) return "Red";
      if(theMessage.Contains("warning") == true) return "Orange";
      if(theMessage.Contains("debug: ") == true) return "Plum";

      return "Black";
      }
    }
  }
