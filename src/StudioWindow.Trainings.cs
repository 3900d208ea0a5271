using System;
using System.IO;
using System.Linq;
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

        #region trainings: compose from the Fallbeispiele selection, save into the user trainings

        /// <summary>
        /// The training the fields and the descriptions show. They are filled anew only for another
        /// training, so text typed meanwhile stays while the Fallbeispiele tab is used.
        /// </summary>
        private Training myComposedTraining = null;

        /// <summary>
        /// Composes the training opened from a list or made new: the fields show its title, author and
        /// information file, the list its sequences as their descriptions.
        /// </summary>
        private void myTrainingComposePanel_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            if (myTraining == null || myTraining == myComposedTraining) return;

            myComposedTraining = myTraining;
            myTrainingTitleTextBox.Text = myTraining.Title;
            myTrainingCreatorTextBox.Text = myTraining.Creator;
            myTrainingInformationFileNameTextBox.Text = myTraining.InformationFileName;
            ShowTrainingSequences(-1);
        }

        private void myNewTrainingButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            myTraining = myComposedTraining = new Training();
            myTrainingTitleTextBox.Text = myTrainingCreatorTextBox.Text = myTrainingInformationFileNameTextBox.Text = "";
            ShowTrainingSequences(-1);
        }

        private void myAddTrainingSequenceButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (myTraining == null || SelectedStudyTitle == null) return;

            myTraining.AddSequence(Training.CreateScene(SelectedStudyTitle, SelectedLocationTitle, SelectedLateralityTitle, SelectedSequenceStressFactorsTitles));
            ShowTrainingSequences(myTraining.Sequences.Count() - 1);
        }

        private void myReplaceTrainingSequenceButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            int anIndex = myTrainingDescriptionsListBox.SelectedIndex;
            if (anIndex < 0 || SelectedStudyTitle == null) return;

            myTraining.ReplaceSequence(anIndex, Training.CreateScene(SelectedStudyTitle, SelectedLocationTitle, SelectedLateralityTitle, SelectedSequenceStressFactorsTitles));
            ShowTrainingSequences(anIndex);
        }

        private void myRemoveTrainingSequenceButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (myTrainingDescriptionsListBox.SelectedIndex < 0) return;

            myTraining.RemoveSequence(myTrainingDescriptionsListBox.SelectedIndex);
            ShowTrainingSequences(-1);
        }

        private void myMoveUpTrainingSequenceButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            int anIndex = myTrainingDescriptionsListBox.SelectedIndex;
            if (anIndex < 1) return;

            myTraining.ToggleSequences(anIndex - 1, anIndex);
            ShowTrainingSequences(anIndex - 1);
        }

        private void myTrainingDescriptionsListBox_SelectionChanged(object sender, SelectionChangedEventArgs theEventArguments)
        {
            if (myTrainingDescriptionsListBox.SelectedItem == null) return;

            ShowSequenceDescription(myTrainingDescriptionsListBox.SelectedItem as XElement);
        }

        /// <summary>
        /// Saved as TrainingsProvider reads the user trainings: Data-User\Trainings\&lt;Name&gt;\Fallsammlung--&lt;Name&gt;.xml,
        /// the name made of the title (a title that makes no name is refused); the Benutzer list then shows it,
        /// faulty or not, while the user data are switched on.
        /// </summary>
        private void mySaveTrainingButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (myTraining == null || NameGenerator.GetName(myTrainingTitleTextBox.Text) == "") return;

            SaveComposition(myTraining, myTraining.WriteDocument, myTrainingTitleTextBox.Text, myTrainingCreatorTextBox.Text, myTrainingInformationFileNameTextBox.Text, TrainingsProvider.Instance.UserTrainingsDataRootDirectoryPath);
            if (TrainingsProvider.Instance.WithUserData) TrainingsProvider.Instance.ReloadUserData();
            ShowTrainingsLists();
        }

        /// <summary>
        /// Both sequence lists of the training: the one of the documents (faulty sequences marked) and the
        /// descriptions of the composition, of which the given one is selected (-1: none).
        /// </summary>
        private void ShowTrainingSequences(int theSelectedIndex)
        {
            myTrainingSequencesListBox.ItemsSource = new TrainingSequenceListProvider(myTraining).TitleItems;
            myTrainingDescriptionsListBox.ItemsSource = myTraining.Sequences == null ? null : Enumerable.Range(0, myTraining.Sequences.Count()).Select(aIndex => myTraining.CreateSceneSequenceDescription(aIndex)).ToList();
            myTrainingDescriptionsListBox.SelectedIndex = theSelectedIndex;
        }

        /// <summary>
        /// The lists are read anew once the tab has filled them (myTrainingsPanel_Loaded).
        /// </summary>
        private void ShowTrainingsLists()
        {
            if (myTrainingsListBox.ItemsSource == null) return;

            myTrainingsListBox.ItemsSource = TrainingsListProvider.TitleItems;
            myUserTrainingsListBox.ItemsSource = TrainingsListProvider.UserTitleItems;
        }

        #endregion

        #region exercises: compose from the Fallbeispiele selection, save into the user exercises

        private Exercise myComposedExercise = null;

        /// <summary>
        /// As for trainings; the scene of an opened exercise stays as it was read.
        /// </summary>
        private void myExerciseComposePanel_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            if (myExercise == null || myExercise == myComposedExercise) return;

            myComposedExercise = myExercise;
            myExerciseTitleTextBox.Text = myExercise.Title;
            myExerciseCreatorTextBox.Text = myExercise.Creator;
            myExerciseInformationFileNameTextBox.Text = myExercise.InformationFileName;
            ShowExerciseActors(-1);
        }

        /// <summary>
        /// The scene of a new exercise is the location chosen in the Fallbeispiele tab, shown by the
        /// Schauplatz title: one of the study's own locations, which follow "allgemein" in that list.
        /// </summary>
        private void myNewExerciseButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (SelectedStudyTitle == null || SelectedLocationTitle == "allgemein") return;

            myExercise = myComposedExercise = new Exercise();
            myExerciseTitleTextBox.Text = myExerciseCreatorTextBox.Text = myExerciseInformationFileNameTextBox.Text = "";
            myExercise.SetLocationSceneAttribute("Id", SelectedLocationTitle);
            myExercise.SetLocationSceneAttribute("DisplayTitle", myExerciseSceneTextBox.Text);
            ShowExerciseActors(-1);
        }

        private void myAddExerciseActorButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (myExercise == null || SelectedStudyTitle == null) return;

            myExercise.AddSequence(CreateSelectedActor());
            ShowExerciseActors(myExercise.Sequences.Count() - 1);
        }

        private void myReplaceExerciseActorButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            int anIndex = myExerciseDescriptionsListBox.SelectedIndex;
            if (anIndex < 0 || SelectedStudyTitle == null) return;

            myExercise.ReplaceSequence(anIndex, CreateSelectedActor());
            ShowExerciseActors(anIndex);
        }

        private void myRemoveExerciseActorButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (myExerciseDescriptionsListBox.SelectedIndex < 0) return;

            myExercise.RemoveSequence(myExerciseDescriptionsListBox.SelectedIndex);
            ShowExerciseActors(-1);
        }

        private void myMoveUpExerciseActorButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            int anIndex = myExerciseDescriptionsListBox.SelectedIndex;
            if (anIndex < 1) return;

            myExercise.ToggleSequences(anIndex - 1, anIndex);
            ShowExerciseActors(anIndex - 1);
        }

        /// <summary>
        /// Shows the actor's description and puts its patient situation into the field, for a replace.
        /// </summary>
        private void myExerciseDescriptionsListBox_SelectionChanged(object sender, SelectionChangedEventArgs theEventArguments)
        {
            if (myExerciseDescriptionsListBox.SelectedIndex < 0) return;

            ShowSequenceDescription(myExerciseDescriptionsListBox.SelectedItem as XElement);
            myActorLocationPatientTextBox.Text = myExercise.CreateActorLocationPatient(myExerciseDescriptionsListBox.SelectedIndex);
        }

        /// <summary>
        /// Saved as ExercisesProvider reads the user exercises: Data-User\Übungen\&lt;Name&gt;\Fallsammlung--&lt;Name&gt;.xml.
        /// </summary>
        private void mySaveExerciseButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            if (myExercise == null || NameGenerator.GetName(myExerciseTitleTextBox.Text) == "") return;

            SaveComposition(myExercise, myExercise.WriteDocument, myExerciseTitleTextBox.Text, myExerciseCreatorTextBox.Text, myExerciseInformationFileNameTextBox.Text, ExercisesProvider.Instance.UserExercisesDataRootDirectoryPath);
            if (ExercisesProvider.Instance.WithUserData) ExercisesProvider.Instance.ReloadUserData();
            ShowExercisesLists();
        }

        /// <summary>
        /// An actor of the Fallbeispiele selection, with the patient situation of the field: one
        /// message a line, none without text.
        /// </summary>
        private XElement CreateSelectedActor()
        {
            string[] aMessages = myActorLocationPatientTextBox.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            XElement aLocationPatient = aMessages.Length == 0 ? null : new XElement("LocationPatient", aMessages.Select(aMessage => new XElement("Message", aMessage)));
            return Exercise.CreateActor(SelectedStudyTitle, aLocationPatient, SelectedLateralityTitle, SelectedSequenceStressFactorsTitles);
        }

        private void ShowExerciseActors(int theSelectedIndex)
        {
            myExerciseSequencesListBox.ItemsSource = new ExerciseSequenceListProvider(myExercise).TitleItems;
            myExerciseDescriptionsListBox.ItemsSource = myExercise.Sequences == null ? null : Enumerable.Range(0, myExercise.Sequences.Count()).Select(aIndex => myExercise.CreateActorSequenceDescription(aIndex)).ToList();
            myExerciseDescriptionsListBox.SelectedIndex = theSelectedIndex;
        }

        private void ShowExercisesLists()
        {
            if (myExercisesListBox.ItemsSource == null) return;

            myExercisesListBox.ItemsSource = ExercisesListProvider.TitleItems;
            myUserExercisesListBox.ItemsSource = ExercisesListProvider.UserTitleItems;
        }

        #endregion

        #region sequences of a composition: the selection's stress factors, saving, the description in the browser

        /// <summary>
        /// Without a selected stress factor the sequence gets no StressFactors element, which the
        /// schemas want with one at least.
        /// </summary>
        private string[] SelectedSequenceStressFactorsTitles { get { return SelectedStressFactorsTitles.Length == 0 ? null : SelectedStressFactorsTitles; } }

        /// <summary>
        /// Saves the training or exercise with the fields' texts (empty ones left out) into its own
        /// folder below the user root, both named after the title. The information file of an opened
        /// one goes along, since its documents read it beside the saved file.
        /// </summary>
        private void SaveComposition(Screenplay theScreenplay, Action<XDocument> theWriteDocument, string theTitle, string theCreator, string theInformationFileName, string theUserRootDirectoryPath)
        {
            string aInformationFilePath = theScreenplay.InformationFilePath;
            theScreenplay.Title = theTitle;
            theScreenplay.Creator = theCreator == "" ? null : theCreator;
            theScreenplay.InformationFileName = theInformationFileName == "" ? null : theInformationFileName;
            string aName = NameGenerator.GetName(theTitle);
            string aDirectoryPath = string.Format("{0}\\{1}", theUserRootDirectoryPath, aName);
            Directory.CreateDirectory(aDirectoryPath);
            XDocument aDocument = theScreenplay.CreateDocument();
            theWriteDocument(aDocument);
            theScreenplay.SaveDocument(aDocument, string.Format("{0}\\Fallsammlung--{1}.xml", aDirectoryPath, aName));
            if (aInformationFilePath != null && theScreenplay.InformationFilePath != null && File.Exists(aInformationFilePath) && !File.Exists(theScreenplay.InformationFilePath))
                File.Copy(aInformationFilePath, theScreenplay.InformationFilePath);
        }

        private void ShowSequenceDescription(XElement theSequenceDescription)
        {
            myBrowser.Navigate("FlowDocument", XElement.Parse(DocumentTransformer.GetSequenceDescriptionXamlStringWriter(theSequenceDescription).ToString()), null);
        }

        #endregion

        #region data sources: archive, pool and user data (menu)

        /// <summary>
        /// The switches take effect on a full load, so all three are reloaded: the case studies
        /// first, then the trainings and exercises add theirs again (ReloadData of each; the single
        /// Reload…Data methods add their source whatever its switch says).
        /// </summary>
        private void myDataSourceMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            MedicalRecordProvider.Instance.WithArchiveData = TrainingsProvider.Instance.WithArchiveData = ExercisesProvider.Instance.WithArchiveData = myArchiveDataMenuItem.IsChecked;
            MedicalRecordProvider.Instance.WithPoolData = TrainingsProvider.Instance.WithPoolData = ExercisesProvider.Instance.WithPoolData = myPoolDataMenuItem.IsChecked;
            MedicalRecordProvider.Instance.WithUserData = TrainingsProvider.Instance.WithUserData = ExercisesProvider.Instance.WithUserData = myUserDataMenuItem.IsChecked;
            MedicalRecordProvider.Instance.ReloadData();
            TrainingsProvider.Instance.ReloadData();
            ExercisesProvider.Instance.ReloadData();

            myStudiesListBox.ItemsSource = StudyListProvider.TitleItems;
            ShowTrainingsLists();
            ShowExercisesLists();
        }

        #endregion
    }
}
