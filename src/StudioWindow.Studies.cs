using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow
    {
        #region fields (the study record the presentation slides show)

        private string myPresentationStudyTitle = null;

        private XElement myPresentationRecord = null;

        #endregion

        #region studies: list, location, qualification, laterality, stress factors, documents

        /// <summary>
        /// The study list is read each time the tab is shown, so studies added meanwhile (trainings,
        /// exercises, the editor) are listed; the other lists are filled once.
        /// </summary>
        private void myStudiesPanel_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            myStudiesListBox.ItemsSource = StudyListProvider.TitleItems;
            if (myStudyQualificationComboBox.ItemsSource != null) return;

            myStudyQualificationComboBox.ItemsSource = QualificationListProvider.TitleItems;
            myStudyQualificationComboBox.SelectedIndex = Array.IndexOf(QualificationProvider.Instance.QualificationIds, QualificationProvider.Instance.DefaultQualificationId);
            myStudyLateralityComboBox.ItemsSource = LateralityListProvider.TitleItems;
            myStudyLateralityComboBox.SelectedIndex = MedicalRecordProvider.Instance.LateralityTitles.Select(aTitle => aTitle.Value).ToList().IndexOf(MedicalRecordProvider.Instance.DefaultLaterality);
            myStudyStressFactorsListBox.ItemsSource = StressFactorListProvider.TitleItems;
        }

        /// <summary>
        /// Lists the locations of the selected study: "allgemein" first (a location of every study),
        /// then its own. A study file that could not be read (Error) has none.
        /// </summary>
        private void myStudiesListBox_SelectionChanged(object sender, SelectionChangedEventArgs theEventArguments)
        {
            string aStudyTitle = SelectedStudyTitle;
            if (aStudyTitle == null)
            {
                myStudyLocationComboBox.ItemsSource = null;
                return;
            }

            List<string> aLocationTitles = new List<string> { "allgemein" };
            IEnumerable<XAttribute> aStudyLocationTitles = MedicalRecordProvider.Instance.GetLocationTitles(aStudyTitle);
            if (aStudyLocationTitles != null) aLocationTitles.AddRange(aStudyLocationTitles.Select(aTitle => aTitle.Value));
            myStudyLocationComboBox.ItemsSource = aLocationTitles;
            myStudyLocationComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The button's Tag names the document: StudyScript, StudyCallSheet or StudyProcessing.
        /// </summary>
        private void myStudyDocumentButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (SelectedStudyTitle == null) return;

            myBrowser.Navigate(string.Format("{0}::{1}", (string)(sender as Button).Tag, SelectedStudyTitle), SelectedLocationTitle, SelectedQualificationTitle, SelectedLateralityTitle, SelectedStressFactorsTitles);
        }

        private void myStudyDataPageButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (SelectedStudyTitle == null) return;

            myBrowser.Navigate(string.Format("StudyDataPage::{0}", SelectedStudyTitle));
        }

        /// <summary>
        /// The slides show the study's script record for the selection; it is kept for the slides'
        /// links (myBrowser_PresentationLinkClicked).
        /// </summary>
        private void myStudyPresentationButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (SelectedStudyTitle == null) return;

            myPresentationStudyTitle = SelectedStudyTitle;
            myPresentationRecord = new MedicalRecordFactory().GetStudyScriptData(SelectedStudyTitle, SelectedLocationTitle, SelectedQualificationTitle, SelectedLateralityTitle, SelectedStressFactorsTitles);
            myBrowser.Navigate(string.Format("StudyPresentation::{0}##Deckblatt", myPresentationStudyTitle), myPresentationRecord);
        }

        private string SelectedStudyTitle
        {
            get
            {
                XElement aTitleItem = myStudiesListBox.SelectedItem as XElement;
                return aTitleItem == null || aTitleItem.Element("Error") != null ? null : aTitleItem.Element("Title").Value;
            }
        }

        private string SelectedLocationTitle { get { return myStudyLocationComboBox.SelectedItem as string; } }

        private string SelectedQualificationTitle { get { return (myStudyQualificationComboBox.SelectedItem as XElement).Element("Title").Value; } }

        private string SelectedLateralityTitle { get { return (myStudyLateralityComboBox.SelectedItem as XElement).Element("Title").Value; } }

        private string[] SelectedStressFactorsTitles { get { return myStudyStressFactorsListBox.SelectedItems.Cast<XElement>().Select(aItem => aItem.Element("Title").Value).ToArray(); } }

        #endregion

        #region study search

        /// <summary>
        /// Searches the index the product data's query run writes (Data\Query\StudyQueryData.xml):
        /// a regular expression, "&amp;" for AND, with or without the found texts.
        /// </summary>
        private void myStudySearchButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            myBrowser.Navigate("FlowDocument", XElement.Parse(StudyQueryXamlEngine.GetQueryXamlDocument(myStudySearchTextBox.Text, myStudySearchDetailsCheckBox.IsChecked == true)), null);
        }

        #endregion
    }
}
