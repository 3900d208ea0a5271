using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow
    {
        #region treatments: the general and the special treatments of the cases

        private MedicalAssistanceProvider myMedicalAssistanceProvider = null;

        /// <summary>
        /// The lists are read from the cases and Data\InformationManager\GeneralTreatments.xml each
        /// time the tab is shown; a move not saved is dropped then.
        /// </summary>
        private void myTreatmentsGrid_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            myMedicalAssistanceProvider = new MedicalAssistanceProvider();
            ShowTreatments();
        }

        private void ShowTreatments()
        {
            myGeneralTreatmentsListBox.ItemsSource = new ObservableCollection<XElement>(myMedicalAssistanceProvider.GeneralTreatments);
            mySpecialTreatmentsListBox.ItemsSource = new ObservableCollection<XElement>(myMedicalAssistanceProvider.SpecialTreatments);
        }

        /// <summary>
        /// A double-clicked title moves to the other list.
        /// </summary>
        private void myTreatmentsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs theEventArguments)
        {
            ListBox aSourceListBox = (ListBox)sender;
            ListBox aTargetListBox = aSourceListBox == myGeneralTreatmentsListBox ? mySpecialTreatmentsListBox : myGeneralTreatmentsListBox;
            XElement aTreatment = aSourceListBox.SelectedItem as XElement;
            if (aTreatment == null)
                return;

            ((IList<XElement>)aSourceListBox.ItemsSource).Remove(aTreatment);
            ((IList<XElement>)aTargetListBox.ItemsSource).Add(aTreatment);
        }

        /// <summary>
        /// The general titles are saved; the provider reads both lists again from the cases.
        /// </summary>
        private void mySaveTreatmentsButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            myMedicalAssistanceProvider.SaveGeneralTreatmentTitles((IList<XElement>)myGeneralTreatmentsListBox.ItemsSource);
            ShowTreatments();
        }

        #endregion
    }
}
