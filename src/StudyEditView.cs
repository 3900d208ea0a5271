/*
 * Shows a case-study XML element as a vertical list of editable blocks, and later rebuilds a new
 * XML element from whatever the user entered. A constructor loads or creates the study into
 * myStudy. GetEditView then turns each section into a grid, using the Get...Text read helpers.
 * GetStudy walks the list box items and routes each grid by its header text to an Update method,
 * which appends elements to a new Fallbeispiel root. Clicks on block headers insert or remove
 * grids directly in the list box, so after loading, the list items rather than myStudy hold the
 * edits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class StudyEditView : EditView
    {
        /// <summary>
        /// Source study that is read only while building the grids; GetStudy never reads it, so
        /// content that has no block in the view is not carried into the rebuilt element.
        /// </summary>
        private XElement myStudy = null;

        public StudyEditView()
        {
            // Rows are built from myStudy before the list box is assigned as the view's content.
            myStudy = Study.CreateDefaultStudy();

            GetEditView();
            this.Content = GetEditListBox();
        }

        public StudyEditView(string theStudyTitle)
        {
            // A title shaped like a file name, such as "Fallbeispiel--Sturz.xml", is loaded
            // through GetStudyFromFile with the "File" argument; any other string is looked up as
            // a study title.
            myStudy = Regex.IsMatch(theStudyTitle, @"^Fallbeispiel--.*[.]xml$") ? MedicalRecordProvider.Instance.GetStudyFromFile(theStudyTitle, "File") : MedicalRecordProvider.Instance.GetStudy(theStudyTitle);

            GetEditView();
            this.Content = GetEditListBox();
        }

        /// <summary>
        /// Builds a new element from the current list contents rather than editing myStudy, so
        /// block order in the output follows the on-screen order, including blocks the user
        /// inserted.
        /// </summary>
        public XElement GetStudy()
        {
            XElement aStudy = new XElement("Fallbeispiel");
            foreach (object anItem in GetEditListBox().Items)
            {
                // Only Grid items carry data; string and TextBlock items are passed over.
                if (anItem is String)
                    continue;

                if (anItem is TextBlock)
                    continue;

                if (anItem is Grid) UpdateStudy(aStudy, anItem as Grid);
            }

            // The history is appended last, after every section element.
            SetStudyHistory(aStudy);

            return aStudy;
        }
        /// <summary>
        /// Builds the section order shown on screen: each group header is followed by its blocks.
        /// The location, bystander and comment groups also get a trailing "new" button block, so
        /// inserted blocks land just above it.
        /// </summary>
        private void GetEditView()
        {
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Identifikation");
            AddEditViewDataRow(GetIdentityData());
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Lage");
            AddEditViewDataRow(GetAnnouncementData());
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Notfallorte");
            AddEditViewDataRow(GetDefaultLocationData());

            // A study without a Notfallorte element still shows the fixed general location and the
            // button for adding a location.
            if (myStudy.Element("Notfallorte") != null)
                AddLocations();

            AddEditViewDataRow(GetNewLocationData());
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Notfallarten");
            AddEditViewDataRow(GetEmergencyData());
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Mimen");
            if (myStudy.Element("Mimen") != null)
                AddBystanders();

            AddEditViewDataRow(GetNewBystanderData());
            AddEditViewDelimiterRow();

            AddEditViewGroupHeaderRow("Hinweise");

            if (myStudy.Elements("Kommentar").Any()) AddComments();

            AddEditViewDataRow(GetNewCommentData());
            AddEditViewDelimiterRow();
        }
        /// <summary>
        /// Dispatches on the text of the grid's first child, which is its header. Both location
        /// kinds use the header "Notfallort", so the child count tells them apart. The general
        /// block has a header plus two rows, which gives 5 children. An editable location has a
        /// header plus three rows, which gives 7 children.
        /// </summary>
        private void UpdateStudy(XElement aStudy, Grid theItem)
        {
            if (((theItem.Children[0] as TextBlock).Text == "Kenndaten")) UpdateIdentityData(aStudy, theItem);
            if (((theItem.Children[0] as TextBlock).Text == "Meldung")) UpdateAnnouncementData(aStudy, theItem);
            if (((theItem.Children[0] as TextBlock).Text == "Notfallort") && theItem.Children.Count == 5) UpdateDefaultLocationData(aStudy, theItem);
            if (((theItem.Children[0] as TextBlock).Text == "Notfallort") && theItem.Children.Count == 7) UpdateLocationData(aStudy, theItem);
            // The "new" button grids hold no values and are routed to Skip instead of to an update
            // method.
            if (((theItem.Children[0] as TextBlock).Text == "neuer Notfallort")) Skip();
            if (((theItem.Children[0] as TextBlock).Text == "Notfallarten")) UpdateEmergencyData(aStudy, theItem);
            if (((theItem.Children[0] as TextBlock).Text == "Mime")) UpdateBystanderData(aStudy, theItem);
            if (((theItem.Children[0] as TextBlock).Text == "neuer Mime")) Skip();
            if (((theItem.Children[0] as TextBlock).Text == "Kommentar")) UpdateCommentData(aStudy, theItem);
            if (((theItem.Children[0] as TextBlock).Text == "neuer Kommentar")) Skip();
        }
        private Grid GetIdentityData()
        {
            Grid aDataGrid = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(aDataGrid, "Kenndaten");
            // Row 1 carries the Titel attribute and row 2 the Name attribute, labelled "ID".
            // UpdateIdentityData reads them back from child indices 2 and 4.
            AddDataGridDataRow(aDataGrid, 1, "Titel", new StudyTitleEditor(GetSingleLineTextValue(GetStudyTitleText())));
            AddDataGridDataRow(aDataGrid, 2, "ID",    new StudyIdEditor(   GetSingleLineTextValue(GetStudyIdText())));

            return aDataGrid;
        }
        private string GetStudyTitleText()
        {
            if (myStudy.Attribute("Titel") == null) return "";
            else return myStudy.Attribute("Titel").Value;
        }
        private string GetStudyIdText()
        {
            if (myStudy.Attribute("Name") == null) return "";
            else return myStudy.Attribute("Name").Value;
        }
        /// <summary>
        /// In every Update method, row n's value is read from child index 2n, which matches the row
        /// numbers used when the grid was built. Here index 2 is row 1 (Titel) and index 4 is row 2
        /// (ID). Empty values produce no attribute at all.
        /// </summary>
        private void UpdateIdentityData(XElement theRecord, Grid theItem)
        {
            if ((theItem.Children[4] as TextBlock).Text != "") theRecord.Add(new XAttribute("Name"  , (theItem.Children[4] as TextBlock).Text));
            if ((theItem.Children[2] as TextBlock).Text != "") theRecord.Add(new XAttribute("Titel" , (theItem.Children[2] as TextBlock).Text));
        }
        private Grid GetAnnouncementData()
        {
            Grid aDataGrid = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(aDataGrid     , "Meldung");
            // Rows 1 to 4 hold the EH, SSD, San and RD texts, in that order.
            // UpdateAnnouncementData relies on this order to read child indices 2, 4, 6 and 8.
            AddDataGridDataRow(aDataGrid, 1, QualificationProvider.Instance.GetQualificationTitle("EH") , new AnnouncementQualificationEhEditor( GetSingleLineTextValue(GetAnnouncementText("EH"))));
            AddDataGridDataRow(aDataGrid, 2, QualificationProvider.Instance.GetQualificationTitle("SSD"), new AnnouncementQualificationSanEditor(GetSingleLineTextValue(GetAnnouncementText("SSD"))));
            AddDataGridDataRow(aDataGrid, 3, QualificationProvider.Instance.GetQualificationTitle("San"), new AnnouncementQualificationSanEditor(GetSingleLineTextValue(GetAnnouncementText("San"))));
            AddDataGridDataRow(aDataGrid, 4, QualificationProvider.Instance.GetQualificationTitle("RD") , new AnnouncementQualificationRdEditor( GetSingleLineTextValue(GetAnnouncementText("RD"))));

            return aDataGrid;
        }
        /// <summary>
        /// Returns the text of the first Lage element whose Qualifikation equals the requested key.
        /// It returns "" when the Meldung element is missing, when there is no Lage, or when no
        /// Lage carries that key.
        /// </summary>
        private string GetAnnouncementText(string theQualification)
        {
            if (myStudy.Element("Meldung") == null) return "";
            else if (myStudy.Element("Meldung").Elements("Lage").Count() == 0) return "";
            else if (myStudy.Element("Meldung").Elements("Lage").Where(aStatement => ((aStatement.Attribute("Qualifikation") != null) && (aStatement.Attribute("Qualifikation").Value == theQualification))).Count() == 0) return "";
            return myStudy.Element("Meldung").Elements("Lage").Where(aStatement => (aStatement.Attribute("Qualifikation").Value == theQualification)).First().Value;
        }
        /// <summary>
        /// Always writes all four Lage entries, even when they are empty. Each text has every run
        /// of whitespace, including line breaks, collapsed to one space and is then trimmed, so "
        /// a\n  b " becomes "a b".
        /// </summary>
        private void UpdateAnnouncementData(XElement theRecord, Grid theItem)
        {
            XElement aAnnouncement = new XElement("Meldung");
            aAnnouncement.Add(new XElement("Lage", new XAttribute("Qualifikation", "EH") , Regex.Replace((theItem.Children[2] as TextBlock).Text, @"\s+", " ", RegexOptions.Multiline).Trim()));
            aAnnouncement.Add(new XElement("Lage", new XAttribute("Qualifikation", "SSD"), Regex.Replace((theItem.Children[4] as TextBlock).Text, @"\s+", " ", RegexOptions.Multiline).Trim()));
            aAnnouncement.Add(new XElement("Lage", new XAttribute("Qualifikation", "San"), Regex.Replace((theItem.Children[6] as TextBlock).Text, @"\s+", " ", RegexOptions.Multiline).Trim()));
            aAnnouncement.Add(new XElement("Lage", new XAttribute("Qualifikation", "RD") , Regex.Replace((theItem.Children[8] as TextBlock).Text, @"\s+", " ", RegexOptions.Multiline).Trim()));
            theRecord.Add(aAnnouncement);
        }
        private void AddLocations()
        {
            // Adds one editable block per Notfallort, in document order.
            foreach (XElement aLocation in myStudy.Element("Notfallorte").Elements("Notfallort"))
            {
                AddEditViewDataRow(GetLocationData(aLocation));
            }
        }
        /// <summary>
        /// The fixed block for the whole study: row 1 is the constant "allgemein" with no editor,
        /// and row 2 edits the study's top-level SituationVorOrt text.
        /// </summary>
        private Grid GetDefaultLocationData()
        {
            Grid aDataGrid = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(aDataGrid, "Notfallort");
            AddDataGridDataRow(aDataGrid, 1, "Ort", null, GetSingleLineTextValue("allgemein"));
            AddDataGridDataRow(aDataGrid, 2, "Situation vor Ort", new CommonSceneEditor(GetSingleLineTextValue(myStudy.Element("SituationVorOrt") != null ? myStudy.Element("SituationVorOrt").Value : "")));
            aDataGrid.Margin = new Thickness(0,0,0,5);

            return aDataGrid;
        }
        /// <summary>
        /// Row 1 is the location name, row 2 is the multi-line scene text with one line per
        /// Aussage, and row 3 is the Einsatzart. UpdateLocationData reads them from child indices
        /// 2, 4 and 6.
        /// </summary>
        private Grid GetLocationData(XElement theLocation)
        {
            Grid aDataGrid = GetDataGridTemplate();
            TextBlock aGroupHeader = AddDataGridDeleteableGroupHeaderRow(aDataGrid, "Notfallort");
            // Clicking the header of this block removes the block from the list.
            aGroupHeader.MouseLeftButtonUp += DeleteableLocationHeader_MouseLeftButtonUp;
            AddDataGridDataRow(aDataGrid, 1, "Ort", new LocationTitleEditor(GetSingleLineTextValue(GetLocationText(theLocation))));
            AddDataGridDataRow(aDataGrid, 2, "Situation vor Ort", new LocationSceneEditor(GetMultiLineTextValue(GetLocationSceneText(theLocation))));
            AddDataGridDataRow(aDataGrid, 3, "Einsatzart", new EinsatzartEditor(GetSingleLineTextValue(GetLocationEinsatzartText(theLocation))));
            aDataGrid.Margin = new Thickness(0, 0, 0, 5);

            return aDataGrid;
        }
        /// <summary>
        /// Shows a Name that MedicalRecordProvider recognises as a location id as its title; any
        /// other Name is shown as it stands. GetUpdateLocationText performs the reverse mapping
        /// when the study is saved.
        /// </summary>
        private string GetLocationText(XElement theLocation)
        {
            if (theLocation.Attribute("Name") == null) return "";
            else if (!MedicalRecordProvider.Instance.IsLocationId(theLocation.Attribute("Name").Value)) return theLocation.Attribute("Name").Value;
            return MedicalRecordProvider.Instance.GetLocationTitle(theLocation.Attribute("Name")).Value;
        }
        /// <summary>
        /// Returns one string per Aussage, or an empty array when there is no SituationVorOrt or it
        /// has no Aussage.
        /// </summary>
        private string[] GetLocationSceneText(XElement theLocation)
        {
            if (theLocation.Element("SituationVorOrt") == null) return new string[0];
            else if (theLocation.Element("SituationVorOrt").Elements("Aussage").Count() == 0) return new string[0];
            return theLocation.Element("SituationVorOrt").Elements("Aussage").Select(aStatement => aStatement.Value).ToArray();
        }
        private string GetLocationEinsatzartText(XElement theLocation)
        {
            if (theLocation.Attribute("Einsatzart") == null) return "";
            return theLocation.Attribute("Einsatzart").Value;
        }
        private Grid GetNewLocationData()
        {
            Grid aDataGrid = GetDataGridTemplate();
            AddDataGridNewLocationHeaderRow(aDataGrid);
            return aDataGrid;
        }
        /// <summary>
        /// The button spans columns 1 and 2 of a single auto-sized row. The bystander and comment
        /// variants below follow the same layout.
        /// </summary>
        protected void AddDataGridNewLocationHeaderRow(Grid theDataGrid)
        {
            theDataGrid.RowDefinitions.Add(GetAutoRowDefinition());

            TextBlock aNewButton = GetNewLocationHeader();
            Grid.SetColumn(aNewButton, 1);
            Grid.SetColumnSpan(aNewButton, 2);
            Grid.SetRow(aNewButton, 0);

            theDataGrid.Children.Add(aNewButton);
        }
        private TextBlock GetNewLocationHeader()
        {
            var aNewButton = new TextBlock();

            aNewButton.Text = "neuer Notfallort";
            aNewButton.SetResourceReference(TextBlock.StyleProperty, "myNewHeaderTextStyle");
            aNewButton.ToolTip = String.Format("neuen Block 'Notfallort' einfügen");
            aNewButton.MouseLeftButtonUp += NewLocationHeader_MouseLeftButtonUp;

            return aNewButton;
        }
        /// <summary>
        /// Inserts a blank location at the position of the button's own grid, which puts it
        /// directly above the button. The sender must be the button, sitting in a Grid that is
        /// itself a ListBox item.
        /// </summary>
        private void NewLocationHeader_MouseLeftButtonUp(object theSender, MouseButtonEventArgs e)
        {
            ListBox aParent   = ((((theSender as TextBlock).Parent as Grid)).Parent as ListBox);
            int     anIndex      = aParent.Items.IndexOf(((theSender as TextBlock).Parent as Grid));
                    
            // The template has an empty Name and one empty Aussage, so the new block shows blank
            // editors.
            XElement aLocation = new XElement("Notfallort", new XAttribute("Name", ""), new XElement("SituationVorOrt", new XElement("Aussage", "")));
            aParent.Items.Insert(anIndex, GetLocationData(aLocation));
        }
        /// <summary>
        /// Removes the grid that owns the clicked header from the list box. Its data is then absent
        /// from the next GetStudy call.
        /// </summary>
        private void DeleteableLocationHeader_MouseLeftButtonUp(object theSender, MouseButtonEventArgs e)
        {
            ListBox aParent = (((theSender as TextBlock).Parent as Grid)).Parent as ListBox;
            int     anIndex = aParent.Items.IndexOf(((theSender as TextBlock).Parent as Grid));

            aParent.Items.RemoveAt(anIndex);
        }
        private void UpdateDefaultLocationData(XElement theRecord, Grid theItem)
        {
            // The general block writes the scene text, whitespace-collapsed, as one top-level
            // SituationVorOrt element.
            theRecord.Add(new XElement("SituationVorOrt", Regex.Replace((theItem.Children[4] as TextBlock).Text, @"\s+", " ", RegexOptions.Multiline).Trim()));
        }
        private void UpdateLocationData(XElement theRecord, Grid theItem)
        {
            XElement aLocation = new XElement("Notfallort");
            // The Name attribute is always written, even when empty. A known location title is
            // replaced by its id.
            aLocation.Add(new XAttribute("Name", GetUpdateLocationText((theItem.Children[2] as TextBlock).Text)));
            if ((theItem.Children[6] as TextBlock).Text != "") aLocation.Add(new XAttribute("Einsatzart", (theItem.Children[6] as TextBlock).Text));

            XElement anElement = new XElement("SituationVorOrt");
            // Each line of the multi-line text becomes one Aussage, with whitespace collapsed and
            // trimmed. Empty text leaves an empty SituationVorOrt element, which is still added.
            if ((theItem.Children[4] as TextBlock).Text != "")
            {
                foreach (string aStatement in (theItem.Children[4] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                {
                    anElement.Add(new XElement("Aussage", Regex.Replace(aStatement, @"\s+", " ", RegexOptions.Multiline).Trim()));
                }
            }
            aLocation.Add(anElement);

            // The Notfallorte container is created only with the first location, so a study with
            // no editable locations has no Notfallorte element.
            if (theRecord.Element("Notfallorte") == null) theRecord.Add(new XElement("Notfallorte"));
            theRecord.Element("Notfallorte").Add(aLocation);
        }
        /// <summary>
        /// Text that MedicalRecordProvider recognises as a location title is mapped to its id;
        /// anything else is stored as typed.
        /// </summary>
        private string GetUpdateLocationText(string theLocationTitle)
        {
            if (!MedicalRecordProvider.Instance.IsLocationTitle(theLocationTitle)) return theLocationTitle;
            return MedicalRecordProvider.Instance.GetLocationId(new XAttribute("Title", theLocationTitle)).Value;
        }
        private Grid GetEmergencyData()
        {
            Grid aDataGrid = GetDataGridTemplate();
            AddDataGridGroupHeaderRow(aDataGrid, "Notfallarten");
            AddDataGridDataRow(aDataGrid, 1, "Notfallarten", new EmergencyTitlesEditor(GetListTextValue(GetEmergencyText())));

            return aDataGrid;
        }
        /// <summary>
        /// Builds one line per Notfallart as "Name" or "Name, Seitigkeit", with a known emergency
        /// id shown as its title. UpdateEmergencyData parses this same comma form back.
        /// </summary>
        private string[] GetEmergencyText()
        {
            if (myStudy.Element("Notfallarten") == null) return new string[0];
            else if (myStudy.Element("Notfallarten").Elements("Notfallart").Count() == 0) return new string[0];
            IList<string> anEmergencyTexts = new List<string>();
            foreach (var anEmergency in myStudy.Element("Notfallarten").Elements("Notfallart"))
            {
                String aName = "";
                if (anEmergency.Attribute("Name") != null)
                {
                    aName = MedicalRecordProvider.Instance.IsEmergencyId(anEmergency.Attribute("Name").Value) ? MedicalRecordProvider.Instance.GetEmergencyTitle(anEmergency.Attribute("Name")).Value : anEmergency.Attribute("Name").Value;
                }

                String aSide = anEmergency.Attribute("Seitigkeit") != null ? String.Format(", {0}", anEmergency.Attribute("Seitigkeit").Value)    : "";

                anEmergencyTexts.Add(String.Format("{0}{1}", aName, aSide));
            }

            return anEmergencyTexts.ToArray();
        }
        /// <summary>
        /// The Notfallarten element is added before the empty-text check, so it is present even
        /// when no emergency is listed.
        /// </summary>
        private void UpdateEmergencyData(XElement theRecord, Grid theItem)
        {
            theRecord.Add(new XElement("Notfallarten"));

            if ((theItem.Children[2] as TextBlock).Text == "") return;
            // Each line is split at commas. The first part, minus its first two characters,
            // becomes the Name, and a known title is mapped back to its id. The trimmed second
            // part becomes Seitigkeit, and any further parts are ignored. For example, "- Bruch,
            // links" gives Name from "Bruch" and Seitigkeit "links".
            string[] anEmergencies = (theItem.Children[2] as TextBlock).Text.Split(new string[] { Environment.NewLine } , StringSplitOptions.None);
            foreach (string anEmergency in anEmergencies)
            {
                XElement anEmergencyRecord = new XElement("Notfallart");
                string[] anEmergencyItems = anEmergency.Split(',');
                if (anEmergencyItems[0] != "") anEmergencyRecord.Add(new XAttribute("Name", GetUpdateEmergencyText(anEmergencyItems[0].Substring(2))));
                if (anEmergencyItems.Length > 1)
                    anEmergencyRecord.Add(new XAttribute("Seitigkeit", anEmergencyItems[1].Trim()));

                theRecord.Element("Notfallarten").Add(anEmergencyRecord);
            }
        }
        private string GetUpdateEmergencyText(string theEmergencyTitle)
        {
            if (!MedicalRecordProvider.Instance.IsEmergencyTitle(theEmergencyTitle)) return theEmergencyTitle;
            return MedicalRecordProvider.Instance.GetEmergencyId(new XAttribute("Title", theEmergencyTitle)).Value;
        }
        /// <summary>
        /// Adds one editable block per Mime, in document order.
        /// </summary>
        private void AddBystanders()
        {
            foreach (XElement aBystander in myStudy.Element("Mimen").Elements("Mime"))
            {
                AddEditViewDataRow(GetBystanderData(aBystander));
            }
        }
        private Grid GetNewBystanderData()
        {
            Grid aDataGrid = GetDataGridTemplate();
            AddDataGridNewBystanderHeaderRow(aDataGrid);
            return aDataGrid;
        }
        protected void AddDataGridNewBystanderHeaderRow(Grid theDataGrid)
        {
            theDataGrid.RowDefinitions.Add(GetAutoRowDefinition());

            TextBlock aNewButton = GetNewBystanderHeader();
            Grid.SetColumn(aNewButton, 1);
            Grid.SetColumnSpan(aNewButton, 2);
            Grid.SetRow(aNewButton, 0);

            theDataGrid.Children.Add(aNewButton);
        }
        private TextBlock GetNewBystanderHeader()
        {
            var aNewButton = new TextBlock();

            aNewButton.Text = "neuer Mime";
            aNewButton.SetResourceReference(TextBlock.StyleProperty, "myNewHeaderTextStyle");
            aNewButton.ToolTip = String.Format("neuen Block 'Mime' einfügen");
            aNewButton.MouseLeftButtonUp += NewBystanderHeader_MouseLeftButtonUp;

            return aNewButton;
        }
        /// <summary>
        /// Inserts a blank bystander above the button, with Rolle "Anwesender" and "-" for Alter
        /// and Geschlecht.
        /// </summary>
        private void NewBystanderHeader_MouseLeftButtonUp(object theSender, MouseButtonEventArgs e)
        {
            ListBox aParent   = ((((theSender as TextBlock).Parent as Grid)).Parent as ListBox);
            int     anIndex      = aParent.Items.IndexOf(((theSender as TextBlock).Parent as Grid));

            XElement aBystander = new XElement("Mime", new XAttribute("Rolle", "Anwesender"), new XAttribute("Alter", "-"), new XAttribute("Geschlecht", "-"));
            aParent.Items.Insert(anIndex, GetBystanderData(aBystander));
        }
        /// <summary>
        /// Rows 1 to 5 map to child indices 2, 4, 6, 8 and 10 in UpdateBystanderData. The Person
        /// row shows the Rolle attribute, while the Rolle row lists the Titel values of the Rolle
        /// element's Anweisung children.
        /// </summary>
        private Grid GetBystanderData(XElement theBystander)
        {
            Grid aDataGrid = GetDataGridTemplate();
            TextBlock aGroupHeader = AddDataGridDeleteableGroupHeaderRow(aDataGrid, "Mime");
            aGroupHeader.MouseLeftButtonUp += DeleteableBystanderHeader_MouseLeftButtonUp;
            AddDataGridDataRow(aDataGrid, 1, "Person"       , new BystanderPartEditor(      GetSingleLineTextValue(GetBystanderPersonText(theBystander))));
            AddDataGridDataRow(aDataGrid, 2, "Alter"        , new BystanderAgeEditor(       GetSingleLineTextValue(GetBystanderAgeText(theBystander))));
            AddDataGridDataRow(aDataGrid, 3, "Geschlecht"   , new BystanderSexEditor(       GetSingleLineTextValue(GetBystanderSexText(theBystander))));
            AddDataGridDataRow(aDataGrid, 4, "Darstellung"  , new BystanderMakeUpEditor(    GetListTextValue(GetBystanderMakeUpText(theBystander))));
            AddDataGridDataRow(aDataGrid, 5, "Rolle"        , new BystanderRoleEditor(      GetListTextValue(GetBystanderRoleText(theBystander))));
            aDataGrid.Margin = new Thickness(0, 0, 0, 5);

            return aDataGrid;
        }
        private string GetBystanderPersonText(XElement theBystander)
        {
            if (theBystander.Attribute("Rolle") == null) return "";
            else return theBystander.Attribute("Rolle").Value;
        }
        private string GetBystanderAgeText(XElement theBystander)
        {
            if (theBystander.Attribute("Alter") == null) return "";
            else return theBystander.Attribute("Alter").Value;
        }
        private string GetBystanderSexText(XElement theBystander)
        {
            if (theBystander.Attribute("Geschlecht") == null) return "";
            else return theBystander.Attribute("Geschlecht").Value;
        }
        /// <summary>
        /// Lists the Titel of each Anweisung under Darstellung, skipping Anweisung elements that
        /// have no Titel. The result is empty when Darstellung is missing.
        /// </summary>
        private string[] GetBystanderMakeUpText(XElement theBystander)
        {
            if (theBystander.Element("Darstellung") == null) return new string[0];
            else if (theBystander.Element("Darstellung").Elements("Anweisung").Where(aStatement => (aStatement.Attribute("Titel") != null)).Count() == 0) return new string[0];
            return theBystander.Element("Darstellung").Elements("Anweisung").Where(aStatement => (aStatement.Attribute("Titel") != null)).Select(aStatement => aStatement.Attribute("Titel").Value).ToArray();
        }
        /// <summary>
        /// Same as the make-up reader, but for Anweisung elements under the Rolle child element.
        /// </summary>
        private string[] GetBystanderRoleText(XElement theBystander)
        {
            if (theBystander.Element("Rolle") == null) return new string[0];
            else if (theBystander.Element("Rolle").Elements("Anweisung").Where(aStatement => (aStatement.Attribute("Titel") != null)).Count() == 0) return new string[0];
            return theBystander.Element("Rolle").Elements("Anweisung").Where(aStatement => (aStatement.Attribute("Titel") != null)).Select(aStatement => aStatement.Attribute("Titel").Value).ToArray();
        }
        private void DeleteableBystanderHeader_MouseLeftButtonUp(object theSender, MouseButtonEventArgs e)
        {
            ListBox aParent = (((theSender as TextBlock).Parent as Grid)).Parent as ListBox;
            int     anIndex = aParent.Items.IndexOf(((theSender as TextBlock).Parent as Grid));

            aParent.Items.RemoveAt(anIndex);
        }
        /// <summary>
        /// Rolle, Alter and Geschlecht are always written, even when empty. The Darstellung and
        /// Rolle child elements are added only when their text is non-empty. The Mimen container is
        /// created lazily, in the same way as Notfallorte.
        /// </summary>
        private void UpdateBystanderData(XElement theRecord, Grid theItem)
        {
            XElement aBystander = new XElement("Mime");
            aBystander.Add(new XAttribute("Rolle", (theItem.Children[2] as TextBlock).Text));
            aBystander.Add(new XAttribute("Alter", (theItem.Children[4] as TextBlock).Text));
            aBystander.Add(new XAttribute("Geschlecht", (theItem.Children[6] as TextBlock).Text));
            if ((theItem.Children[8]  as TextBlock).Text != "") aBystander.Add(GetBystanderMakeUp(theItem));
            if ((theItem.Children[10] as TextBlock).Text != "") aBystander.Add(GetBystanderPart(theItem));
            if (theRecord.Element("Mimen") == null) theRecord.Add(new XElement("Mimen"));
            theRecord.Element("Mimen").Add(aBystander);
        }
        /// <summary>
        /// One Anweisung per line, with the first two characters of each line dropped. Lines
        /// shorter than two characters are skipped, so blank lines do not produce entries.
        /// </summary>
        private XElement GetBystanderMakeUp(Grid theItem)
        {
            XElement aMakeUp = new XElement("Darstellung");
            foreach (string aStatement in (theItem.Children[8] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
            {
                if (aStatement.Length < 2) continue;
                aMakeUp.Add(new XElement("Anweisung", new XAttribute("Titel", aStatement.Substring(2))));
            }

            return aMakeUp;
        }
        /// <summary>
        /// Same line handling as GetBystanderMakeUp, applied to the role list in child index 10.
        /// </summary>
        private XElement GetBystanderPart(Grid theItem)
        {
            XElement aRole = new XElement("Rolle");
            foreach (string aStatement in (theItem.Children[10] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
            {
                if (aStatement.Length < 2) continue;
                aRole.Add(new XElement("Anweisung", new XAttribute("Titel", aStatement.Substring(2))));
            }

            return aRole;
        }

        /// <summary>
        /// Comments are direct Kommentar children of the study root; they are not wrapped in a
        /// container.
        /// </summary>
        private void AddComments()
        {
            foreach (XElement aComment in myStudy.Elements("Kommentar"))
            {
                AddEditViewDataRow(GetCommentData(aComment));
            }
        }
        private Grid GetNewCommentData()
        {
            Grid aDataGrid = GetDataGridTemplate();
            AddDataGridNewCommentHeaderRow(aDataGrid);
            return aDataGrid;
        }
        protected void AddDataGridNewCommentHeaderRow(Grid theDataGrid)
        {
            theDataGrid.RowDefinitions.Add(GetAutoRowDefinition());

            TextBlock aNewButton = GetNewCommentHeader();
            Grid.SetColumn(aNewButton, 1);
            Grid.SetColumnSpan(aNewButton, 2);
            Grid.SetRow(aNewButton, 0);

            theDataGrid.Children.Add(aNewButton);
        }
        private TextBlock GetNewCommentHeader()
        {
            var aNewButton = new TextBlock();

            aNewButton.Text = "neuer Kommentar";
            aNewButton.SetResourceReference(TextBlock.StyleProperty, "myNewHeaderTextStyle");
            aNewButton.ToolTip = String.Format("neuen Block 'Kommentar' einfügen");
            aNewButton.MouseLeftButtonUp += NewCommentHeader_MouseLeftButtonUp;

            return aNewButton;
        }
        private void NewCommentHeader_MouseLeftButtonUp(object theSender, MouseButtonEventArgs e)
        {
            ListBox aParent   = ((((theSender as TextBlock).Parent as Grid)).Parent as ListBox);
            int     anIndex      = aParent.Items.IndexOf(((theSender as TextBlock).Parent as Grid));

            // A Kommentar with no Bemerkung children shows an empty title and an empty text.
            XElement aComment = new XElement("Kommentar");
            aParent.Items.Insert(anIndex, GetCommentData(aComment));
        }
        private Grid GetCommentData(XElement theComment)
        {
            Grid aDataGrid = GetDataGridTemplate();
            TextBlock aGroupHeader = AddDataGridDeleteableGroupHeaderRow(aDataGrid, "Kommentar");
            aGroupHeader.MouseLeftButtonUp += DeleteableCommentHeader_MouseLeftButtonUp;
            AddDataGridDataRow(aDataGrid, 1, "Titel"    , new CommentTitleEditor(    GetSingleLineTextValue(GetCommentTitelText(theComment))));
            AddDataGridDataRow(aDataGrid, 2, "Bemerkung", new CommentStatementEditor(GetMultiLineTextValue(GetCommentStatementText(theComment))));
            aDataGrid.Margin = new Thickness(0, 0, 0, 5);

            return aDataGrid;
        }
        /// <summary>
        /// The title is stored as a Titel attribute on the first Bemerkung only, and titles on
        /// later Bemerkung elements are not read.
        /// </summary>
        private string GetCommentTitelText(XElement theComment)
        {
            if (theComment.Elements("Bemerkung").Count() == 0) return "";
            else if (theComment.Elements("Bemerkung").First().Attribute("Titel") == null) return "";
            else return theComment.Elements("Bemerkung").First().Attribute("Titel").Value;
        }
        private string[] GetCommentStatementText(XElement theComment)
        {
            if (theComment.Elements("Bemerkung").Count() == 0) return new string[0];
            // Returns one line per Bemerkung, including a Bemerkung that carries only the title
            // attribute.
            return theComment.Elements("Bemerkung").Select(aStatement => aStatement.Value).ToArray();
        }
        private void DeleteableCommentHeader_MouseLeftButtonUp(object theSender, MouseButtonEventArgs e)
        {
            ListBox aParent = (((theSender as TextBlock).Parent as Grid)).Parent as ListBox;
            int    anIndex = aParent.Items.IndexOf(((theSender as TextBlock).Parent as Grid));

            aParent.Items.RemoveAt(anIndex);
        }
        /// <summary>
        /// The statements must be added before the title, because AddCommentTitle attaches the
        /// title to the first Bemerkung if one exists. For example, title "T" with text "a" and "b"
        /// on two lines gives a first Bemerkung with Titel "T" and text "a", then a second
        /// Bemerkung with text "b". A block with both fields empty still adds an empty Kommentar.
        /// </summary>
        private void UpdateCommentData(XElement theRecord, Grid theItem)
        {
            XElement aComment = new XElement("Kommentar");
            if ((theItem.Children[4] as TextBlock).Text != "") AddCommentStatements(aComment, theItem);
            if ((theItem.Children[2] as TextBlock).Text != "") AddCommentTitle(aComment, theItem);
            theRecord.Add(aComment);
        }
        private void AddCommentStatements(XElement theComment, Grid theItem)
        {
            // Lines are kept exactly as typed, with no whitespace collapsing, unlike the location
            // and announcement texts.
            string[] aMessages = (theItem.Children[4] as TextBlock).Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            foreach (string aItem in aMessages)
            {
                theComment.Add(new XElement("Bemerkung", aItem));
            }
        }
        private void AddCommentTitle(XElement theComment, Grid theItem)
        {
            // When there are no statements, the title gets its own Bemerkung with no text.
            if (theComment.Elements("Bemerkung").Any()) theComment.Elements("Bemerkung").First().Add(new XAttribute("Titel", (theItem.Children[2] as TextBlock).Text));
            else theComment.Add(new XElement("Bemerkung", new XAttribute("Titel", (theItem.Children[2] as TextBlock).Text)));
        }

        /// <summary>
        /// Writes a single Historie with one Version that records the current user name from the
        /// environment and the current date and time. Any history in the loaded study is not
        /// copied, because GetStudy starts from a new element.
        /// </summary>
        private void SetStudyHistory(XElement aStudy)
        {
            XElement aHistory = new XElement("Historie");
            XElement aVersion = new XElement("Version");
            aVersion.Add(new XAttribute("Release", "0.1"));
            aVersion.Add(new XAttribute("Autor"  , System.Environment.GetEnvironmentVariable("USERNAME")));
            aVersion.Add(new XAttribute("Datum"  , DateTime.Now.ToString("yyyy-MM-dd")));
            aVersion.Add(new XAttribute("Bemerkung", String.Format("created/recreated by Rescue Training Center - Study Studio at {0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))));
            aHistory.Add(aVersion);
            aStudy.Add(aHistory);
        }
    }

}
