using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow
    {
        #region edit: the form of a study or an emergency

        /// <summary>
        /// The open form (StudyEditView or EmergencyEditView), null while none is open. It stays in the
        /// selection area, so it is still seen while a field editor takes the browser's place.
        /// </summary>
        private EditView myEditView = null;

        /// <summary>
        /// The Inspect mode of the open form: "New" for a new record, "ChangeCopy" for a changed copy of
        /// an opened one; both need a title and an ID not yet in use. A record of the user's own data opens
        /// in "Change", so that it is saved again under its own title and replaces its file.
        /// </summary>
        private string myEditMode = null;

        private void myEditStudyComboBox_DropDownOpened(object sender, EventArgs theEventArguments)
        {
            myEditStudyComboBox.ItemsSource = MedicalRecordProvider.Instance.StudyTitles.Where(aTitle => !Regex.IsMatch(aTitle.Value, @"^Notfallart--.*[.]xml$")).Select(aTitle => aTitle.Value).OrderBy(aTitle => aTitle).ToList();
        }

        /// <summary>
        /// An emergency file the catalogue could not read is listed as a study titled by its file
        /// name, "Notfallart--*.xml" (a study file likewise as "Fallbeispiel--*.xml" in the study
        /// list): opened by that title, the form loads the file again.
        /// </summary>
        private void myEditEmergencyComboBox_DropDownOpened(object sender, EventArgs theEventArguments)
        {
            myEditEmergencyComboBox.ItemsSource = MedicalRecordProvider.Instance.EmergencyTitles.Concat(MedicalRecordProvider.Instance.StudyTitles.Where(aTitle => Regex.IsMatch(aTitle.Value, @"^Notfallart--.*[.]xml$"))).Select(aTitle => aTitle.Value).OrderBy(aTitle => aTitle).ToList();
        }

        private void myNewStudyButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            ShowEditView(new StudyEditView(), "New");
        }

        private void myOpenStudyButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (myEditStudyComboBox.SelectedItem == null)
            {
                MessageBox.Show("Bitte wählen Sie ein Fallbeispiel aus der Liste.", "Fallbeispiel öffnen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string aStudyTitle = myEditStudyComboBox.SelectedItem as string;
            ShowEditView(new StudyEditView(aStudyTitle), MedicalRecordProvider.Instance.IsStudyUserDefined(aStudyTitle) ? "Change" : "ChangeCopy");
        }

        private void myNewEmergencyButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            ShowEditView(new EmergencyEditView(), "New");
        }

        private void myOpenEmergencyButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (myEditEmergencyComboBox.SelectedItem == null)
            {
                MessageBox.Show("Bitte wählen Sie eine Notfallart aus der Liste.", "Notfallart öffnen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string anEmergencyTitle = myEditEmergencyComboBox.SelectedItem as string;
            ShowEditView(new EmergencyEditView(anEmergencyTitle), MedicalRecordProvider.Instance.IsEmergencyTitle(anEmergencyTitle) && MedicalRecordProvider.Instance.IsEmergencyUserDefined(anEmergencyTitle) ? "Change" : "ChangeCopy");
        }

        private void ShowEditView(EditView theEditView, string theEditMode)
        {
            myEditView = theEditView;
            myEditMode = theEditMode;
            myEditViewContentControl.Content = myEditView;
            myEditErrorsListBox.ItemsSource = null;
            mySaveEditButton.IsEnabled = true;
        }

        #endregion

        #region edit: check and save into the user folder

        /// <summary>
        /// The record is built from the form, inspected and validated; with errors they are listed and
        /// nothing is saved. A clean record goes to Data-User\Fallbeispiele, where MedicalRecordProvider
        /// reads it, and the catalogues are reloaded so the lists show it.
        /// </summary>
        private void mySaveEditButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            XElement aRecord;
            XElement[] anErrors;
            string aDataFilePath;

            if (myEditView is StudyEditView)
            {
                aRecord = (myEditView as StudyEditView).GetStudy();
                anErrors = new XElement[] { Study.Inspect(aRecord, myEditMode), Study.Validate(aRecord) };
            }
            else
            {
                aRecord = (myEditView as EmergencyEditView).GetEmergency();
                anErrors = new XElement[] { Emergency.Inspect(aRecord, myEditMode), Emergency.Validate(aRecord) };
            }

            myEditErrorsListBox.ItemsSource = anErrors.Where(aErrors => aErrors != null).SelectMany(aErrors => aErrors.Elements("Error")).Select(aError => aError.Value).ToList();
            if (anErrors.Any(aErrors => aErrors != null))
                return;

            Directory.CreateDirectory(string.Format("{0}\\Data-User\\Fallbeispiele", PathProvider.Instance.ApplicationRootDirectoryPath));
            aDataFilePath = string.Format("{0}\\Data-User\\Fallbeispiele\\{1}--{2}.xml", PathProvider.Instance.ApplicationRootDirectoryPath, aRecord.Name.LocalName, aRecord.Attribute("Name").Value);
            if (myEditView is StudyEditView)
                Study.Save(aRecord, aDataFilePath);
            else
                Emergency.Save(aRecord, aDataFilePath);

            MedicalRecordProvider.Instance.ReloadData();
            // The reload drops the case studies of the trainings and exercises: their providers add them again.
            TrainingsProvider.Instance.ReloadData();
            ExercisesProvider.Instance.ReloadData();

            myEditView = null;
            myEditViewContentControl.Content = null;
            mySaveEditButton.IsEnabled = false;
            MessageBox.Show(string.Format("'{0}' wurde gespeichert:\n{1}", aRecord.Attribute("Titel").Value, aDataFilePath), "Prüfen und speichern", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #endregion
    }
}
