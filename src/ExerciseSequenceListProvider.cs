using System;
using System.Collections.Generic;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
	/// <summary>
	/// Builds one display item per sequence of an exercise, and marks a sequence that is not
	/// applicable or cannot be read as an error.
	/// </summary>
	public class ExerciseSequenceListProvider
	{
		private Exercise myExercise = null;


		public ExerciseSequenceListProvider(Exercise theExercise)
		{
			this.myExercise = theExercise;
		}


		#region public properties

		public IList<XElement> TitleItems
		{
			get
			{
				List<XElement> tTitleItems = new List<XElement>();
				if (this.myExercise.Sequences != null)
				{
					foreach (XElement tSequence in this.myExercise.Sequences)
					{
						tTitleItems.Add(SetActor(tSequence));
					}
				}
				return tTitleItems;
			}
		}

		#endregion

		#region private methods

		private XElement SetActor(XElement theSequence)
		{
			XElement tTitleItem = null;
			
			try
			{
				// If the Type attribute or StoryBook is missing, the exception lands in the catch;
				// when the item was never built, an empty one is created there to be marked as error.
				tTitleItem = new XElement("Sequence", new XAttribute(theSequence.Attribute("Type")));
				tTitleItem.Add(new XElement("StoryBook", theSequence.Element("StoryBook").Value));
				tTitleItem.Add(new XElement("DisplayTitle", string.Format("{0}", theSequence.Element("StoryBook").Value)));
				if (Study.IsSequenceApplicable(theSequence) == false) this.SetSequenceToError(tTitleItem, "Sequence is not applicable.");
				return tTitleItem;
			}
			catch (Exception e)
			{
				if (tTitleItem == null) tTitleItem = new XElement("Sequence", new XAttribute("Type", string.Empty));
				SetSequenceToError(tTitleItem, e.Message);
				return tTitleItem;
			}
		}

		private void SetSequenceToError(XElement theTitleItem, string theErrorMessage)
		{
			// Overwriting Type with "Error" is what lets the item be told apart from Actor
			// sequences; the colour and strikethrough match the marking used for faulty exercises.
			theTitleItem.Attribute("Type").Value = "Error";
			theTitleItem.Add(new XElement("ToolTip", string.Format("Mime ist fehlerhaft und kann ohne Korrektur für die Übung nicht verwendet werden. {0}", theErrorMessage)));
			theTitleItem.Add(new XElement("ForegroundColor", "Silver"));
			theTitleItem.Add(new XElement("TextDecorations", "Strikethrough"));
		}
		#endregion		
	}
}
