/*
 * Fills and serves two panels of the studio window: the information manager's list, table and view
 * title lists, and the XML artefact browser of categories, their title items and their XML trees.
 * Loading the grid fills both once, and the check box switches the title sources. A double-click
 * sends the choice to myBrowser: information data through its list stylesheet, an artefact as the
 * XML tree of a whole file or of the element its query selects.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow
    {
        #region information manager: list, table and view titles

        /// <summary>
        /// The tab's content is loaded again each time the tab is selected; the lists are filled once,
        /// so a chosen category and its title items stay.
        /// </summary>
        private void myInformationGrid_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            // The category combo box's items double as the filled-once flag: a second Loaded, with
            // the tab selected again, returns here and keeps the chosen category and its shown
            // title items.
            if (myXmlArtefactCategoryComboBox.ItemsSource != null) return;

            // SetInformationTitles reads the check box, so the first fill follows its state at
            // load time.
            SetInformationTitles();
            myXmlArtefactCategoryComboBox.ItemsSource = XmlArtefactListProvider.CategoryTitleItems;
        }

        private void myInformationAllTitlesCheckBox_Changed(object sender, RoutedEventArgs theEventArguments)
        {
            SetInformationTitles();
        }

        /// <summary>
        /// The manager titles leave out the items for administrators; the check box shows all titles.
        /// </summary>
        private void SetInformationTitles()
        {
            // IsChecked is a nullable bool and only true selects all titles, so both false and an
            // unset null state give the manager titles.
            if (myInformationAllTitlesCheckBox.IsChecked == true)
            {
                myInformationListTitlesListBox.ItemsSource = InformationProvider.Instance.ListTitles;
                myInformationTableTitlesListBox.ItemsSource = InformationProvider.Instance.TableTitles;
                myInformationViewTitlesListBox.ItemsSource = InformationProvider.Instance.ViewTitles;
            }
            else
            {
                myInformationListTitlesListBox.ItemsSource = InformationProvider.Instance.ListManagerTitles;
                myInformationTableTitlesListBox.ItemsSource = InformationProvider.Instance.TableManagerTitles;
                myInformationViewTitlesListBox.ItemsSource = InformationProvider.Instance.ViewManagerTitles;
            }
        }

        private void myInformationListTitlesListBox_MouseDoubleClick(object sender, MouseButtonEventArgs theEventArguments)
        {
            // SelectedItem as string gives null when nothing is selected, for example after a
            // double-click on empty list space, and NavigateInformation then does nothing.
            NavigateInformation("List", myInformationListTitlesListBox.SelectedItem as string);
        }

        private void myInformationTableTitlesListBox_MouseDoubleClick(object sender, MouseButtonEventArgs theEventArguments)
        {
            NavigateInformation("Table", myInformationTableTitlesListBox.SelectedItem as string);
        }

        private void myInformationViewTitlesListBox_MouseDoubleClick(object sender, MouseButtonEventArgs theEventArguments)
        {
            NavigateInformation("View", myInformationViewTitlesListBox.SelectedItem as string);
        }

        /// <summary>
        /// Shows the data of the item through its list stylesheet; the entries of the document link
        /// to their item documents ("Information.&lt;Type&gt;.&lt;Id&gt;::&lt;item title&gt;").
        /// </summary>
        private void NavigateInformation(string theType, string theTitle)
        {
            if (theTitle == null) return;

            // The data and the stylesheet are both looked up by the same type and title, for
            // example "Table" with the double-clicked table title.
            myBrowser.Navigate("XmlData", InformationProvider.Instance.GetInformationDataByTitle(theType, theTitle), InformationProvider.Instance.GetListXsltFileInfoByTitle(theType, theTitle));
        }

        #endregion

        #region XML artefacts: categories, title items and their XML trees

        private void myXmlArtefactCategoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs theEventArguments)
        {
            // The text of the category item's Name element, for example "Locations", picks the
            // provider method in GetXmlArtefactTitleItems.
            myXmlArtefactListBox.ItemsSource = GetXmlArtefactTitleItems(((XElement)myXmlArtefactCategoryComboBox.SelectedItem).Element("Name").Value);
        }

        /// <summary>
        /// Maps each of the eleven known category names to its XmlArtefactListProvider getter by
        /// exact, case-sensitive comparison, and the first match returns.
        /// </summary>
        private IList<XElement> GetXmlArtefactTitleItems(string theCategoryName)
        {
            if (theCategoryName == "Emergencys") return XmlArtefactListProvider.GetEmergencysTitleItems();
            if (theCategoryName == "Locations") return XmlArtefactListProvider.GetLocationsTitleItems();
            if (theCategoryName == "Positions") return XmlArtefactListProvider.GetPositionsTitleItems();
            if (theCategoryName == "Studys") return XmlArtefactListProvider.GetStudysTitleItems();
            if (theCategoryName == "SanExercise") return XmlArtefactListProvider.GetSanExerciseTitleItems();
            if (theCategoryName == "SupplementFractures") return XmlArtefactListProvider.GetSupplementFracturesTitleItems();
            if (theCategoryName == "SupplementGlossary") return XmlArtefactListProvider.GetSupplementGlossaryTitleItems();
            if (theCategoryName == "SupplementInfections") return XmlArtefactListProvider.GetSupplementInfectionsTitleItems();
            if (theCategoryName == "SupplementNotes") return XmlArtefactListProvider.GetSupplementNotesTitleItems();
            if (theCategoryName == "SupplementParasite") return XmlArtefactListProvider.GetSupplementParasiteTitleItems();
            if (theCategoryName == "SupplementPoisoning") return XmlArtefactListProvider.GetSupplementPoisoningTitleItems();
            // Any other name, including one that differs only in case, raises an exception rather
            // than giving an empty list.
            throw new ArgumentOutOfRangeException("theCategoryName", string.Format("Die XML-Artefakt-Kategorie '{0}' ist unbekannt.", theCategoryName));
        }

        /// <summary>
        /// A whole file (query "/", the archive files) opens by its path; an entry of a catalogue
        /// opens as the element its query string selects.
        /// </summary>
        private void myXmlArtefactListBox_MouseDoubleClick(object sender, MouseButtonEventArgs theEventArguments)
        {
            // The items are XElement title items with Path and QueryString children; with nothing
            // selected this gives null and the click is ignored.
            XElement aItem = myXmlArtefactListBox.SelectedItem as XElement;
            if (aItem == null) return;

            // For a query other than "/", the file at Path is loaded and the XPath query picks its
            // first matching element, such as one catalogue entry; no stylesheet is passed.
            if (aItem.Element("QueryString").Value == "/")
                myBrowser.Navigate("XmlTree::" + aItem.Element("Path").Value);
            else
                myBrowser.Navigate("XmlTree", XElement.Load(aItem.Element("Path").Value).XPathSelectElement(aItem.Element("QueryString").Value), null);
        }

        #endregion
    }
}
