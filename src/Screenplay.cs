namespace TorneNex.SymeLix {
	
	using System;
	using System.IO;
	using System.Linq;
	using System.Xml.Linq;
	using System.Xml.Schema;
	using System.Collections.Generic;
	
	
	// Kapselt die MVSE-Drehbuchdatei und stellt Methoden und Eigenschaften zur Einsicht und Manipulation bereit.
	public class Screenplay {
		
		#region fields
		
		// Screneplay's data file info.
		protected FileInfo myDataFileInfo = null;
		
		// Screenplay's title.
		protected string myTitle = null;
		
		// Screenplay's creator.
		protected string myCreator = null;
		
		// Screenplay's information file.
		protected string myInformationFileName = null;
		
		// Screneplay's sequences.
		protected IList<XElement> mySequences = null;

		#endregion fields
		
		
		#region constructors
		
		// Create a new instance.
		public Screenplay() {}

		// Create new instance based on given screenplay path.
		// Param 1: screneplay data file.
		public Screenplay(string theDataFilePath) {
			// The file info is set before reading so that path-based properties work even if Read
			// throws.
			myDataFileInfo = new FileInfo(theDataFilePath);
			Read(theDataFilePath);
		}

		#endregion constructors
		
		
		#region properties
		
		// Screenplay's title.
		public string Title {
			get {
				return(myTitle);
			}
			set {
				myTitle = value;
			}
		}

		// Screenplay's creator.
		public string Creator {
			get {
				return(myCreator);
			}
			set {
				myCreator = value;
			}
		}

		// Screenplay datafile name.
		public string DataFileName {
			get {
				return(myDataFileInfo.Name);
			}
		}

		// Screenplay path.
		public string DataFilePath {
			get {
				return(myDataFileInfo.FullName);
			}
			set {
				myDataFileInfo = new FileInfo(value);
			}
		}

		// Screenplay information file name.
		public string InformationFileName {
			get {
				return(myInformationFileName);
			}
			set {
				myInformationFileName = value;
			}
		}
		
		// Screenplay information file path.
		public string InformationFilePath {
			get {
				// Null when no information file is named; otherwise the name is joined to the data
				// file's directory with a backslash, e.g. "C:\\Ex" and "info.xhtml" give
				// "C:\\Ex\\info.xhtml".
				return(myInformationFileName != null ? string.Format("{0}\\{1}", myDataFileInfo.DirectoryName, myInformationFileName) : null);
			}
		}

		// Screenplay files directory name.
		public string FilesDirectoryPath {
			get {
				return(myDataFileInfo.DirectoryName);
			}
		}

		// Screenplay's content.
		public IEnumerable<XElement> Sequences {
			get {
				if (mySequences == null) return null;
				// An empty list is reported as null, so callers see no sequences the same way
				// whether none were loaded or all were removed.
				return(mySequences.Any() ? mySequences : null);
			}
			set {
				// Elements are copied one by one into the owned list; the setter never keeps a
				// reference to the given sequence. A null value throws when enumerated.
				if (mySequences == null) mySequences = new List<XElement>();
				if (mySequences.Any()) mySequences.Clear();
				foreach (XElement aValue in value) {
					mySequences.Add(aValue);
				}
			}
		}

		#endregion properties
		
		
		#region methods
		
		// Read screneplay xml document from file.
		// Param 1: file path.
		// Return: reading result.
		protected virtual XElement Read(string theDataFilePath) {
			try {
				XElement aDataElement = XElement.Load(theDataFilePath);
				if (aDataElement.Element("Title") != null) myTitle = aDataElement.Element("Title").Value;
				if (aDataElement.Element("Creator") != null) myCreator = aDataElement.Element("Creator").Value;
				if (aDataElement.Element("InformationFileName") != null) myInformationFileName = aDataElement.Element("InformationFileName").Value;
				// Only direct "Sequence" children are taken; missing Title, Creator or
				// InformationFileName elements leave the fields at their previous values.
				if (aDataElement.Element("Sequences") != null) Sequences = aDataElement.Element("Sequences").Elements("Sequence");
				return(aDataElement);
			}
			catch (Exception e) {
				// Any load or parse failure is wrapped, so callers only need to handle GarbeLor.
				throw(new GarbeLor(string.Format("Read exercise file '{0}' failed.", theDataFilePath), e));
			}
		}

		// Create a new screenplay document.
		// Return: if succeeded, the new screenplay document, else an exception has been throwen.
		public XDocument CreateDocument() {
			try {
				return(new XDocument(new XDeclaration("1.0", "utf-8", null)));
			}
			catch (Exception e) {
				throw(new GarbeLor("Create sceenplay document failed.", e));
			}
		}

		// Write basis data into the given document data.
		// Param 1: document data.
		protected void WriteBasisData(XElement theData) {
			if (Title != null) theData.Add(new XElement("Title", Title));
			if (Creator != null) theData.Add(new XElement("Creator", Creator));
			if (InformationFileName != null) theData.Add(new XElement("InformationFileName", InformationFileName));
		}

		// Write screenplay's sequences into the given document data.
		// Param 1: document data element.
		protected void WriteSequences(XElement theData) {
			// Adding null is ignored by LINQ to XML, so an empty screenplay writes no Sequences
			// element.
			theData.Add(GetSequences());
		}

		// Save given screenplay document in the given file.
		// Param 1: screenplay document.
		// Param 2: file path.
		public void SaveDocument (XDocument theDocument, string theDataFilePath) {
			try {
				theDocument.Save(theDataFilePath);
				// The file info is switched to the new path only after the save succeeded, so a
				// failed save keeps the old path.
				myDataFileInfo = new FileInfo(theDataFilePath);
			}
			catch (Exception e) {
				throw(new GarbeLor(string.Format("Save screenplay document in file '{0}' failed.", theDataFilePath), e));
			}
		}

		// Check whether screenplay sequence (Exercise and Lesson) are applicable.
		// Return: applicable flag.
		public bool IsApplicable() {
			// A screenplay without sequences counts as applicable.
			if (Sequences == null) return(true);
			bool? aFlag = null;
			// Every sequence is checked even after one fails, so each check runs; the result is
			// false if any single sequence is not applicable.
			for (int i = 0; i < Sequences.Count(); i++) {
				if (IsSequenceApplicable(GetSequence(i)) == false) aFlag = false;
			}
			return(!aFlag.HasValue || aFlag.Value);
		}

		// Check wheter given sequence is applicable.
		// Param 1: sequence.
		// Return: applicable flag.
		public bool IsSequenceApplicable(XElement theSequence) {
			try {
				return(Study.IsSequenceApplicable(theSequence));
			}
			catch (Exception e) {
				throw(new GarbeLor("Get applicable flag of screenplay sequence failed.", e));
			}
		}
		// Kann das Definitionsdokument (theFilePath) angewendet werden?
		// Param 1: Dateiname.
		// Return: Ergebnis der Prüfung.
		protected static bool IsDefinitionFileApplicable(string theFilePath) {
			return(new FileInfo(theFilePath).Exists);
		}

		// Set given sequence to error.
		// Param 1: zu fehlerhafter Sequenz Konvertierende Sequenz.
		// Param 2: Fehlermeldung.
		protected static void SetSequenceToError(XElement theSequence, string theError) {
			// The Status attribute is only added once; an existing Status value is left unchanged
			// while further errors are appended.
			if (theSequence.Attribute("Status") == null) theSequence.Add(new XAttribute("Status", "Error"));
			if (theSequence.Element("Errors") == null) theSequence.Add(new XElement("Errors"));
			theSequence.Element("Errors").Add(new XElement("Error", theError));
		}

		// Ermittelt das XML-Schema, das den vgegebenen Dateinamen enthält (theXsdFilePath).
		// Param 1: XSD-Dateiname.
		// Return: XML-Schema
		protected static XmlSchemaSet GetSchemaSet(string theXsdFilePath) {
			try {
				XmlSchemaSet aXmlSchemaSet = new XmlSchemaSet();
				aXmlSchemaSet.Add(null, theXsdFilePath);
				return(aXmlSchemaSet);
			}
			catch (Exception e) {
				throw(new GarbeLor(string.Format("Get screenplay XML schema '{0}' failed.", new FileInfo(theXsdFilePath).FullName), e));
			}
		}
		
		// Erstellt den Abschnitt mit Drehbuchinformationsangaben.
		// Param 1: Elementname des Abschnitts.
		// Return: Abschnitt.
		public XElement GetRemarksInformation(string theElementName) {
			XElement aElement = new XElement(theElementName);
			aElement.Add(new XElement("FilesDirectoryPath", FilesDirectoryPath));
			aElement.Add(new XElement("DataFilePath", DataFilePath));
			aElement.Add(new XElement("DataFileName", DataFileName));
			aElement.Add(new XElement("InformationFilePath", InformationFilePath));
			aElement.Add(new XElement("InformationFileName", InformationFileName));
			return(aElement);
		}

		// Fügt Informationen zum Drehbuch in zusammengefügtes XML-Dokument mit Drehbuchinformationen ein.
		// Param 1: XML-Dokument.
		// Param 2: Name des zu ersetzenden Abschnitts.
		// Return: Um Informationen erweitertes XML-Dokument.
		public XElement AddRemarksToXamlData (XElement theScreenplayXamlData, string theElementName) {
			try {
				// Single requires exactly one Section with this Name; none or several throw and
				// are wrapped.
				XElement aRemarksElement = theScreenplayXamlData.Descendants(XamlEngine.WpfNamespace + "Section").Where(aSection => aSection.Attribute("Name") != null && aSection.Attribute("Name").Value == theElementName).Single();
				XElement aRemarksDocument = XhtmlDocumentXamlEngine.GetDocumentXamlElement(InformationFilePath);
				// Image sources must be made absolute before the section is moved into the display
				// document, since relative paths refer to the screenplay directory.
				EnableRemarksImages(aRemarksDocument, FilesDirectoryPath);
				AddRemarksToXamlData(aRemarksElement, aRemarksDocument);
				return(theScreenplayXamlData);
			}
			catch (Exception e) {
				throw(new GarbeLor(string.Format("Add sceenplay remarks failed."), e));
			}
		}

		// Entfernt den Abschnitt mit Drehbuchinformationen samt vorangehendem Knoten aus dem XML-Dokument.
		// Param 1: XML-Dokument.
		// Param 2: Name des zu entfernenden Abschnitts.
		// Return: Um Informationen reduziertes XML-Dokument.
		public XElement RemoveRemarksFromXamlData(XElement theScreenplayXamlData, string theElementName) {
			try {
				XElement aRemarksElement = theScreenplayXamlData.Descendants(XamlEngine.WpfNamespace + "Section").Where(aSection => aSection.Attribute("Name") != null && aSection.Attribute("Name").Value == theElementName).Single();
				// The node right before the remarks section is removed with it; if there is none,
				// PreviousNode is null and the call throws.
				aRemarksElement.PreviousNode.Remove();
				aRemarksElement.Remove();
				return(theScreenplayXamlData);
			}
			catch (Exception e) {
				throw(new GarbeLor(string.Format("Add sceenplay remarks failed."), e));
			}
		}

		// Return a screenplay sequence element with given screenplay sequence index.
		// Param 1: sceenplay sequence index.
		// Return: screenplay sequence element.
		public XElement GetSequence(int theIndex) {
			try {
				return(mySequences[theIndex]);
			}
			catch (Exception e) {
				throw(new GarbeLor(string.Format("Get sceenplay sequence with index {0}'D failed.", theIndex.ToString()), e));
			}
		}

		// Add new screenplay sequence element to the end of given document data.
		// Param 1: screenplay sequence element to add.
		// Return: added screenplay sequence element.
		public XElement AddSequence(XElement theSequence) {
			try {
				if (mySequences == null) mySequences = new List<XElement>();
				mySequences.Add(theSequence);
				return(theSequence);
			}
			catch (Exception e) {
				throw(new GarbeLor(string.Format("Add sceenplay sequence '{0}' failed.", theSequence.ToString()), e));
			}
		}

		// Replace screenplay sequence element with given screenplay sequence index by given new screenplay sequence element.
		// Param 1: screenplay sequence index.
		// Param 2: new screenplay sequence element.
		// Return: new screenplay sequence element.
		public XElement ReplaceSequence(int theIndex, XElement theNewSequence) {
			try {
				mySequences[theIndex] = theNewSequence;
				return(theNewSequence);
			}
			catch (Exception e) {
				throw(new GarbeLor(string.Format("Replace sceenplay sequence with index {0}'D by '{1}' failed.", theIndex.ToString(), theNewSequence.ToString()), e));
			}
		}

		// Remove given screenplay sequence from given document data.
		// Param 1: index of sequence to remove.
		public void RemoveSequence(int theIndex) {
			try {
				// The upper check allows Count itself, which then fails in RemoveAt and is wrapped
				// like any other error.
				if (theIndex < 0 || theIndex > mySequences.Count) throw(new ArgumentOutOfRangeException("theIndex"));
				mySequences.RemoveAt(theIndex);
			}
			catch (Exception e) {
				throw(new GarbeLor(string.Format("Remove sceenplay sequence {0}'D failed.", theIndex.ToString()), e));
			}
		}

		// Toggles element on given both indicies.
		// Param 1: 1st index.
		// Param 2: 2nd index.
		// Return: new arranged screenplay sequence.
		public IEnumerable<XElement> ToggleSequences(int theIndexA, int theIndexB) {
			try {
				if (theIndexA < 0 || theIndexA > mySequences.Count - 1) throw(new ArgumentOutOfRangeException("theIndexA"));
				if (theIndexB < 0 || theIndexB > mySequences.Count - 1) throw(new ArgumentOutOfRangeException("theIndexB"));
				// Equal indices leave the list untouched.
				if (theIndexA == theIndexB) return(mySequences);
				XElement aValueB = mySequences[theIndexB];
				mySequences[theIndexB] = mySequences[theIndexA];
				mySequences[theIndexA] = aValueB;
				return(mySequences);
			}
			catch (Exception e) {
				throw(new GarbeLor(string.Format("To toggle sceenplay sequence {0}'D <-> {1}'D failed.", theIndexA.ToString(), theIndexB.ToString()), e));
			}
		}

		// Create subcategory stressfactor for the previously defined sequence elements.
		// Param 1: Sequence element.
		// Param 2: Titles of the stressfactors to create.
		public static void CreateStressFactors(XElement theSequence, string[] theStressFactorTitles) {
			XElement aStressFactorsElement = new XElement("StressFactors");
			foreach(string aStressFactorTitle in theStressFactorTitles) {
				aStressFactorsElement.Add(new XElement("StressFactor", aStressFactorTitle));
			}
			theSequence.Add(aStressFactorsElement);
		}

		// Create display data vor stressfactors.
		// Param 1: Sequence element from which the display data vor stressfactors are to create.
		// Return: Display data element for stressfactors.
		public static XElement CreateStressFactorsDescription(XElement theSequence) {
			XElement aDescriptionElement = new XElement("List");
			if (theSequence.Element("StressFactors") != null) {
				foreach(XElement aElement in theSequence.Element("StressFactors").Elements("StressFactor")) {
					aDescriptionElement.Add(new XElement("Item", new XAttribute("Id", "Stressfactor"), aElement.Value));
				}
			}
			else {
				// "keine" marks the absence of stress factors; GetStressFactorsTitles turns it
				// back into null.
				aDescriptionElement.Add(new XElement("Item", new XAttribute("Id", "Stressfactor"), "keine"));
			}
			return(aDescriptionElement);
		}

		// Liefert den Studientitel aus der vgegebenen Sequenz.
		// Param 1: Sequenz.
		// Return: Studientitel.
		public static string GetStudyTitle(XElement theSequenceDescription) {
			// Throws if no "StoryBook" item exists or if any Item lacks an Id attribute.
			return(theSequenceDescription.Descendants("Item").Where(aItem => aItem.Attribute("Id").Value == "StoryBook").Select(aItem => aItem).First().Value);
		}
		
		// Liefert den Studienort aus der vgegebenen Sequenz.
		// Param 1: Sequenz.
		// Return: Studienort.
		public static string GetLocationTitle(XElement theSequenceDescription) {
			return(theSequenceDescription.Descendants("Item").Where(aItem => aItem.Attribute("Id").Value == "Location").Select(aItem => aItem).First().Value);
		}

		// Liefert die Studien-Lateralitätsbezeichnung aus der vgegebenen Sequenz.
		// Param 1: Sequenz.
		// Return: Studien-Lateralitätsbezeichnung.
		public static string GetLateralityTitle(XElement theSequenceDescription) {
			// Falls back to the provider's default laterality when the description has no
			// Laterality item.
			if (theSequenceDescription.Descendants("Item").Where(aItem => aItem.Attribute("Id").Value == "Laterality").Count() == 0) return(MedicalRecordProvider.Instance.DefaultLaterality);
			return(theSequenceDescription.Descendants("Item").Where(aItem => aItem.Attribute("Id").Value == "Laterality").Select(aItem => aItem).First().Value);
		}
		
		// Liefert die Stress-Faktorenbezeichnungen aus der vgegebenen Sequenz.
		// Param 1: Sequenz.
		// Return: Stress-Faktorenbezeichnungen.
		public static string[] GetStressFactorsTitles(XElement theSequenceDescription) {
			var aFactors = theSequenceDescription.Descendants("Item").Where(aItem => aItem.Attribute("Id").Value == "Stressfactor").Select(aItem => aItem.Value).ToArray();
			// Throws when the description holds no Stressfactor item at all, because the first
			// entry is read unconditionally.
			if (aFactors[0] == "keine") return (null);
			return(aFactors);
		}
		
		// Liefert den Inhalt des Drehbuches.
		// Return: Inhalt des Drehbuches.
		protected XElement GetSequences() {
			if (mySequences == null) return(null);
			if (mySequences.Count == 0) return(null);
			XElement aSequences = new XElement("Sequences");
			foreach(XElement aSequence in mySequences) {
				// Sequences still attached to a parent are copied by Add, so the stored elements
				// stay in the list unchanged.
				aSequences.Add(aSequence);
			}
			return(aSequences);
		}
		
		// Ermmglicht das Andzeigen von Bildern in Drehbuchinformationen.
		// Param 1: XML-Dokument mit den Informationen.
		// Param 2: Dateiverzeichnis fürdie zu ladenden Dateien.
		private void EnableRemarksImages(XElement theRemarksDocument, string theFilesDirectoryPath) {
			foreach(XElement aImageElement in theRemarksDocument.Descendants(XamlEngine.WpfNamespace + "Image")) {
				// The source is prefixed with the directory and a backslash, e.g. "pic.png" in
				// "C:\\Ex" becomes "C:\\Ex\\pic.png"; an Image without Source throws.
				aImageElement.Attribute("Source").Value = string.Format("{0}\\{1}", theFilesDirectoryPath, aImageElement.Attribute("Source").Value);
			}
		}

		// Fügt Informationen zum Drehbuch in zusammengefügtes XML-Dokument mit Drehbuchinformationen ein.
		// Param 1: XML-Remarks-Element.
		// Param 2: Informationsdokument.
		private void AddRemarksToXamlData (XElement theRemarksElement, XElement theRemarksDocument) {
			XElement aSectionElement = theRemarksDocument.Element(XamlEngine.WpfNamespace + "Section");
			// The first node of the information section is dropped before the section replaces the
			// placeholder; an empty section throws here.
			aSectionElement.FirstNode.Remove();
			// The placeholder section is replaced in place, so its position in the document is
			// kept.
			theRemarksElement.ReplaceWith(aSectionElement);
		}
		
		#endregion methods
	}
}
