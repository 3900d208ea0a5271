using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow
    {
        #region fields (the training and the exercise opened from their lists)

        private Training myTraining = null;

        private Exercise myExercise = null;

        #endregion

        #region trainings: lists (all, user, archive), sequences, documents for a qualification

        /// <summary>
        /// The lists are filled when the tab is first shown, after the window's start has loaded the
        /// case studies: reading the trainings list loads TrainingsProvider, which adds the case
        /// studies of each training to MedicalRecordProvider.
        /// </summary>
        private void myTrainingsPanel_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            if (myTrainingsListBox.ItemsSource != null) return;

            myTrainingQualificationComboBox.ItemsSource = QualificationListProvider.TitleItems;
            myTrainingQualificationComboBox.SelectedIndex = Array.IndexOf(QualificationProvider.Instance.QualificationIds, QualificationProvider.Instance.DefaultQualificationId);

            myTrainingsListBox.ItemsSource = TrainingsListProvider.TitleItems;
            myUserTrainingsListBox.ItemsSource = TrainingsListProvider.UserTitleItems;

            TrainingsArchiveListProvider aArchiveListProvider = new TrainingsArchiveListProvider();
            myTrainingsArchivePoolListBox.ItemsSource = aArchiveListProvider.PoolItems;
            myTrainingsArchiveUsedListBox.ItemsSource = aArchiveListProvider.UsedItems;
        }

        /// <summary>
        /// Opens the selected training and lists its sequences, faulty ones marked; a training file
        /// that could not be read (Error) opens nothing.
        /// </summary>
        private void myTrainingsListBox_SelectionChanged(object sender, SelectionChangedEventArgs theEventArguments)
        {
            XElement aTitleItem = (sender as ListBox).SelectedItem as XElement;
            if (aTitleItem == null) return;

            myTraining = aTitleItem.Element("Error") == null ? new Training(aTitleItem.Element("DataFilePath").Value) : null;
            myTrainingSequencesListBox.ItemsSource = myTraining == null ? null : new TrainingSequenceListProvider(myTraining).TitleItems;
        }

        /// <summary>
        /// The button's Tag names the document: TrainingScripts, TrainingDataPages, TrainingCallSheets
        /// or TrainingProcessings.
        /// </summary>
        private void myTrainingDocumentButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (myTraining == null) return;

            myBrowser.Navigate((string)(sender as Button).Tag, myTraining, (myTrainingQualificationComboBox.SelectedItem as XElement).Element("Title").Value);
        }

        #endregion

        #region exercises: lists (all, user, archive), actors, documents for a qualification

        /// <summary>
        /// As for trainings: reading the exercises list loads ExercisesProvider, which adds the case
        /// studies of each exercise to MedicalRecordProvider.
        /// </summary>
        private void myExercisesPanel_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            if (myExercisesListBox.ItemsSource != null) return;

            myExerciseQualificationComboBox.ItemsSource = QualificationListProvider.TitleItems;
            myExerciseQualificationComboBox.SelectedIndex = Array.IndexOf(QualificationProvider.Instance.QualificationIds, QualificationProvider.Instance.DefaultQualificationId);

            myExercisesListBox.ItemsSource = ExercisesListProvider.TitleItems;
            myUserExercisesListBox.ItemsSource = ExercisesListProvider.UserTitleItems;

            ExercisesArchiveListProvider aArchiveListProvider = new ExercisesArchiveListProvider();
            myExercisesArchivePoolListBox.ItemsSource = aArchiveListProvider.PoolItems;
            myExercisesArchiveUsedListBox.ItemsSource = aArchiveListProvider.UsedItems;
        }

        private void myExercisesListBox_SelectionChanged(object sender, SelectionChangedEventArgs theEventArguments)
        {
            XElement aTitleItem = (sender as ListBox).SelectedItem as XElement;
            if (aTitleItem == null) return;

            myExercise = aTitleItem.Element("Error") == null ? new Exercise(aTitleItem.Element("DataFilePath").Value) : null;
            myExerciseSequencesListBox.ItemsSource = myExercise == null ? null : new ExerciseSequenceListProvider(myExercise).TitleItems;
        }

        /// <summary>
        /// The button's Tag names the document: ExerciseScripts, ExerciseDataPages, ExerciseCallSheets
        /// or ExerciseProcessings.
        /// </summary>
        private void myExerciseDocumentButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (myExercise == null) return;

            myBrowser.Navigate((string)(sender as Button).Tag, myExercise, (myExerciseQualificationComboBox.SelectedItem as XElement).Element("Title").Value);
        }

        #endregion
    }
}
