using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Singleton over the information manager XML. Lookups select Item elements by their Type
    /// attribute plus their Title or Id attribute, and wrap every failure in GarbeLor.
    /// </summary>
    class InformationProvider
    {
        #region Singleton class part and Constructor

        // Hold an instance of the class used to control access to its own constructor
        private static InformationProvider myInstance;
        // Hold this information manager's data 
        private XElement myData = null;
        // Hold the path of this information manager's data file
        private readonly String myDataFilePath = @"Data\InformationManager\InformationManager.xml";
        // Hold the instance of the Positions Manager-XAML-Engine
        private PositionXamlEngine myPositionsManagerEngine = null;

        private InformationProvider()
        {
            LoadData();
        } // InformationProvider

        // Return the single instance of the class
        public static InformationProvider Instance
        {
            get
            {
                // If loading throws, myInstance stays null, so the next access tries loading
                // again.
                if (myInstance == null) myInstance = new InformationProvider();
                return myInstance;

            } // get

        } // Instance

        #endregion

        #region Public Properties

        // Get the list-titles
        public ObservableCollection<String> ListTitles
        {
            // Each get builds a new collection from the loaded data, so a binding sees a snapshot
            // and not live changes.
            get
            {
                return GetTitles("List");

            } // get

        } // ListTitles

        // Get the form-titles
        public ObservableCollection<String> TableTitles
        {
            get
            {
                return GetTitles("Table");

            } // get

        } // TableTitles

        // Get the grid-titles
        public ObservableCollection<String> ViewTitles
        {
            get
            {
                return GetTitles("View");

            } // get

        } // ViewTitles

        // Get the list-titles displayed by this manager
        public ObservableCollection<String> ListManagerTitles
        {
            get
            {
                return GetManagerTitles("List");

            } // get

        } // ListManagerTitles

        // Get the form-titles displayed by this manager
        public ObservableCollection<String> TableManagerTitles
        {
            get
            {
                return GetManagerTitles("Table");

            } // get

        } // TableManagerTitles

        // Get the grid-titles displayed by this manager
        public ObservableCollection<String> ViewManagerTitles
        {
            get
            {
                return GetManagerTitles("View");

            } // get

        } // ViewManagerTitles

        #endregion

        #region Public Methods

        // Get a information item by type and title
        public XElement GetInformationItemByTitle(String theType, String theTitle)
        {
            XElement informationItem;

            try
            {
                // Items of the requested Type must have a Title attribute. Single throws when
                // there is no match or more than one.
                informationItem = myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Title").Value == theTitle).Single();
            } // try

            catch (Exception e)
            {
                throw new GarbeLor(String.Format("Get Information Item by Type '{0}' and Title '{1}' failed.", theType, theTitle), e);
            } // catch

            return informationItem;

        } // GetInformationItemByTitle

        // Get the body of a information manager item
        public XElement GetInformationDataByTitle(String theType, String theTitle)
        {
            String informationManagerdataProvider;
            XElement informationData;

            // The matching item must have a DataProvider attribute, whose value picks the loader
            // in LoadInformationData.
            try
            {
                // Get the correct instance of the information manager's data provider
                informationManagerdataProvider = myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Title").Value == theTitle).Single().Attribute("DataProvider").Value;

                // Load the specified data provider
                informationData = LoadInformationData(informationManagerdataProvider);
            } // try

            catch (Exception e)
            {
                throw new GarbeLor(String.Format("Get Information Data by Type '{0}' and Title '{1}' failed.", theType, theTitle), e);
            } // catch

            return informationData;

        } // GetInformationDataByTitle

        // Get the body of a information manager item
        public XElement GetInformationDataById(String theType, String theId)
        {
            String informationManagerdataProvider;
            XElement informationData;

            // Unlike Title, the Id attribute is optional and items without it are skipped.
            try
            {
                // Get the correct instance of the information manager's data provider
                informationManagerdataProvider = myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Id") != null && aItem.Attribute("Id").Value == theId).Single().Attribute("DataProvider").Value;

                // Load the specified data provider
                informationData = LoadInformationData(informationManagerdataProvider);
            } // try

            catch (Exception e)
            {
                throw new GarbeLor(String.Format("Get Information Data by Type '{0}' and Id '{1}' failed.", theType, theId), e);
            } // catch

            return informationData;
        } // GetInformationDataById

        // Get the body of a information manager item
        public XElement GetInformationItemDataById(String theType, String theId, String theItemTitle)
        {
            XElement informationData;

            try
            {
                // This dispatches on the Id, and each branch matches the item title against a
                // different key. Bibliography uses DisplayTitle, Illustrations and most
                // supplements use the Title attribute, and Infections, Parasite and Poisoning use
                // the Name child element. Single throws on zero or several matches.
                if (theId == "Bibliography")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = GetInformationDataById(theType, theId).Elements().Where(aItem => aItem.Attribute("DisplayTitle").Value == theItemTitle).Single();

                    return informationData;

                } // if
                if (theId == "Illustrations")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = ReformatDataBySettingImagesRootDirectory(GetInformationDataById(theType, theId).Elements().Where(aItem => aItem.Attribute("Title").Value == theItemTitle).Single());

                    return informationData;

                } // if          
                // The key is LastName, a hyphen, then FirstName. For example, LastName "A" and
                // FirstName "B" match the title "A-B".
                if (theId == "Organization-Trainers")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = GetInformationDataById(theType, "Organization-Trainers").Elements().Where(aItem => aItem.Element("LastName").Value + "-" + aItem.Element("FirstName").Value == theItemTitle).Single();

                    return informationData;

                } // if
                // Only the List type is handled here; any other type with this Id reaches the
                // final throw.
                if (theId == "Positions" && theType == "List")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = GetPositionsListItemData(theItemTitle);

                    return informationData;

                } // if
                // The whole data set is returned and theItemTitle is ignored.
                if (theId.StartsWith("SanTrainingPlan-"))
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = GetInformationDataById(theType, theId);

                    return informationData;

                } // if
                // The manager item lookup already required exactly one match inside
                // GetInformationDataById, so First finds that same item.
                if (theId == "Supplement-Abbreviations")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = ReformatSupplementItemDataTitleBased(GetInformationDataById(theType, theId).Elements().Where(aItem => aItem.Attribute("Title").Value == theItemTitle).Single(), "Abbreviation", myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Id") != null && aItem.Attribute("Id").Value == theId).First().Attribute("ItemTitle").Value);

                    return informationData;

                } // if
                // Fracture entries are reformatted first and then enriched with position drawings
                // and the Garralio-man.
                if (theId == "Supplement-Fractures")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = SetFractureGraphics(ReformatSupplementItemDataTitleBased(GetInformationDataById(theType, theId).Elements().Where(aItem => aItem.Attribute("Title").Value == theItemTitle).Single(), "Fracture", myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Id") != null && aItem.Attribute("Id").Value == theId).Single().Attribute("ItemTitle").Value));

                    return informationData;

                } // if
                if (theId == "Supplement-Glossary")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = ReformatSupplementItemDataTitleBased(GetInformationDataById(theType, theId).Elements().Where(aItem => aItem.Attribute("Title").Value == theItemTitle).Single(), "Entry", myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Id") != null && aItem.Attribute("Id").Value == theId).Single().Attribute("ItemTitle").Value);

                    return informationData;

                } // if
                if (theId == "Supplement-Infections")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = ReformatSupplementItemDataNameBased(GetInformationDataById(theType, theId).Elements().Where(aItem => aItem.Element("Name").Value == theItemTitle).Single(), "Infection", myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Id") != null && aItem.Attribute("Id").Value == theId).Single().Attribute("ItemTitle").Value);

                    return informationData;

                } // if
                if (theId == "Supplement-Notes")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = ReformatSupplementItemDataTitleBased(GetInformationDataById(theType, theId).Elements().Where(aItem => aItem.Attribute("Title").Value == theItemTitle).Single(), "Note", myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Id") != null && aItem.Attribute("Id").Value == theId).Single().Attribute("ItemTitle").Value);

                    return informationData;

                } // if
                if (theId == "Supplement-Parasite")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = ReformatSupplementItemDataNameBased(GetInformationDataById(theType, theId).Elements().Where(aItem => aItem.Element("Name").Value == theItemTitle).Single(), "Parasite", myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Id") != null && aItem.Attribute("Id").Value == theId).Single().Attribute("ItemTitle").Value);

                    return informationData;

                } // if
                if (theId == "Supplement-Poisoning")
                {
                    // Get the correct instance of the information manager's data provider
                    informationData = ReformatSupplementItemDataNameBased(GetInformationDataById(theType, theId).Elements().Where(aItem => aItem.Element("Name").Value == theItemTitle).Single(), "Intoxication", myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Id") != null && aItem.Attribute("Id").Value == theId).Single().Attribute("ItemTitle").Value);

                    return informationData;

                } // if
                // An unrecognised Id lands here and is wrapped by the catch below, so callers
                // always see GarbeLor.
                throw new ArgumentOutOfRangeException();
            } // try

            catch (Exception e)
            {
                throw new GarbeLor(String.Format("Get Information Item Data by Type '{0}', Id '{1}' and Item Title '{2}' failed.", theType, theId, theItemTitle), e);
            } // catch

        } // GetInformationItemDataById

        // Get the relevant List XSLT file info by type and title
        public FileInfo GetListXsltFileInfoByTitle(String theType, String theTitle)
        {
            FileInfo informationData;

            try
            {
                // FileInfo does not require the file to exist, so a wrong path only fails when the
                // file is used.
                informationData = new FileInfo(myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Title").Value == theTitle).Single().Attribute("ListXsltFilePath").Value);
            } // try

            catch (Exception e)
            {
                throw new GarbeLor(String.Format("Get List XSLT FileInfo by Type '{0}' and Title '{1}' failed.", theType, theTitle), e);
            } // catch

            return informationData;

        } // GetListXsltFileInfoByTitle

        // Get the relevant Item XSLT file by type and id
        public FileInfo GetItemXsltFileInfoById(String theType, String theId)
        {
            FileInfo informationData;

            try
            {
                // The matching item must have an ItemXsltFilePath attribute.
                informationData = new FileInfo(myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && aItem.Attribute("Id") != null && aItem.Attribute("Id").Value == theId).Single().Attribute("ItemXsltFilePath").Value);
            } // try

            catch (Exception e)
            {
                throw new GarbeLor(String.Format("Get Item XSLT FileInfo by Type '{0}' and Id '{1}' failed.", theType, theId), e);
            } // catch

            return informationData;

        } // GetItemXsltFileInfoById

        #endregion

        #region Private Methods

        // Load this information manager data file
        private void LoadData()
        {
            try
            {
                // The relative path is resolved against the current directory, not the
                // executable's folder.
                myData = XElement.Load(myDataFilePath);
            } // try

            catch (Exception e)
            {
                throw new GarbeLor(String.Format("Load Information Manager data file '{0}' failed.", myDataFilePath), e);
            } // catch

        } // LoadData

        // Load the specified information data
        private XElement LoadInformationData(String theDataProvider)
        {
            // Singleton providers are read through their Instance, while the others are created
            // anew on every call.
            if(theDataProvider == "BibliographyProvider")
                return BibliographyProvider.Instance.BibliographyData;

            if (theDataProvider == "DocumentsImagesDataProvider")
                return new DocumentsImagesDataProvider().CreateDocumentsImagesData();

            if (theDataProvider == "DocumentTitleConformityProvider")
                return new DocumentTitleConformityProvider().DocumentTitleConformityData;

            if (theDataProvider == "GuidanceSystemStripsProvider")
                return new GuidanceSystemStripsProvider().GuidanceSystemStripsData;

            if (theDataProvider == "IllustrationsProvider")
                return IllustrationsProvider.Instance.IllustrationsData;

            if (theDataProvider == "MedicalRecordProvider::DataStudysData")
                return MedicalRecordProvider.Instance.DataStudysData;

            if (theDataProvider == "MedicalRecordProvider::EmergencysData")
                return MedicalRecordProvider.Instance.EmergencysData;

            if (theDataProvider == "MedicalRecordProvider::LocationsData")
                return MedicalRecordProvider.Instance.LocationsData;

            if (theDataProvider == "MedicalRecordProvider::StudysData")
                return MedicalRecordProvider.Instance.StudysData;

            if (theDataProvider == "NewsCuttingProvider::NewsCuttingsTitlesData")
                return NewsCuttingProvider.Instance.NewsCuttingsTitlesData;

            if (theDataProvider == "OpenDocumentReferencesProvider")
                return new OpenDocumentReferencesProvider().OpenDocumentReferencesData;

            if (theDataProvider == "PositionProvider")
                return PositionProvider.Instance.PositionsData;

            if (theDataProvider == "ProcedureProvider::ProcedureDevelopmentDocuments")
                return ProcedureProvider.Instance.ProceduresProceduresDevelopementData;

            if (theDataProvider == "ProcedureProvider::ProcedureReleaseDocuments")
                return ProcedureProvider.Instance.ProceduresProceduresReleaseData;

            if (theDataProvider == "StressFactorsProvider")
                return StressFactorsProvider.Instance.StressFactorsData;

            // Only the part between the first and second "::" is passed on. For example,
            // "SupplementProvider::Set" passes "Set", and anything after a further "::" is
            // dropped. A value with nothing after the prefix yields an empty name.
            if (theDataProvider.StartsWith("SupplementProvider::"))
                return SupplementProvider.Instance.GetSupplementSetData(theDataProvider.Split(new String[] { "::" }, StringSplitOptions.None)[1]);

            if (theDataProvider.StartsWith("XhtmlDocumentProvider::"))
                return XhtmlDocumentProvider.GetDocument(theDataProvider.Split(new String[] { "::" }, StringSplitOptions.None)[1]);

            // A relative path here is resolved against the process's current directory.
            if (theDataProvider.StartsWith("XmlDocumentProvider::"))
                return XElement.Load(theDataProvider.Split(new String[] { "::" }, StringSplitOptions.None)[1]);

            // Provider names must match exactly and are case-sensitive; callers wrap this
            // exception in GarbeLor.
            throw new ArgumentOutOfRangeException("theDataProvider.", String.Format("The Data Provider '{0}' is not supported -", theDataProvider));
        } // LoadInformationData

        // Get the titles of all information manager items of given type
        private ObservableCollection<String> GetTitles(String theType)
        {
            var titles = new ObservableCollection<String>();

            // Every Item must have a Type attribute, otherwise the query throws. The sort uses the
            // default string comparer, which is culture-sensitive.
            foreach (var title in myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType).Attributes("Title").OrderBy(aTitle => aTitle.Value).Select(aTitle => aTitle.Value))
            {
                titles.Add(title);

            } // foreach

            return titles;

        } // GetTitles

        // Get the titles of all information manager items of given type dosplayed by this manager
        private ObservableCollection<String> GetManagerTitles(String theType)
        {
            var titles = new ObservableCollection<String>();

            // Items without an Authorisation attribute are shown. Items whose attribute equals the
            // compared value exactly (case-sensitive) are hidden.
            foreach (var title in myData.Elements("Item").Where(aItem => aItem.Attribute("Type").Value == theType && (aItem.Attribute("Authorisation") == null || aItem.Attribute("Authorisation").Value != "Adminstrator")).Attributes("Title").OrderBy(aTitle => aTitle.Value).Select(aTitle => aTitle.Value))
            {
                titles.Add(title);

            } // foreach

            return titles;

        } // GetManagerTitles

        // Reformat supplement data
        private XElement ReformatSupplementItemDataNameBased(XElement theItemData, String theSupplementType, String theItemTitle)
        {
            // Add a title, if there isn't one
            if (theItemData.Attribute("Title") == null) theItemData.Add(new XAttribute("Title", theItemData.Element("Name").Value));

            // Reformat this supplement item data
            return ReformatSupplementItemData(theItemData, theSupplementType, theItemTitle);

        } // ReformatSupplementItemDataNameBased

        // Reformat supplement data
        private XElement ReformatSupplementItemDataTitleBased(XElement theItemData, String theSupplementType, String theItemTitle)
        {
            return ReformatSupplementItemData(theItemData, theSupplementType, theItemTitle);

        } // ReformatSupplementItemDataTitleBased

        // Reformat supplement data
        private XElement ReformatSupplementItemData(XElement theItemData, String theSupplementType, String theItemTitle)
        {
            // The entry must carry a Title attribute; the name-based path adds one from Name
            // before it gets here. Only child elements are copied, so the entry's other attributes
            // are dropped. Example: with ItemTitle "Glossary" and entry Title "Abscess", the
            // Remark title is "Glossary: Abscess".
            XElement information = new XElement("Remark", 
                new XAttribute("Type", theSupplementType),
                new XAttribute("Title", String.Format("{0}: {1}", theItemTitle, theItemData.Attribute("Title").Value)));
            // Add the elements
            information.Add(theItemData.Elements());
            return information;

        } // ReformatSupplementItemData

        // Reformat data by setting images root directory
        private XElement ReformatDataBySettingImagesRootDirectory(XElement theItemData)
        {
            // Reformat 
            XElement image = new XElement(theItemData);

            // This works on a copy, so the source element keeps its relative FilePath. If the
            // source were changed and handed out again, the root would be prefixed twice. Both
            // attributes use the original relative path. Example: with root "C:\Img" and FilePath
            // "a\b.png", DisplayPath is "<image-root-directory>\a\b.png" and FilePath becomes
            // "C:\Img\a\b.png".
            image.Add(new XAttribute("DisplayPath", String.Format(@"<image-root-directory>\{0}", theItemData.Attribute("FilePath").Value)));
            image.Attribute("FilePath").Value = String.Format(@"{0}\{1}", PathProvider.Instance.ImagesRootDirectoryPath, theItemData.Attribute("FilePath").Value);

            // Return
            return image;

        } // ReformatDataBySettingImagesRootDirectory

        // Get the data of a list item of viewer type 'Positions'
        private XElement GetPositionsListItemData(String theItemTitle)
        {
            // Get the positions drawing specification
            XElement information = new XElement(PositionProvider.Instance.GetDrawingSpecification(theItemTitle));

            // The specification was copied above, so the provider's element is not changed. Adding
            // a Title attribute throws if the specification already has one. Example:
            // "Praxisanleitung Schocklage herstellen" becomes "Lagerung Schocklage".
            information.Add(new XAttribute("Title", theItemTitle.Replace("Praxisanleitung", "Lagerung").Replace(" herstellen", "")));

            // Instantiate the Positions Manager-XAML-Engine if it's not already instantiated
            if (myPositionsManagerEngine == null) myPositionsManagerEngine = new PositionXamlEngine();

            // Get the Canvas and add it to the information
            information.Add(new XElement("XamlUiElement", myPositionsManagerEngine.GetCanvas(theItemTitle)));

            // Get the Qualifications and add it to the information
            XElement qualifications = new XElement("Qualifications");
            // The drawing specification must contain a Qualifications element, or this throws.
            // Each QualificationId text becomes a QualificationTitle element that keeps the id as
            // its Id attribute.
            foreach (String id in information.Element("Qualifications").Elements("QualificationId").Select(aId => aId.Value))
            {
                qualifications.Add(new XElement("QualificationTitle", new XAttribute("Id", id), QualificationProvider.Instance.GetQualificationTitle(id)));
            } // foreach
            // The replacement must happen after the loop, because the loop lazily reads the old
            // Qualifications element. Replacing the whole element drops any children other than
            // QualificationId.
            information.Element("Qualifications").ReplaceWith(qualifications);

            return information;

        } // GetPositionsListItemData

        // Set fracture graphics
        private XElement SetFractureGraphics(XElement theFractureData)
        {
            // Positions are rewritten before the Garralio-man engine reads the data, so it
            // receives the rewritten Position elements. The element passed in is changed in place
            // and returned.
            SetFracturePositions(theFractureData);
            SetFractureGarralioMan(theFractureData);

            // Return the enriched data incl. the Garralio-man
            return theFractureData;

        } // SetFractureGraphics

        // Replace the positions
        private void SetFracturePositions(XElement theFractureData)
        {
            // Get the positions contained in the manoeuvres
            foreach (var positionElement in theFractureData.Descendants("Position"))
            {
                // Get the qualification Attribute and the title
                String qualificationId = positionElement.Attribute("QualificationId") == null ? "San" : positionElement.Attribute("QualificationId").Value;
                // The text is read before RemoveAll clears the element, and it is the key for the
                // position lookup. If there is no QualificationId attribute, the drawing uses
                // "San".
                String positionTitle = positionElement.Value;
                // Get the position
                XElement position = PositionProvider.Instance.GetPositionByTitle(positionTitle);

                // Replace the content
                positionElement.RemoveAll();
                positionElement.Add(new XElement("Title", position.Attribute("Title").Value));
                positionElement.Add(new XElement("Id", position.Attribute("Id").Value));
                // Adding an element that already has a parent clones it, so the position data
                // keeps its Size. Only the first Drawing/Figure is used, and every level must
                // exist.
                positionElement.Add(position.Element("Drawings").Element("Drawing").Element("Figure").Element("Size"));

                // Add the drawing
                positionElement.Add(new PositionXamlEngine().GetDrawing(positionElement.Element("Title").Value, qualificationId));

            } // foreach

        } // SetFracturePositions

        // Set the Garralio-man
        private void SetFractureGarralioMan(XElement theFractureData)
        {
            // AddFirst puts the Garralio-man ahead of all existing children.
            theFractureData.AddFirst(new XElement("GarralioMan", new GarralioManXamlEngine().GetFractureGarralioMan(theFractureData)));

        } // SetFractureGarralioMan

        #endregion

    } // class InformationProvider

} // TorneNex.SymeLix
