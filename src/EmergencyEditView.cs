/*
 * Builds a WPF edit form for one emergency record held as XML, then turns the edited form back
 * into a new XML record. A constructor loads or creates the source element, and GetEditView
 * appends one Grid per data block under section headers. Most Get...Text helpers return an empty
 * string or array when an element on their path is missing. GetEmergency later walks the list
 * items and sends each Grid, by the text of its first child, to an Update... method that writes
 * into a fresh skeleton; FinishMaterial then reorders or drops the Material section. Each Update
 * method reads row n's value from Children[2n] of its Grid.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// The list rows are built from myEmergency only in the constructors; after that, edits live in
    /// the UI until GetEmergency reads them back.
    /// </summary>
    public class EmergencyEditView: EditView {
        /// <summary>
        /// Source record, read only while the rows are built; GetEmergency never writes into it and
        /// assembles a new element from the form instead.
        /// </summary>
        private XElement myEmergency = null;

        /// <summary>
        /// Starts from the record returned by Emergency.CreateDefaultEmergency, builds the rows and
        /// then shows the list box as Content.
        /// </summary>
        public EmergencyEditView() {
            myEmergency = Emergency.CreateDefaultEmergency();
            GetEditView();
            Content = GetEditListBox();
        }
        public EmergencyEditView(string theEmergencyTitle) {
            // A title that starts with 'Notfallart--' and ends with '.xml' is treated as a file
            // name and loaded with the 'File' argument; any other text is looked up as an
            // emergency title. Example: 'Notfallart--x.xml' goes to GetEmergencyFromFile, while
            // 'x' goes to GetEmergency.
            myEmergency = Regex.IsMatch(theEmergencyTitle, @"^Notfallart--.*[.]xml$") ? MedicalRecordProvider.Instance.GetEmergencyFromFile(theEmergencyTitle, "File") : MedicalRecordProvider.Instance.GetEmergency(theEmergencyTitle);
            GetEditView();
            Content = GetEditListBox();
        }

        /// <summary>
        /// Rebuilds the record from the current list items, not from myEmergency. The five skeleton
        /// children exist up front because the Update methods add into them through Element(...)
        /// without null checks. Remark sections and identity attributes go straight onto the root.
        /// </summary>
        public XElement GetEmergency() {
            XElement result = new XElement("Notfallart", new XElement("SchluesselWoerter"), new XElement("Patient"), new XElement("Material"), new XElement("Befund"), new XElement("Massnahmen"));
            // Only Grids carry data; string and TextBlock items are skipped, and any other item
            // type matches no branch. Items are visited in list order, so repeated blocks such as
            // body parts come out in on-screen order.
            foreach(object item in GetEditListBox().Items) {
                if(item is string) continue;
                if(item is TextBlock) continue;
                if(item is Grid) UpdateEmergency(result, item as Grid);
            }
            // Runs after every Grid has been processed, because it moves and prunes the Material
            // children that the Update methods added.
            FinishMaterial(result);
            return result;
        }

        /// <summary>
        /// Adds the rows in a fixed order: identity, body parts, patient blocks, material, measures
        /// and remarks, each section closed by a delimiter row. The section headers here are
        /// display text only; GetEmergency dispatches on the Grid headers set inside the Get...Data
        /// methods, such as 'Bemerkungen' under the 'Hinweise' section.
        /// </summary>
        private void GetEditView() {
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Identifikation");
            AddEditViewDataRow(GetIdentityData());
            AddEditViewDelimiterRow();

            // Descendants finds KoerperTeil elements at any depth, in document order. The first
            // one gets a block that cannot be deleted; when there are none, an empty KoerperTeil
            // stands in, so one body-part block always shows. Example: three body parts give one
            // fixed block, two deletable blocks, then the add row.
            XElement[] bodyParts = myEmergency.Descendants("KoerperTeil").ToArray();
            AddEditViewGroupHeaderRow("Körperteile");
            AddEditViewDataRow(GetBodyPartData(myEmergency.Descendants("KoerperTeil").Any() ? bodyParts[0] : new XElement("KoerperTeil"), false));
            if(bodyParts.Count() > 1) AddBodyParts(bodyParts);
            // The add row sits after all body-part blocks. New blocks are inserted at its index,
            // so it stays last in the section.
            AddEditViewDataRow(GetNewBodyPartData());
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Patient");
            AddPatientData();
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Material");
            AddMaterialData();
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Maßnahmen");
            AddTreatmentData();
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Hinweise");
            AddRemarkData();
            AddEditViewDelimiterRow();
        }
        /// <summary>
        /// Dispatches on the header text at Children[0], which is the text passed to
        /// AddDataGridGroupHeaderRow in the matching Get...Data method. Changing a header string on
        /// only one side stops that block from being saved. A Grid whose header matches no text,
        /// such as the add row with 'neues Körperteil', adds nothing.
        /// </summary>
        private void UpdateEmergency(XElement aEmergency, Grid theItem) {
            if((theItem.Children[0] as TextBlock).Text == "Kenndaten") UpdateIdentityData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Körperteil") UpdateBodyPartData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "neuer Körperteil") Skip();
            if((theItem.Children[0] as TextBlock).Text == "Bewusstsein") UpdateConsciousnessData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Atmung") UpdateRespirationData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Kreislauf") UpdateCirculationData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Befund") UpdateFindingsData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Mime") UpdateActorData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Ausrüstung") UpdateEquipmentData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Requisiten") UpdateRequisiteData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Notfalldarstellung") UpdateMakeUpData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Notfalldarstellung") UpdateMakeUpData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Lagerung") UpdatePositionData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Hilfeleistungen") UpdateMedicalAidData(aEmergency, theItem);
            if((theItem.Children[0] as TextBlock).Text == "Bemerkungen") UpdateRemarkData(aEmergency, theItem);
        }
        /// <summary>
        /// Identity block: rows 1 to 4 are read back from Children 2, 4, 6 and 8 by
        /// UpdateIdentityData.
        /// </summary>
        private Grid GetIdentityData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Kenndaten");
            AddDataGridDataRow(result, 1, "Titel", new EmergencyTitleEditor(GetSingleLineTextValue(GetEmergencyTitleText())));
            AddDataGridDataRow(result, 2, "ID", new EmergencyIdEditor(GetSingleLineTextValue(GetEmergencyIdText())));
            AddDataGridDataRow(result, 3, "Fachgebiet", new FieldEditor(GetSingleLineTextValue(GetFieldText())));
            AddDataGridDataRow(result, 4, "Körperregion", new BodyRegionEditor(GetSingleLineTextValue(GetBodyRegionText())));
            return result;
        }
        /// <summary>
        /// The title comes from the Titel attribute and the ID row from the Name attribute of the
        /// root; a missing attribute shows as an empty field.
        /// </summary>
        private string GetEmergencyTitleText() {
            return myEmergency.Attribute("Titel") == null ? "" : myEmergency.Attribute("Titel").Value;
        }
        private string GetEmergencyIdText() {
            return myEmergency.Attribute("Name") == null ? "" : myEmergency.Attribute("Name").Value;
        }
        /// <summary>
        /// Reads the Code of the first Fachgebiet only. A known field id is shown as the title from
        /// EmergencyEnumerationListProvider; any other non-empty code is shown as it is stored.
        /// </summary>
        private string GetFieldText() {
            if(myEmergency.Element("SchluesselWoerter") == null) return "";
            if(myEmergency.Element("SchluesselWoerter").Element("Fachgebiete") == null) return "";
            if(myEmergency.Element("SchluesselWoerter").Element("Fachgebiete").Elements("Fachgebiet").Count() == 0) return "";
            if(myEmergency.Element("SchluesselWoerter").Element("Fachgebiete").Element("Fachgebiet").Attribute("Code") == null) return "";
            if(myEmergency.Element("SchluesselWoerter").Element("Fachgebiete").Element("Fachgebiet").Attribute("Code").Value == "") return "";
            if(!EmergencyEnumerationListProvider.Instance.IsFieldId(myEmergency.Element("SchluesselWoerter").Element("Fachgebiete").Element("Fachgebiet").Attribute("Code").Value)) return myEmergency.Element("SchluesselWoerter").Element("Fachgebiete").Element("Fachgebiet").Attribute("Code").Value;
            return EmergencyEnumerationListProvider.Instance.GetFieldTitle(myEmergency.Element("SchluesselWoerter").Element("Fachgebiete").Element("Fachgebiet").Attribute("Code").Value);
        }
        /// <summary>
        /// Reads the Code of the first KoerperRegion and shows it as stored, with no title lookup.
        /// </summary>
        private string GetBodyRegionText() {
            if(myEmergency.Element("SchluesselWoerter") == null) return "";
            if(myEmergency.Element("SchluesselWoerter").Element("KoerperRegionen") == null) return "";
            if(myEmergency.Element("SchluesselWoerter").Element("KoerperRegionen").Elements("KoerperRegion").Count() == 0) return "";
            return myEmergency.Element("SchluesselWoerter").Element("KoerperRegionen").Element("KoerperRegion").Attribute("Code").Value;
        }
        /// <summary>
        /// Writes Name from row 2 and Titel from row 1. The SchluesselWoerter children are created
        /// only for non-empty rows, so an empty field leaves no Fachgebiete or KoerperRegionen
        /// element. The field text passes through GetFieldCode, while the region text is stored as
        /// it is.
        /// </summary>
        private void UpdateIdentityData(XElement theRecord, Grid theItem) {
            if((theItem.Children[4] as TextBlock).Text != "") theRecord.Add(new XAttribute("Name", (theItem.Children[4] as TextBlock).Text));
            if((theItem.Children[2] as TextBlock).Text != "") theRecord.Add(new XAttribute("Titel", (theItem.Children[2] as TextBlock).Text));
            if((theItem.Children[6] as TextBlock).Text != "") theRecord.Element("SchluesselWoerter").Add(new XElement("Fachgebiete", new XElement("Fachgebiet", new XAttribute("Code", GetFieldCode((theItem.Children[6] as TextBlock).Text)))));
            if((theItem.Children[8] as TextBlock).Text != "") theRecord.Element("SchluesselWoerter").Add(new XElement("KoerperRegionen", new XElement("KoerperRegion", new XAttribute("Code", (theItem.Children[8] as TextBlock).Text))));
        }
        /// <summary>
        /// Keeps the text before the first ' - '. Example: 'A - B - C' gives 'A'. Text without the
        /// separator is returned whole, and empty input returns an empty string.
        /// </summary>
        private string GetFieldCode(string theFieldTitle) {
            string[] splittedFieldTitles = theFieldTitle.Split(new string[] { " - " }, StringSplitOptions.None);
            return splittedFieldTitles[0];
        }
        /// <summary>
        /// Starts at index 1 because GetEditView has already added the first body part as the fixed
        /// block; every later one is deletable.
        /// </summary>
        private void AddBodyParts(XElement[] theBodyParts) {
            for(int index = 1; index < theBodyParts.Length; index++) {
                AddEditViewDataRow(GetBodyPartData(theBodyParts[index], true));
            }
        }
        /// <summary>
        /// Body-part block with part, organs and defect in rows 1 to 3, read back from Children 2,
        /// 4 and 6 by UpdateBodyPartData. The flag chooses between a plain header and a clickable
        /// one that removes the block.
        /// </summary>
        private Grid GetBodyPartData(XElement theBodyPart, bool theIsDeleteabelFlag) {
            Grid result = GetDataGridTemplate();
            AddBodyPartGroupHeaderRow(result, theIsDeleteabelFlag);
            AddDataGridDataRow(result, 1, "Körperteil", new BodyPartEditor(GetSingleLineTextValue(GetBodyPartTitleText(theBodyPart))));
            AddDataGridDataRow(result, 2, "Organe", new OrgansEditor(GetListTextValue(GetBodyPartOrgansText(theBodyPart))));
            AddDataGridDataRow(result, 3, "Defekt", new DefectEditor(GetSingleLineTextValue(GetBodyPartDefectText(theBodyPart))));
            result.Margin = new Thickness(0d, 0d, 0d, 5d);
            return result;
        }
        /// <summary>
        /// Turns the stored Code into a display title through the provider; with no Code attribute
        /// the field stays empty.
        /// </summary>
        private string GetBodyPartTitleText(XElement theBodyPart) {
            return theBodyPart.Attribute("Code") == null ? "" : EmergencyEnumerationListProvider.Instance.GetBodyPartTitle(theBodyPart.Attribute("Code").Value);
        }
        /// <summary>
        /// One title for each Organ that has a Code. Organs without a Code are left out, so the
        /// list can be shorter than the number of Organ elements.
        /// </summary>
        private string[] GetBodyPartOrgansText(XElement theBodyPart) {
            if(theBodyPart.Elements("Organ").Count() == 0) return new string[0];
            IList<string> result = new List<string>();
            foreach(XElement organ in theBodyPart.Elements("Organ")) {
                if(organ.Attribute("Code") != null) result.Add(EmergencyEnumerationListProvider.Instance.GetOrganTitle(organ.Attribute("Code").Value));
            }
            return result.ToArray();
        }
        private string GetBodyPartDefectText(XElement theBodyPart) {
            return theBodyPart.Attribute("Defect") == null ? "" : theBodyPart.Attribute("Defect").Value;
        }
        /// <summary>
        /// Deletable headers get the click handler that removes their whole Grid from the list.
        /// </summary>
        private void AddBodyPartGroupHeaderRow(Grid theGrid, bool theIsDeleteabelFlag) {
            if(theIsDeleteabelFlag) {
                TextBlock deleteableBodyPartHeader = AddDataGridDeleteableGroupHeaderRow(theGrid, "Körperteil");
                deleteableBodyPartHeader.MouseLeftButtonUp += new MouseButtonEventHandler(DeleteableBodyPartHeader_MouseLeftButtonUp);
            } else {
                AddDataGridGroupHeaderRow(theGrid, "Körperteil");
            }
        }
        private Grid GetNewBodyPartData() {
            Grid result = GetDataGridTemplate();
            AddDataGridNewBodyPartHeaderRow(result);
            return result;
        }
        /// <summary>
        /// A one-row Grid whose only child is the add header, at row 0 across columns 1 and 2.
        /// Because that header is Children[0], UpdateEmergency finds no matching text and the row
        /// adds nothing to the record.
        /// </summary>
        protected void AddDataGridNewBodyPartHeaderRow(Grid theDataGrid) {
            theDataGrid.RowDefinitions.Add(GetAutoRowDefinition());
            TextBlock newBodyPartHeader = GetNewBodyPartHeader();
            Grid.SetColumn(newBodyPartHeader, 1);
            Grid.SetColumnSpan(newBodyPartHeader, 2);
            Grid.SetRow(newBodyPartHeader, 0);
            theDataGrid.Children.Add(newBodyPartHeader);
        }
        private TextBlock GetNewBodyPartHeader() {
            TextBlock result = new TextBlock();
            result.Text = "neues Körperteil";
            result.SetResourceReference(FrameworkElement.StyleProperty, "myNewHeaderTextStyle");
            result.ToolTip = string.Format("neuen Block 'Körperteil' einfügen");
            result.MouseLeftButtonUp += new MouseButtonEventHandler(NewBodyPartHeader_MouseLeftButtonUp);
            return result;
        }
        /// <summary>
        /// Walks from the header TextBlock to its Grid and from that Grid to the ListBox, which
        /// requires the Grid to be a direct ListBox item. Inserting at the add row's own index
        /// places the new block just above it. The placeholder KoerperTeil carries empty Code and
        /// Defect attributes.
        /// </summary>
        private void NewBodyPartHeader_MouseLeftButtonUp(object theSender, MouseButtonEventArgs e) {
            ListBox currentEditListBox = (((((theSender as TextBlock).Parent) as Grid).Parent) as ListBox);
            int index = currentEditListBox.Items.IndexOf((((theSender as TextBlock).Parent) as Grid));
            XElement bodyPart = new XElement("KoerperTeil", new XAttribute("Code", ""), new XAttribute("Defect", ""));
            currentEditListBox.Items.Insert(index, GetBodyPartData(bodyPart, true));
        }
        /// <summary>
        /// Uses the same parent walk as the add handler and removes the clicked block's Grid, so
        /// its values never reach GetEmergency.
        /// </summary>
        private void DeleteableBodyPartHeader_MouseLeftButtonUp(object theSender, MouseButtonEventArgs e) {
            ListBox currentEditListBox = (((((theSender as TextBlock).Parent) as Grid).Parent) as ListBox);
            int index = currentEditListBox.Items.IndexOf((((theSender as TextBlock).Parent) as Grid));
            currentEditListBox.Items.RemoveAt(index);
        }
        /// <summary>
        /// Turns the part title back into its id with GetBodyPartId and adds only non-empty values.
        /// KoerperTeile is created by the first body-part block and reused by later ones, so parts
        /// keep their list order. A block with every field empty still adds an empty KoerperTeil.
        /// </summary>
        private void UpdateBodyPartData(XElement theRecord, Grid theItem) {
            XElement bodyPart = new XElement("KoerperTeil");
            if((theItem.Children[2] as TextBlock).Text != "") bodyPart.Add(new XAttribute("Code", EmergencyEnumerationListProvider.Instance.GetBodyPartId((theItem.Children[2] as TextBlock).Text)));
            if((theItem.Children[4] as TextBlock).Text != "") UpdateOrganData(bodyPart, (theItem.Children[4] as TextBlock).Text);
            if((theItem.Children[6] as TextBlock).Text != "") bodyPart.Add(new XAttribute("Defect", (theItem.Children[6] as TextBlock).Text));
            if(theRecord.Element("SchluesselWoerter").Element("KoerperTeile") == null) theRecord.Element("SchluesselWoerter").Add(new XElement("KoerperTeile"));
            theRecord.Element("SchluesselWoerter").Element("KoerperTeile").Add(bodyPart);
        }
        /// <summary>
        /// Splits on Environment.NewLine, drops the first two characters of each line and looks up
        /// the organ id for the rest. Example: a two-line field adds two Organ elements in line
        /// order.
        /// </summary>
        private void UpdateOrganData(XElement theBodyPart, string theOrganTitles) {
            foreach(string title in theOrganTitles.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                theBodyPart.Add(new XElement("Organ", new XAttribute("Code", EmergencyEnumerationListProvider.Instance.GetOrganId(title.Substring(2)))));
            }
        }
        /// <summary>
        /// Patient blocks in on-screen order: consciousness, respiration, circulation, findings and
        /// actor.
        /// </summary>
        private void AddPatientData() {
            AddEditViewDataRow(GetConsciousnessData());
            AddEditViewDataRow(GetRespirationData());
            AddEditViewDataRow(GetCirculationData());
            AddEditViewDataRow(GetFindingsData());
            AddEditViewDataRow(GetActorData());
        }
        /// <summary>
        /// Rows 1 to 3 are read back from Children 2, 4 and 6 by UpdateConsciousnessData, under the
        /// same element names that GetResultsText reads.
        /// </summary>
        private Grid GetConsciousnessData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Bewusstsein");
            AddDataGridDataRow(result, 1, "Lage", new ConsciousnessStateEditor(GetSingleLineTextValue(GetResultsText("Bewusstsein", "Lage", ""))));
            AddDataGridDataRow(result, 2, "Schmerzen", new ConsciousnessPainEditor(GetSingleLineTextValue(GetResultsText("Bewusstsein", "Schmerzen", "-"))));
            AddDataGridDataRow(result, 3, "Pupillen", new ConsciousnessPupillaEditor(GetSingleLineTextValue(GetResultsText("Bewusstsein", "Pupillen", "-"))));
            result.Margin = new Thickness(0, 0, 0, 5);
            return result;
        }
        private Grid GetRespirationData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Atmung");
            AddDataGridDataRow(result, 1, "Lage", new RespirationStateEditor(GetSingleLineTextValue(GetResultsText("Atmung", "Lage", "-"))));
            AddDataGridDataRow(result, 2, "Frequenz [1/min]", new RespirationFrequencyEditor(GetSingleLineTextValue(GetResultsText("Atmung", "Frequenz", "-"))));
            result.Margin = new Thickness(0, 0, 0, 5);
            return result;
        }
        private Grid GetCirculationData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Kreislauf");
            AddDataGridDataRow(result, 1, "Lage", new CirculationStateEditor(GetSingleLineTextValue(GetResultsText("Kreislauf", "Lage", "-"))));
            AddDataGridDataRow(result, 2, "Frequenz [1/min]", new CirculationFrequencyEditor(GetSingleLineTextValue(GetResultsText("Kreislauf", "Frequenz", "-"))));
            AddDataGridDataRow(result, 3, "Rhythmus", new CirculationRhythmusEditor(GetSingleLineTextValue(GetResultsText("Kreislauf", "Rhythmus", "-"))));
            AddDataGridDataRow(result, 4, "Blutdruck", new CirculationPressureEditor(GetSingleLineTextValue(GetResultsText("Kreislauf", "Blutdruck", "-"))));
            AddDataGridDataRow(result, 5, "Blutsauerstoff [%]", new CirculationOxygenConcentrationEditor(GetSingleLineTextValue(GetResultsText("Kreislauf", "Blutsauerstoff", "-"))));
            AddDataGridDataRow(result, 6, "Blutzucker [mg/100ml]", new CirculationBloodSugarEditor(GetSingleLineTextValue(GetResultsText("Kreislauf", "Blutzucker", "-"))));
            AddDataGridDataRow(result, 7, "Temperatur [°C]", new CirculationTemperatureEditor(GetSingleLineTextValue(GetResultsText("Kreislauf", "Temperatur", "-"))));
            result.Margin = new Thickness(0d, 0d, 0d, 5d);
            return result;
        }
        /// <summary>
        /// Returns the text of Befund/group/parameter, or an empty string when any of the three
        /// levels is missing. Example: with Befund/Atmung present but no Frequenz child, ('Atmung',
        /// 'Frequenz', ...) returns ''.
        /// </summary>
        private string GetResultsText(string theGroup, string theParameter, string theDefaultValue) {
            theDefaultValue = "";
            if(myEmergency.Element("Befund") == null) return theDefaultValue;
            if(myEmergency.Element("Befund").Element(theGroup) == null) return theDefaultValue;
            if(myEmergency.Element("Befund").Element(theGroup).Element(theParameter) == null) return theDefaultValue;
            return myEmergency.Element("Befund").Element(theGroup).Element(theParameter).Value;
        }
        /// <summary>
        /// Always appends a Bewusstsein element to Befund; when all three rows are empty, that
        /// element has no children.
        /// </summary>
        private void UpdateConsciousnessData(XElement theRecord, Grid theItem) {
            XElement result = new XElement("Bewusstsein");
            if((theItem.Children[2] as TextBlock).Text != "") result.Add(new XElement("Lage", (theItem.Children[2] as TextBlock).Text));
            if((theItem.Children[4] as TextBlock).Text != "") result.Add(new XElement("Schmerzen", (theItem.Children[4] as TextBlock).Text));
            if((theItem.Children[6] as TextBlock).Text != "") result.Add(new XElement("Pupillen", (theItem.Children[6] as TextBlock).Text));
            theRecord.Element("Befund").Add(result);
        }
        /// <summary>
        /// Always appends Atmung to Befund, with Lage and Frequenz children only for non-empty
        /// rows.
        /// </summary>
        private void UpdateRespirationData(XElement theRecord, Grid theItem) {
            XElement result = new XElement("Atmung");
            if((theItem.Children[2] as TextBlock).Text != "") result.Add(new XElement("Lage", (theItem.Children[2] as TextBlock).Text));
            if((theItem.Children[4] as TextBlock).Text != "") result.Add(new XElement("Frequenz", (theItem.Children[4] as TextBlock).Text));
            theRecord.Element("Befund").Add(result);
        }
        /// <summary>
        /// Rows 1 to 7 map to Children 2 to 14 in steps of two. Each non-empty row becomes a child
        /// element with the name GetResultsText reads, and Kreislauf is added even when every row
        /// is empty.
        /// </summary>
        private void UpdateCirculationData(XElement theRecord, Grid theItem) {
            XElement result = new XElement("Kreislauf");
            if((theItem.Children[2] as TextBlock).Text != "") result.Add(new XElement("Lage", (theItem.Children[2] as TextBlock).Text));
            if((theItem.Children[4] as TextBlock).Text != "") result.Add(new XElement("Frequenz", (theItem.Children[4] as TextBlock).Text));
            if((theItem.Children[6] as TextBlock).Text != "") result.Add(new XElement("Rhythmus", (theItem.Children[6] as TextBlock).Text));
            if((theItem.Children[8] as TextBlock).Text != "") result.Add(new XElement("Blutdruck", (theItem.Children[8] as TextBlock).Text));
            if((theItem.Children[10] as TextBlock).Text != "") result.Add(new XElement("Blutsauerstoff", (theItem.Children[10] as TextBlock).Text));
            if((theItem.Children[12] as TextBlock).Text != "") result.Add(new XElement("Blutzucker", (theItem.Children[12] as TextBlock).Text));
            if((theItem.Children[14] as TextBlock).Text != "") result.Add(new XElement("Temperatur", (theItem.Children[14] as TextBlock).Text));
            theRecord.Element("Befund").Add(result);
        }
        /// <summary>
        /// The suspected diagnosis is an attribute of Befund. Diseases, infection and intoxication
        /// are stored under Erkrankungen, and injuries and fracture under Verletzungen.
        /// </summary>
        private Grid GetFindingsData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Befund");
            AddDataGridDataRow(result, 1, "Verdachtsdiagnose", new ReannouncementEditor(GetSingleLineTextValue(GetReannouncementText())));
            AddDataGridDataRow(result, 2, "Erkrankungen", new DiseasesEditor(GetListTextValue(GetDiseasesText())));
            AddDataGridDataRow(result, 3, "Infektion", new InfectionEditor(GetSingleLineTextValue(GetInfectionText())));
            AddDataGridDataRow(result, 4, "Vergiftung", new IntoxicationEditor(GetSingleLineTextValue(GetIntoxicationText())));
            AddDataGridDataRow(result, 5, "Verletzungen", new InjurysEditor(GetListTextValue(GetInjurysText())));
            AddDataGridDataRow(result, 6, "Fraktur", new FractureEditor(GetSingleLineTextValue(GetFractureText())));
            result.Margin = new Thickness(0, 0, 0, 5);
            return result;
        }
        private string GetReannouncementText() {
            if(myEmergency.Element("Befund") == null) return "";
            if(myEmergency.Element("Befund").Attribute("VerdachtsDiagnose") == null) return "";
            return myEmergency.Element("Befund").Attribute("VerdachtsDiagnose").Value;
        }
        /// <summary>
        /// Lists the Titel of each Aussage under Erkrankungen; statements without a Titel are
        /// skipped.
        /// </summary>
        private string[] GetDiseasesText() {
            if(myEmergency.Element("Befund") == null) return new string[0];
            if(myEmergency.Element("Befund").Element("Erkrankungen") == null) return new string[0];
            if(myEmergency.Element("Befund").Element("Erkrankungen").Elements("Aussage").Count() == 0) return new string[0];
            return myEmergency.Element("Befund").Element("Erkrankungen").Elements("Aussage").Where(aStatement => aStatement.Attribute("Titel") != null).Select(aStatement => aStatement.Attribute("Titel").Value).ToArray();
        }
        /// <summary>
        /// Infection and intoxication are attributes of Erkrankungen, so they are only found when
        /// that element exists.
        /// </summary>
        private string GetInfectionText() {
            if(myEmergency.Element("Befund") == null) return "";
            if(myEmergency.Element("Befund").Element("Erkrankungen") == null) return "";
            if(myEmergency.Element("Befund").Element("Erkrankungen").Attribute("Infektion") == null) return "";
            return myEmergency.Element("Befund").Element("Erkrankungen").Attribute("Infektion").Value;
        }
        private string GetIntoxicationText() {
            if(myEmergency.Element("Befund") == null) return "";
            if(myEmergency.Element("Befund").Element("Erkrankungen") == null) return "";
            if(myEmergency.Element("Befund").Element("Erkrankungen").Attribute("Vergiftung") == null) return "";
            return myEmergency.Element("Befund").Element("Erkrankungen").Attribute("Vergiftung").Value;
        }
        /// <summary>
        /// Lists the Titel of each Aussage under Verletzungen, skipping statements without a Titel;
        /// the fracture is an attribute of the same element.
        /// </summary>
        private string[] GetInjurysText() {
            if(myEmergency.Element("Befund") == null) return new string[0];
            if(myEmergency.Element("Befund").Element("Verletzungen") == null) return new string[0];
            if(myEmergency.Element("Befund").Element("Verletzungen").Elements("Aussage").Count() == 0) return new string[0];
            return myEmergency.Element("Befund").Element("Verletzungen").Elements("Aussage").Where(aStatement => aStatement.Attribute("Titel") != null).Select(aStatement => aStatement.Attribute("Titel").Value).ToArray();
        }
        private string GetFractureText() {
            if(myEmergency.Element("Befund") == null) return "";
            if(myEmergency.Element("Befund").Element("Verletzungen") == null) return "";
            if(myEmergency.Element("Befund").Element("Verletzungen").Attribute("Fraktur") == null) return "";
            return myEmergency.Element("Befund").Element("Verletzungen").Attribute("Fraktur").Value;
        }
        /// <summary>
        /// VerdachtsDiagnose goes onto Befund itself. Erkrankungen is written only when at least
        /// one of its three rows has text, and Verletzungen only when injuries or fracture has
        /// text, so an empty group leaves no element. List lines lose their first two characters
        /// before they become Aussage titles.
        /// </summary>
        private void UpdateFindingsData(XElement theRecord, Grid theItem) {
            if((theItem.Children[2] as TextBlock).Text != "") theRecord.Element("Befund").Add(new XAttribute("VerdachtsDiagnose", (theItem.Children[2] as TextBlock).Text));
            if((theItem.Children[4] as TextBlock).Text != "" || (theItem.Children[6] as TextBlock).Text != "" || (theItem.Children[8] as TextBlock).Text != "") {
                XElement result = new XElement("Erkrankungen");
                if((theItem.Children[4] as TextBlock).Text != "") {
                    foreach(string title in (theItem.Children[4] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                        result.Add(new XElement("Aussage", new XAttribute("Titel", title.Substring(2))));
                    }
                }
                if((theItem.Children[6] as TextBlock).Text != "") result.Add(new XAttribute("Infektion", (theItem.Children[6] as TextBlock).Text));
                if((theItem.Children[8] as TextBlock).Text != "") result.Add(new XAttribute("Vergiftung", (theItem.Children[8] as TextBlock).Text));
                theRecord.Element("Befund").Add(result);
            }
            if((theItem.Children[10] as TextBlock).Text != "" || (theItem.Children[12] as TextBlock).Text != "") {
                XElement result = new XElement("Verletzungen");
                if((theItem.Children[10] as TextBlock).Text != "") {
                    foreach(string title in (theItem.Children[10] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                        result.Add(new XElement("Aussage", new XAttribute("Titel", title.Substring(2))));
                    }
                }
                if((theItem.Children[12] as TextBlock).Text != "") result.Add(new XAttribute("Fraktur", (theItem.Children[12] as TextBlock).Text));
                theRecord.Element("Befund").Add(result);
            }
        }
        /// <summary>
        /// Actor block with age, sex and two multi-line lists, read back from Children 2, 4, 6 and
        /// 8 by UpdateActorData.
        /// </summary>
        private Grid GetActorData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Mime");
            AddDataGridDataRow(result, 1, "Alter", new PatientAgeEditor(GetSingleLineTextValue(GetPatientAgeText())));
            AddDataGridDataRow(result, 2, "Geschlecht", new PatientSexEditor(GetSingleLineTextValue(GetPatientSexText())));
            AddDataGridDataRow(result, 3, "Darstellung", new PatientMakeUpEditor(GetListTextValue(GetPatientMakeUpText())));
            AddDataGridDataRow(result, 4, "Rolle", new PatientRoleEditor(GetListTextValue(GetPatientRoleText())));
            result.Margin = new Thickness(0, 0, 0, 5);
            return result;
        }
        /// <summary>
        /// Age and sex are attributes of Patient/Mime; a missing level gives an empty field.
        /// </summary>
        private string GetPatientAgeText() {
            if(myEmergency.Element("Patient") == null) return "";
            if(myEmergency.Element("Patient").Element("Mime") == null) return "";
            if(myEmergency.Element("Patient").Element("Mime").Attribute("Alter") == null) return "";
            return myEmergency.Element("Patient").Element("Mime").Attribute("Alter").Value;
        }
        private string GetPatientSexText() {
            if(myEmergency.Element("Patient") == null) return "";
            if(myEmergency.Element("Patient").Element("Mime") == null) return "";
            if(myEmergency.Element("Patient").Element("Mime").Attribute("Geschlecht") == null) return "";
            return myEmergency.Element("Patient").Element("Mime").Attribute("Geschlecht").Value;
        }
        /// <summary>
        /// Only Anweisung elements that have a Titel count. If none has one, the result is empty
        /// even when Anweisung elements exist.
        /// </summary>
        private string[] GetPatientMakeUpText() {
            if(myEmergency.Element("Patient") == null) return new string[0];
            if(myEmergency.Element("Patient").Element("Mime") == null) return new string[0];
            if(myEmergency.Element("Patient").Element("Mime").Element("Darstellung") == null) return new string[0];
            if(myEmergency.Element("Patient").Element("Mime").Element("Darstellung").Elements("Anweisung").Where(aStatement => aStatement.Attribute("Titel") != null).Count() == 0) return new string[0];
            return myEmergency.Element("Patient").Element("Mime").Element("Darstellung").Elements("Anweisung").Where(aStatement => aStatement.Attribute("Titel") != null).Select(aStatement => aStatement.Attribute("Titel").Value).ToArray();
        }
        private string[] GetPatientRoleText() {
            if(myEmergency.Element("Patient") == null) return new string[0];
            if(myEmergency.Element("Patient").Element("Mime") == null) return new string[0];
            if(myEmergency.Element("Patient").Element("Mime").Element("Rolle") == null) return new string[0];
            if(myEmergency.Element("Patient").Element("Mime").Element("Rolle").Elements("Anweisung").Where(aStatement => aStatement.Attribute("Titel") != null).Count() == 0) return new string[0];
            return myEmergency.Element("Patient").Element("Mime").Element("Rolle").Elements("Anweisung").Where(aStatement => aStatement.Attribute("Titel") != null).Select(aStatement => aStatement.Attribute("Titel").Value).ToArray();
        }
        /// <summary>
        /// The Mime element is always added with Rolle='Patient', even when every row is empty. The
        /// Rolle attribute and the Rolle child element made by GetActorPart share a name but are
        /// separate: GetPatientRoleText reads only the child element.
        /// </summary>
        private void UpdateActorData(XElement theRecord, Grid theItem) {
            XElement actor = new XElement("Mime");
            actor.Add(new XAttribute("Rolle", "Patient"));
            if((theItem.Children[2] as TextBlock).Text != "") actor.Add(new XAttribute("Alter", (theItem.Children[2] as TextBlock).Text));
            if((theItem.Children[4] as TextBlock).Text != "") actor.Add(new XAttribute("Geschlecht", (theItem.Children[4] as TextBlock).Text));
            if((theItem.Children[6] as TextBlock).Text != "") actor.Add(GetActorMakeUp(theItem));
            if((theItem.Children[8] as TextBlock).Text != "") actor.Add(GetActorPart(theItem));
            theRecord.Element("Patient").Add(actor);
        }
        /// <summary>
        /// Lines shorter than two characters, such as the empty line after a trailing newline, are
        /// skipped instead of cut, so they add no Anweisung.
        /// </summary>
        private XElement GetActorMakeUp(Grid theItem) {
            XElement result = new XElement("Darstellung");
            foreach(string statement in (theItem.Children[6] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                if(statement.Length < 2) continue;
                result.Add(new XElement("Anweisung", new XAttribute("Titel", statement.Substring(2))));
            }
            return result;
        }
        /// <summary>
        /// Splits the role text the same way as GetActorMakeUp and builds the Rolle child list.
        /// </summary>
        private XElement GetActorPart(Grid theItem) {
            XElement result = new XElement("Rolle");
            foreach(string statement in (theItem.Children[8] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                if(statement.Length < 2) continue;
                result.Add(new XElement("Anweisung", new XAttribute("Titel", statement.Substring(2))));
            }
            return result;
        }
        /// <summary>
        /// Material blocks in on-screen order: equipment, requisites and make-up items.
        /// </summary>
        private void AddMaterialData() {
            AddEditViewDataRow(GetEquipmentData());
            AddEditViewDataRow(GetRequisiteData());
            AddEditViewDataRow(GetMakeUpData());
        }
        /// <summary>
        /// All three equipment rows come from the same Gegenstand list, filtered by Qualifikation:
        /// EH in row 1, San in row 2 and RD in row 3.
        /// </summary>
        private Grid GetEquipmentData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Ausrüstung");
            AddDataGridDataRow(result, 1, "Erste-Hilfe (EH)", new EquipmentEhEditor(GetListTextValue(GetEquipmentText("EH"))));
            AddDataGridDataRow(result, 2, "Sanitätsdienst (San)", new EquipmentSanEditor(GetListTextValue(GetEquipmentText("San"))));
            AddDataGridDataRow(result, 3, "Rettungsdienst (RD)", new EquipmentRdEditor(GetListTextValue(GetEquipmentText("RD"))));
            result.Margin = new Thickness(0, 0, 0, 5);
            return result;
        }
        /// <summary>
        /// Requisites and make-up items are each a single multi-line row, read back from
        /// Children[2].
        /// </summary>
        private Grid GetRequisiteData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Requisiten");
            AddDataGridDataRow(result, 1, "Gegenstände", new RequisiteEditor(GetListTextValue(GetRequisiteText())));
            result.Margin = new Thickness(0, 0, 0, 5);
            return result;
        }
        private Grid GetMakeUpData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Notfalldarstellung");
            AddDataGridDataRow(result, 1, "Gegenstände", new MakeUpEditor(GetListTextValue(GetMakeUpText())));
            result.Margin = new Thickness(0, 0, 0, 5);
            return result;
        }
        /// <summary>
        /// Requisites are stored under Material/Requisiten; items without a Titel are left out.
        /// </summary>
        private string[] GetRequisiteText() {
            if(myEmergency.Element("Material") == null) return new string[0];
            if(myEmergency.Element("Material").Element("Requisiten") == null) return new string[0];
            if(myEmergency.Element("Material").Element("Requisiten").Elements("Gegenstand").Count() == 0) return new string[0];
            return myEmergency.Element("Material").Element("Requisiten").Elements("Gegenstand").Where(aObject => aObject.Attribute("Titel") != null).Select(aObject => aObject.Attribute("Titel").Value).ToArray();
        }
        /// <summary>
        /// Make-up items are stored under Material/RUD, the element that UpdateMakeUpData writes.
        /// </summary>
        private string[] GetMakeUpText() {
            if(myEmergency.Element("Material") == null) return new string[0];
            if(myEmergency.Element("Material").Element("RUD") == null) return new string[0];
            if(myEmergency.Element("Material").Element("RUD").Elements("Gegenstand").Count() == 0) return new string[0];
            return myEmergency.Element("Material").Element("RUD").Elements("Gegenstand").Where(aObject => aObject.Attribute("Titel") != null).Select(aObject => aObject.Attribute("Titel").Value).ToArray();
        }
        /// <summary>
        /// Keeps the Gegenstand elements whose Qualifikation equals the argument exactly, then
        /// drops those with a missing or blank Titel. Example: for items with Qualifikation 'EH',
        /// 'San' and none, the argument 'EH' yields only the first. An item with no Qualifikation
        /// appears in no row.
        /// </summary>
        private string[] GetEquipmentText(string theQualification) {
            if(myEmergency.Element("Material") == null) return new string[0];
            if(myEmergency.Element("Material").Element("Ausruestung") == null) return new string[0];
            if(myEmergency.Element("Material").Element("Ausruestung").Elements("Gegenstand").Where(aObject => aObject.Attribute("Qualifikation") != null && aObject.Attribute("Qualifikation").Value == theQualification).Count() == 0) return new string[0];
            return myEmergency.Element("Material").Element("Ausruestung").Elements("Gegenstand").Where(aObject => aObject.Attribute("Qualifikation") != null && aObject.Attribute("Qualifikation").Value == theQualification).Where(aObject => aObject.Attribute("Titel") != null && aObject.Attribute("Titel").Value.Trim() != "").Select(aObject => aObject.Attribute("Titel").Value).ToArray();
        }
        /// <summary>
        /// Writes all three rows into one Ausruestung element: EH lines first, then San, then RD,
        /// each tagged with its Qualifikation and stripped of its first two characters. Nothing is
        /// added when all three rows are empty.
        /// </summary>
        private void UpdateEquipmentData(XElement theRecord, Grid theItem) {
            if((theItem.Children[2] as TextBlock).Text != "" || (theItem.Children[4] as TextBlock).Text != "" || (theItem.Children[6] as TextBlock).Text != "") {
                XElement result = new XElement("Ausruestung");
                if((theItem.Children[2] as TextBlock).Text != "") {
                    foreach(string title in (theItem.Children[2] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                        result.Add(new XElement("Gegenstand", new XAttribute("Qualifikation", "EH"), new XAttribute("Titel", title.Substring(2))));
                    }
                }
                if((theItem.Children[4] as TextBlock).Text != "") {
                    foreach(string title in (theItem.Children[4] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                        result.Add(new XElement("Gegenstand", new XAttribute("Qualifikation", "San"), new XAttribute("Titel", title.Substring(2))));
                    }
                }
                if((theItem.Children[6] as TextBlock).Text != "") {
                    foreach(string title in (theItem.Children[6] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                        result.Add(new XElement("Gegenstand", new XAttribute("Qualifikation", "RD"), new XAttribute("Titel", title.Substring(2))));
                    }
                }
                theRecord.Element("Material").Add(result);
            }
        }
        /// <summary>
        /// Requisiten is added only when its row has text. Each line becomes a Gegenstand titled
        /// with the line minus its first two characters.
        /// </summary>
        private void UpdateRequisiteData(XElement theRecord, Grid theItem) {
            if((theItem.Children[2] as TextBlock).Text != "") {
                XElement result = new XElement("Requisiten");
                foreach(string title in (theItem.Children[2] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                    result.Add(new XElement("Gegenstand", new XAttribute("Titel", title.Substring(2))));
                }
                theRecord.Element("Material").Add(result);
            }
        }
        /// <summary>
        /// Stored under RUD, the element that GetMakeUpText reads back.
        /// </summary>
        private void UpdateMakeUpData(XElement theRecord, Grid theItem) {
            if((theItem.Children[2] as TextBlock).Text != "") {
                XElement result = new XElement("RUD");
                foreach(string title in (theItem.Children[2] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                    result.Add(new XElement("Gegenstand", new XAttribute("Titel", title.Substring(2))));
                }
                theRecord.Element("Material").Add(result);
            }
        }
        /// <summary>
        /// Takes Material out of the record and puts it back after Patient only if the Update
        /// methods added anything to it, so a record with no material has no Material element at
        /// all. The new element orders its children as Requisiten, RUD, Ausruestung. A missing
        /// child is null, and XElement ignores null content. The children keep their contents
        /// because LINQ to XML copies an element that still has a parent.
        /// </summary>
        private void FinishMaterial(XElement theEmergency) {
            XElement material = theEmergency.Element("Material");
            theEmergency.Element("Material").Remove();
            if(material.Descendants().Count() == 0) return;
            theEmergency.Element("Patient").AddAfterSelf(new XElement("Material", new XElement[] { material.Element("Requisiten"), material.Element("RUD"), material.Element("Ausruestung") }));
        }
        /// <summary>
        /// Measures blocks: positioning and medical aid.
        /// </summary>
        private void AddTreatmentData() {
            AddEditViewDataRow(GetPositionData());
            AddEditViewDataRow(GetMedicalAidData());
        }
        private Grid GetPositionData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Lagerung");
            AddDataGridDataRow(result, 1, "Titel", new PositionEditor(GetSingleLineTextValue(GetPositionText())));
            result.Margin = new Thickness(0, 0, 0, 5);
            return result;
        }
        /// <summary>
        /// Reads the Titel of Massnahmen/Lagerung; a missing level gives an empty string.
        /// </summary>
        private string GetPositionText() {
            if(myEmergency.Element("Massnahmen") == null) return "";
            if(myEmergency.Element("Massnahmen").Element("Lagerung") == null) return "";
            if(myEmergency.Element("Massnahmen").Element("Lagerung").Attribute("Titel") == null) return "";
            return myEmergency.Element("Massnahmen").Element("Lagerung").Attribute("Titel").Value;
        }
        /// <summary>
        /// Medical aid is one multi-line row whose lines carry an optional ' (EH)', ' (San)' or '
        /// (RD)' suffix, parsed back by UpdateMedicalAidData.
        /// </summary>
        private Grid GetMedicalAidData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Hilfeleistungen");
            AddDataGridDataRow(result, 1, "Maßnahmen", new MedicalAidEditor(GetListTextValue(GetMedicalAidText())));
            result.Margin = new Thickness(0, 0, 0, 5);
            return result;
        }
        /// <summary>
        /// Builds one line per Massnahme as 'Titel (Qualifikation)' and leaves out the parts that
        /// are absent. Example: Titel 'A' with Qualifikation 'RD' gives 'A (RD)'; Qualifikation
        /// 'San' alone gives ' (San)'; neither gives ''.
        /// </summary>
        private string[] GetMedicalAidText() {
            if(myEmergency.Element("Massnahmen") == null) return new string[0];
            if(myEmergency.Element("Massnahmen").Elements("Massnahme").Count() == 0) return new string[0];
            IList<string> result = new List<string>();
            foreach(XElement medicalAid in myEmergency.Element("Massnahmen").Elements("Massnahme")) {
                if(medicalAid.Attribute("Titel") == null && medicalAid.Attribute("Qualifikation") == null) {
                    result.Add("");
                } else if(medicalAid.Attribute("Titel") == null && medicalAid.Attribute("Qualifikation") != null) {
                    result.Add(string.Format(" ({0})", medicalAid.Attribute("Qualifikation").Value));
                } else if(medicalAid.Attribute("Titel") != null && medicalAid.Attribute("Qualifikation") == null) {
                    result.Add(medicalAid.Attribute("Titel").Value);
                } else {
                    result.Add(string.Format("{0} ({1})", medicalAid.Attribute("Titel").Value, medicalAid.Attribute("Qualifikation").Value));
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// Lagerung is always written, with an empty Titel when the row is empty. Bild is added
        /// only when PositionProvider knows the title, and takes the Id attribute of the matching
        /// position element.
        /// </summary>
        private void UpdatePositionData(XElement theRecord, Grid theItem) {
            XElement result = new XElement("Lagerung");
            result.Add(new XAttribute("Titel", (theItem.Children[2] as TextBlock).Text));
            if(PositionProvider.Instance.IsPositionTitle((theItem.Children[2] as TextBlock).Text)) result.Add(new XAttribute("Bild", PositionProvider.Instance.GetPositionByTitle((theItem.Children[2] as TextBlock).Text).Attribute("Id").Value));
            theRecord.Element("Massnahmen").Add(result);
        }
        /// <summary>
        /// Reverses GetMedicalAidText line by line. A blank line becomes an empty Massnahme. A line
        /// ending in '(EH)', '(San)' or '(RD)' gets that Qualifikation, and its title loses its
        /// first two characters and the suffix. Example: two prefix characters followed by 'A (RD)'
        /// give Qualifikation 'RD' and Titel 'A'. Any other line keeps only a Titel. An empty row
        /// splits into one empty string and so still adds one empty Massnahme.
        /// </summary>
        private void UpdateMedicalAidData(XElement theRecord, Grid theItem) {
            foreach(string title in (theItem.Children[2] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                if(title.Trim() == "") {
                    theRecord.Element("Massnahmen").Add(new XElement("Massnahme"));
                } else if(title.EndsWith("(EH)")) {
                    theRecord.Element("Massnahmen").Add(new XElement("Massnahme", new XAttribute("Qualifikation", "EH"), new XAttribute("Titel", title.Substring(2).Replace(" (EH)", ""))));
                } else if(title.EndsWith("(San)")) {
                    theRecord.Element("Massnahmen").Add(new XElement("Massnahme", new XAttribute("Qualifikation", "San"), new XAttribute("Titel", title.Substring(2).Replace(" (San)", ""))));
                } else if(title.EndsWith("(RD)")) {
                    theRecord.Element("Massnahmen").Add(new XElement("Massnahme", new XAttribute("Qualifikation", "RD"), new XAttribute("Titel", title.Substring(2).Replace(" (RD)", ""))));
                } else {
                    theRecord.Element("Massnahmen").Add(new XElement("Massnahme", new XAttribute("Titel", title.Substring(2))));
                }
            }
        }
        private void AddRemarkData() {
            AddEditViewDataRow(GetRemarkData());
        }
        /// <summary>
        /// Remarks block: notes, glossary entries and abbreviations in three multi-line rows, read
        /// back from Children 2, 4 and 6.
        /// </summary>
        private Grid GetRemarkData() {
            Grid result = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(result, "Bemerkungen");
            AddDataGridDataRow(result, 1, "Anmerkungen", new NoteTitlesEditor(GetListTextValue(GetNotesText())));
            AddDataGridDataRow(result, 2, "Glossar", new EntryTitlesEditor(GetListTextValue(GetEntrysText())));
            AddDataGridDataRow(result, 3, "Abkürzungen", new AbbreviationTitlesEditor(GetListTextValue(GetAbbreviationsText())));
            result.Margin = new Thickness(0, 0, 0, 5);
            return result;
        }
        /// <summary>
        /// One line per Anmerkung; a missing Titel gives an empty line, so the line count equals
        /// the element count.
        /// </summary>
        private string[] GetNotesText() {
            if(myEmergency.Element("Anmerkungen") == null) return new string[0];
            if(myEmergency.Element("Anmerkungen").Elements("Anmerkung").Count() == 0) return new string[0];
            IList<string> result = new List<string>();
            foreach(XElement note in myEmergency.Element("Anmerkungen").Elements("Anmerkung")) {
                string title = "";
                if(note.Attribute("Titel") != null) title = note.Attribute("Titel").Value;
                result.Add(title);
            }
            return result.ToArray();
        }
        /// <summary>
        /// Same rule for Glossar/Begriff: each entry gives one line, empty when it has no Titel.
        /// </summary>
        private string[] GetEntrysText() {
            if(myEmergency.Element("Glossar") == null) return new string[0];
            if(myEmergency.Element("Glossar").Elements("Begriff").Count() == 0) return new string[0];
            IList<string> result = new List<string>();
            foreach(XElement Entry in myEmergency.Element("Glossar").Elements("Begriff")) {
                string title = "";
                if(Entry.Attribute("Titel") != null) title = Entry.Attribute("Titel").Value;
                result.Add(title);
            }
            return result.ToArray();
        }
        /// <summary>
        /// Same rule for Abkuerzungen/Abkuerzung: each abbreviation gives one line, empty when it
        /// has no Titel.
        /// </summary>
        private string[] GetAbbreviationsText() {
            if(myEmergency.Element("Abkuerzungen") == null) return new string[0];
            if(myEmergency.Element("Abkuerzungen").Elements("Abkuerzung").Count() == 0) return new string[0];
            IList<string> result = new List<string>();
            foreach(XElement abbreviation in myEmergency.Element("Abkuerzungen").Elements("Abkuerzung")) {
                string title = "";
                if(abbreviation.Attribute("Titel") != null) title = abbreviation.Attribute("Titel").Value;
                result.Add(title);
            }
            return result.ToArray();
        }
        /// <summary>
        /// Each non-empty row becomes its own section appended to the record root, after the
        /// skeleton children, in the order Anmerkungen, Glossar, Abkuerzungen. Each line loses its
        /// first two characters before it becomes a Titel.
        /// </summary>
        private void UpdateRemarkData(XElement theRecord, Grid theItem) {
            if((theItem.Children[2] as TextBlock).Text != "") {
                XElement notes = new XElement("Anmerkungen");
                foreach(string title in (theItem.Children[2] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                    notes.Add(new XElement("Anmerkung", new XAttribute("Titel", title.Substring(2))));
                }
                theRecord.Add(notes);
            }
            if((theItem.Children[4] as TextBlock).Text != "") {
                XElement entrys = new XElement("Glossar");
                foreach(string title in (theItem.Children[4] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                    entrys.Add(new XElement("Begriff", new XAttribute("Titel", title.Substring(2))));
                }
                theRecord.Add(entrys);
            }
            if((theItem.Children[6] as TextBlock).Text != "") {
                XElement abbreviations = new XElement("Abkuerzungen");
                foreach(string title in (theItem.Children[6] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)) {
                    abbreviations.Add(new XElement("Abkuerzung", new XAttribute("Titel", title.Substring(2))));
                }
                theRecord.Add(abbreviations);
            }
        }
    }
}
