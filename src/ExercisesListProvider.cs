/*
 * Turns the exercises held by ExercisesProvider.Instance into flat Exercise items for display
 * lists, building a new list on every property read. Each item gets a Title and a DisplayTitle. An
 * exercise without an Errors element then receives its origin, colour, file name and path,
 * information file fields, a copy of its LocationScene and a tooltip. An exercise with errors
 * instead gets grey strikethrough styling, an error tooltip and an empty Error marker. Origin and
 * DataFilePath attributes are read without null checks, so every exercise has to carry them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using TorneNex.SymeLix;


namespace TorneNex.SymeLix
{
	class ExercisesListProvider
	{
		public static IList<XElement> TitleItems
		{
			get
			{
				List<XElement> tTitleItems = new List<XElement>();
				foreach (XElement tSheet in ExercisesProvider.Instance.Exercises)
				{
					SetTitleItemToTitleList(tTitleItems, tSheet);
				}
				return tTitleItems;
			}
		}

		/// <summary>
		/// The filter reads Origin on every exercise, including ones with errors, so a missing
		/// Origin attribute throws here.
		/// </summary>
		public static IList<XElement> UserTitleItems
		{
			get
			{
				List<XElement> tTitleItems = new List<XElement>();
				foreach (XElement tSheet in ExercisesProvider.Instance.Exercises.Where(aItem => aItem.Attribute("Origin").Value == "User"))
				{
					SetTitleItemToTitleList(tTitleItems, tSheet);
				}
				return tTitleItems;
			}
		}

		private static void SetTitleItemToTitleList(List<XElement> aTitleItems, XElement aExercise)
		{
			XElement tTitleItem = new XElement("Exercise");
			// Without a Title the element stays empty, while DisplayTitle falls back to "ohne
			// Titel".
			tTitleItem.Add(new XElement("Title", aExercise.Element("Title") == null ? null : aExercise.Element("Title").Value));
			tTitleItem.Add(new XElement("DisplayTitle", aExercise.Element("Title") == null ? "ohne Titel" : aExercise.Element("Title").Value));
			if (aExercise.Element("Errors") == null)
			{
				SetData(tTitleItem, aExercise);
			}
			else
			{
				SetError(tTitleItem, aExercise);
			}
			aTitleItems.Add(tTitleItem);
		}

		private static void SetData(XElement theTitleItem, XElement theExercise)
		{
			// Each of the four known origins maps to its own colour. Any other origin still gets
			// its Origin element but no ForegroundColor.
			theTitleItem.Add(new XElement("Origin", theExercise.Attribute("Origin").Value));
			if (theExercise.Attribute("Origin").Value == "Archive") theTitleItem.Add(new XElement("ForegroundColor", "Olive"));
			if (theExercise.Attribute("Origin").Value == "Pool") theTitleItem.Add(new XElement("ForegroundColor", "Plum"));
			if (theExercise.Attribute("Origin").Value == "User") theTitleItem.Add(new XElement("ForegroundColor", "Orange"));
			if (theExercise.Attribute("Origin").Value == "File") theTitleItem.Add(new XElement("ForegroundColor", "Chocolate"));
			theTitleItem.Add(new XElement("DataFileName", new FileInfo(theExercise.Attribute("DataFilePath").Value).Name));
			// FullName resolves a relative DataFilePath against the current directory, so the same
			// attribute can yield a short name and an absolute path.
			theTitleItem.Add(new XElement("DataFilePath", new FileInfo(theExercise.Attribute("DataFilePath").Value).FullName));
			if (theExercise.Element("InformationFileName") != null)
			{
				theTitleItem.Add(new XElement("InformationFileStatusFlag", "True"));
				theTitleItem.Add(new XElement("InformationFileStatusText", ""));
				theTitleItem.Add(new XElement("InformationFileVisibility", "Visible"));
				theTitleItem.Add(new XElement("InformationFileName", theExercise.Element("InformationFileName").Value));
				// The information file is expected next to the data file. A data file in folder D
				// with information name b.pdf gives D\b.pdf.
				theTitleItem.Add(new XElement("InformationFilePath", string.Format(@"{0}\{1}", new FileInfo(theExercise.Attribute("DataFilePath").Value).DirectoryName, theExercise.Element("InformationFileName").Value)));
			}
			else
			{
				theTitleItem.Add(new XElement("InformationFileStatusFlag", "False"));
				theTitleItem.Add(new XElement("InformationFileStatusText", "keine"));
				theTitleItem.Add(new XElement("InformationFileVisibility", "Collapsed"));
			}
			// A copy is added, so the exercise element is left unchanged.
			if (theExercise.Element("LocationScene") != null) theTitleItem.Add(new XElement(theExercise.Element("LocationScene")));
			theTitleItem.Add(new XElement("ToolTip", GetToolTip(theExercise)));
		}

		/// <summary>
		/// Error items carry no Origin and no information-file fields, so display code can only
		/// rely on the file name, the path, the styling and the Error marker.
		/// </summary>
		private static void SetError(XElement theTitleItem, XElement theExercise)
		{
			theTitleItem.Add(new XElement("DataFileName", new FileInfo(theExercise.Attribute("DataFilePath").Value).Name));
			theTitleItem.Add(new XElement("DataFilePath", new FileInfo(theExercise.Attribute("DataFilePath").Value).FullName));			
			theTitleItem.Add(new XElement("ForegroundColor", "Silver"));
			theTitleItem.Add(new XElement("TextDecorations", "Strikethrough"));
			theTitleItem.Add(new XElement("ToolTip", GetErrorMessage(theExercise)));
			theTitleItem.Add(new XElement("Error"));
		}

		/// <summary>
		/// The first part names the Creator when one is given and otherwise falls back to a default
		/// for that origin. For origin User with Creator "Team", the result is "von 'Team'
		/// definierte Übung (aus Userdatei '&lt;full path&gt;' geladen)". An unknown origin gets a
		/// fixed fallback text.
		/// </summary>
		private static string GetToolTip(XElement theExercise)
		{
			if (theExercise.Attribute("Origin").Value == "Archive")
			{
				string tPart1 = theExercise.Element("Creator") != null ? string.Format("von '{0}' definierte Übung", theExercise.Element("Creator").Value) : "Archiv definierte Übung";
				string tPart2 = string.Format("aus Archivdatei '{0}' geladen", new FileInfo(theExercise.Attribute("DataFilePath").Value).FullName);
				return string.Format("{0} ({1})", tPart1, tPart2);
			}
			if (theExercise.Attribute("Origin").Value == "Pool")
			{
				string tPart1 = theExercise.Element("Creator") != null ? string.Format("von '{0}' definierte Übung", theExercise.Element("Creator").Value) : "Pool definierte Übung";
				string tPart2 = string.Format("aus Pooldatei '{0}' geladen", new FileInfo(theExercise.Attribute("DataFilePath").Value).FullName);
				return string.Format("{0} ({1})", tPart1, tPart2);
			}
			else if (theExercise.Attribute("Origin").Value == "User")
			{
				string tPart1 = theExercise.Element("Creator") != null ? string.Format("von '{0}' definierte Übung", theExercise.Element("Creator").Value) : "User definierte Übung";
				string tPart2 = string.Format("aus Userdatei '{0}' geladen", new FileInfo(theExercise.Attribute("DataFilePath").Value).FullName);
				return string.Format("{0} ({1})", tPart1, tPart2);
			}
			else if (theExercise.Attribute("Origin").Value == "File")
			{
				string tPart1 = theExercise.Element("Creator") != null ? string.Format("von '{0}' definierte Übung", theExercise.Element("Creator").Value) : "Extern definierte Übung";
				string tPart2 = string.Format("aus externer Datei '{0}' geladen", new FileInfo(theExercise.Attribute("DataFilePath").Value).FullName);
				return string.Format("{0} ({1})", tPart1, tPart2);
			}
			else return "Exercise unbekannter Herkunft";
		}

		/// <summary>
		/// Only the first Error child of Errors is shown, and at least one must exist, since its
		/// Value is read directly.
		/// </summary>
		private static string GetErrorMessage(XElement theExercise)
		{
			return string.Format("Datei '{0}' ist nicht lesbar oder enthält Fehler ({1}).", new FileInfo(theExercise.Attribute("DataFilePath").Value).FullName, theExercise.Element("Errors").Element("Error").Value);
		}
	}
}
