/*
 * Reads, writes and describes one exercise as XML. Exercise extends Screenplay and keeps an
 * optional LocationScene element. Read fills it from the loaded data, and WriteDocument writes
 * basis data, the location scene and sequences under a single Exercise root. The rest builds
 * display XML: a table of content for applicable sequences, and a description per actor sequence
 * made of titled sections, with an error report for sequences that fail the check. Index-based
 * instance methods look the sequence up with GetSequence, call a static overload that works on any
 * sequence element, and wrap failures in GarbeLor.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;

namespace TorneNex.SymeLix
{
	public class Exercise : Screenplay
	{
		/// <summary>
		/// Stays null until Read finds a LocationScene element or SetLocationSceneAttribute creates
		/// one; while it is null, WriteLocationScene adds nothing.
		/// </summary>
		private XElement myLocationScene = null;


		#region public

		public Exercise()
		{
		}

		public Exercise(string theDataFilePath) : base(theDataFilePath)
		{
		}
		#endregion


		#region public properties

		/// <summary>
		/// The getter hands out the held element itself, so attributes added through it show up in
		/// what WriteDocument later writes.
		/// </summary>
		public XElement LocationScene { get { return this.myLocationScene; } set { this.myLocationScene = value; } } 


		#endregion


		#region public methods

		/// <summary>
		/// Writes basis data, location scene and sequences in that order under one "Exercise"
		/// element, then appends it to the document; any failure is wrapped in
		/// GarbeLor.
		/// </summary>
		public void WriteDocument(XDocument theDocument)
		{
			try
			{
				XElement tData = new XElement("Exercise");
				this.WriteBasisData(tData);
				this.WriteLocationScene(tData);
				this.WriteSequences(tData);
				// The root is added only after all three parts are built, so a failure in any part
				// leaves theDocument untouched. Because an XDocument takes just one root element,
				// calling this on a document that already has one throws, and the error is wrapped
				// in GarbeLor.
				theDocument.Add(tData);
			}
			catch (Exception e)
			{
				throw new GarbeLor("Write exercise document failed.", e);
			}
		}

		public static XmlSchemaSet GetSchemaSet()
		{
			return Screenplay.GetSchemaSet(@"Data\Xsd\Exercise.xsd");
		}

		/// <summary>
		/// Each entry keeps the sequence's own position. With three sequences where the second is
		/// not applicable, the entries read "Mime 1" and "Mime 3", and no entry is made for "Mime
		/// 2".
		/// </summary>
		public XElement GetTableOfContent(string theLayout)
		{
			XElement tData = new XElement("TableOfContent");
			for (int i = 0; i < this.Sequences.Count(); i++) { if (this.IsSequenceApplicable(this.GetSequence(i)) == true) tData.Add(this.GetTableOfContentEntry(theLayout, this.GetSequence(i), i)); }
			return tData;
		}

		public XElement GetRemarksInformation()
		{
			return base.GetRemarksInformation("ExerciseFiles");
		}

		public XElement AddRemarksToXamlData(XElement theExercisesXamlData)
		{
			return base.AddRemarksToXamlData(theExercisesXamlData, "ExerciseRemarks");
		}

		public XElement RemoveRemarksFromXamlData(XElement theExercisesXamlData)
		{
			return base.RemoveRemarksFromXamlData(theExercisesXamlData, "ExerciseRemarks");
		}

		/// <summary>
		/// A null value is skipped without creating the element. Adding an attribute name that the
		/// element already carries throws in LINQ to XML, so each name can be set only once.
		/// </summary>
		public void SetLocationSceneAttribute(string theAttributeName, string theAttributeValue)
		{
			if (theAttributeValue == null) return;
			if (this.LocationScene == null) this.LocationScene = new XElement("LocationScene");
			this.LocationScene.Add(new XAttribute(theAttributeName, theAttributeValue));
		}

		/// <summary>
		/// Builds a detached Actor sequence whose StoryBook is always present, with "-" when no
		/// title is given. Laterality, the patient location and stress factors are added only when
		/// their arguments are not null. A patient location element that already has a parent is
		/// copied by Add rather than moved.
		/// </summary>
		public static XElement CreateActor(string theStudyTitle, XElement theLocationPatient, string theLateralityTitle, string[] theStressFactorTitles)
		{
			XElement tData = new XElement("Sequence", new XAttribute("Type", "Actor"));
			tData.Add(new XElement("StoryBook", theStudyTitle == null ? "-" : theStudyTitle));
			if (theLocationPatient != null) tData.Add(theLocationPatient);
			if (theLateralityTitle != null) tData.Add(new XElement("Laterality", theLateralityTitle));
			if (theStressFactorTitles != null) CreateStressFactors(tData, theStressFactorTitles);
			return tData;
		}

		/// <summary>
		/// A bad index and any failure while building the description both end up as a GarbeLor
		/// that names the index.
		/// </summary>
		public XElement CreateActorSequenceDescription(int theIndex)
		{
			try
			{
				return CreateActorSequenceDescription(this.GetSequence(theIndex), theIndex);
			}
			catch (Exception e)
			{
				throw new GarbeLor(string.Format("Create exercise actor sequence description with index {0}'D failed.", theIndex.ToString()), e);
			}
		}
		
		/// <summary>
		/// Expects a StoryBook child, since its Value is read without a null check. The title
		/// counts from one, so index 0 gives "Mime 1", and -1 marks a sequence not yet stored and
		/// gives "Mime neu". Sections follow in this order: Notfallart, Seitigkeit if present,
		/// Stressfaktoren, Situation Patient if present, Fehlerreport if not applicable.
		/// </summary>
		public static XElement CreateActorSequenceDescription(XElement theSequence, int theIndex)
		{
			XElement tData = new XElement("SequenceDescription", new XAttribute("Type", "Actor"), new XAttribute("Title", string.Format("Mime {0}", theIndex == -1 ? "neu" : (theIndex+1).ToString())));
			tData.Add(new XElement("Section", new XAttribute("Title", "Notfallart"), new XElement("List", new XElement("Item", new XAttribute("Id", "StoryBook"), theSequence.Element("StoryBook").Value))));
			if (theSequence.Element("Laterality") != null) tData.Add(new XElement("Section", new XAttribute("Title", "Seitigkeit"), new XElement("List", new XElement("Item", new XAttribute("Id", "Laterality"), theSequence.Element("Laterality").Value))));
			tData.Add(new XElement("Section", new XAttribute("Title", "Stressfaktoren"), CreateStressFactorsDescription(theSequence)));
			AddLocationPatient(tData, theSequence);

			// A copy of the sequence is checked only when it is not applicable, so that an Errors element
			// exists to be copied into the report section and the sequence itself stays unaltered.
			if (Study.IsSequenceApplicable(theSequence) == false)
			{
				XElement tCheckedSequence = new XElement(theSequence);
				Study.CheckSequence(tCheckedSequence);
				tData.Add(new XElement("Section", new XAttribute("Title", "Fehlerreport"), new XElement(tCheckedSequence.Element("Errors"))));
			}
			return tData;
		}

		public string CreateActorLocationPatient(int theIndex)
		{
			try
			{
				return CreateActorLocationPatient(this.GetSequence(theIndex));
			}
			catch (Exception e)
			{
				throw new GarbeLor(string.Format("Create exercise actor patient location with index {0}'D failed.", theIndex.ToString()), e);
			}
		}

		/// <summary>
		/// Returns null when there is no LocationPatient. Otherwise it returns one line per Message
		/// child, each ending in a line break, or an empty string if there are no messages.
		/// </summary>
		public static string CreateActorLocationPatient(XElement theSequence)
		{
			if (theSequence.Element("LocationPatient") == null) return null;
			System.Text.StringBuilder tData = new System.Text.StringBuilder("");
			foreach (XElement tMessage in theSequence.Element("LocationPatient").Elements("Message"))
			{
				tData.AppendLine(tMessage.Value);
			}
			return tData.ToString();
		}
		#endregion		


		#region protected methods

		/// <summary>
		/// When the read data has no LocationScene, any value already held is kept rather than
		/// cleared. The kept element still belongs to the read tree, so adding it under a new root
		/// later adds a copy.
		/// </summary>
		protected override XElement Read(string theDataFilePath)
		{
			try
			{
				XElement tData = base.Read(theDataFilePath);
				if (tData.Element("LocationScene") != null) this.LocationScene = tData.Element("LocationScene");
				return tData;
			}
			catch (Exception e)
			{
				throw new GarbeLor(string.Format("Read exercise file '{0}' failed.", theDataFilePath), e);
			}
		}

		#endregion


		#region private methods

		/// <summary>
		/// The layout names must match exactly, including case. An unknown layout only throws if at
		/// least one sequence is applicable, because GetTableOfContent calls this method for
		/// applicable sequences alone.
		/// </summary>
		private XElement GetTableOfContentEntry(string theLayout, XElement theSequence, int theIndex)
		{
			if (theLayout == "Script") return this.GetScriptTableOfContentEntry(theSequence, theIndex);
			if (theLayout == "DataPages") return this.GetDataPagesTableOfContentEntry(theSequence, theIndex);
			if (theLayout == "CallSheets") return this.GetCallSheetsTableOfContentEntry(theSequence, theIndex);
			if (theLayout == "Processings") return this.GetProcessingsTableOfContentEntry(theSequence, theIndex);
			
			throw new ArgumentOutOfRangeException(string.Format("Layout '{0}' not supported.", theLayout));
		}

		/// <summary>
		/// All four layout variants currently build the same text; for example, index 1 with
		/// StoryBook "X" gives "Mime 2: X".
		/// </summary>
		private XElement GetScriptTableOfContentEntry(XElement theSequence, int theIndex)
		{
			return new XElement("TableOfContentEntry", string.Format("Mime {0}: {1}", (theIndex+1).ToString(), theSequence.Element("StoryBook").Value));
		}

		private XElement GetDataPagesTableOfContentEntry(XElement theSequence, int theIndex)
		{
			return new XElement("TableOfContentEntry", string.Format("Mime {0}: {1}", (theIndex+1).ToString(), theSequence.Element("StoryBook").Value));
		}

		private XElement GetCallSheetsTableOfContentEntry(XElement theSequence, int theIndex)
		{
			return new XElement("TableOfContentEntry", string.Format("Mime {0}: {1}", (theIndex+1).ToString(), theSequence.Element("StoryBook").Value));
		}

		private XElement GetProcessingsTableOfContentEntry(XElement theSequence, int theIndex)
		{
			return new XElement("TableOfContentEntry", string.Format("Mime {0}: {1}", (theIndex+1).ToString(), theSequence.Element("StoryBook").Value));
		}

		private void WriteLocationScene(XElement theData)
		{
			if (this.LocationScene != null)
			{
				theData.Add(this.LocationScene);
			}
		}

		/// <summary>
		/// The Situation Patient section exists only when the sequence has a LocationPatient
		/// element.
		/// </summary>
		private static void AddLocationPatient(XElement aActorSequenceDescription, XElement theSequence)
		{
			if (theSequence.Element("LocationPatient") == null) return;
			AddLocationPatientTitle(aActorSequenceDescription, theSequence);
		}

		/// <summary>
		/// The section's List is added only when DisplayTitleAdding is present; otherwise the
		/// section carries just its title.
		/// </summary>
		private static void AddLocationPatientTitle(XElement aActorSequenceDescription, XElement theSequence)
		{
			XElement tData = new XElement("Section", new XAttribute("Title", "Situation Patient"));
			if (theSequence.Element("LocationPatient").Attribute("DisplayTitleAdding") != null) { tData.Add(new XElement("List", new XElement("Item", new XAttribute("Id", "Location"), theSequence.Element("LocationPatient").Attribute("DisplayTitleAdding").Value))); }
			aActorSequenceDescription.Add(tData);
		}
		#endregion
	}
}
