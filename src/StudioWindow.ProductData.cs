using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow
    {
        #region product data: one creator run on a background worker

        private BackgroundWorker myCreationWorker = null;
        private XElement myStatusReportData = null;

        /// <summary>
        /// Runs one creation on a background worker: theCreate gets the run's controller (its worker
        /// argument is theArgument, the edition id where a creator reads it) and returns the creators'
        /// result. The progress lines are shown while it runs; at the end the status report is
        /// added and the browser shows all lines as the status report document.
        /// </summary>
        private void RunCreation(string theDisplayTitle, object theArgument, Func<DataCreationController, bool> theCreate)
        {
            myStatusReportData = new XElement("StatusReport", new XAttribute("DisplayTitle", string.Format("Statusbericht: {0}", theDisplayTitle)));
            myProgressListBox.Items.Clear();
            myProgressStatusTextBlock.Text = "";
            SetCreationMode(true);

            myCreationWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            myCreationWorker.DoWork += (aSender, theWorkerEventArguments) =>
            {
                DataCreationController aController = new DataCreationController((BackgroundWorker)aSender, theWorkerEventArguments, theDisplayTitle);
                aController.Worker.ReportProgress(1, CreatorProgressData.GetTitleProgressData(theDisplayTitle));
                aController.Worker.ReportProgress(1, CreatorProgressData.GetCreationStartProgressData(theDisplayTitle));

                bool aResult = theCreate(aController);
                new ProductDataCreator(aController).CreateStatusReport(PathProvider.Instance.ApplicationRootDirectoryPath);

                aController.Worker.ReportProgress(1, CreatorProgressData.GetCreationStopProgressData(theDisplayTitle, !aResult || theWorkerEventArguments.Cancel));
            };
            myCreationWorker.ProgressChanged += myCreationWorker_ProgressChanged;
            myCreationWorker.RunWorkerCompleted += myCreationWorker_RunWorkerCompleted;
            myCreationWorker.RunWorkerAsync(theArgument);
        }

        private void myCreationWorker_ProgressChanged(object sender, ProgressChangedEventArgs theEventArguments)
        {
            // XamlDocumentCreator reports -1 with a plain status text; the creators report 1 with a line.
            if (theEventArguments.UserState is string)
            {
                myProgressStatusTextBlock.Text = (string)theEventArguments.UserState;
                return;
            }

            XElement aItem = ((CreatorProgressData)theEventArguments.UserState).ProgressInformation;
            myStatusReportData.Add(aItem);

            TextBlock aLine = new TextBlock
            {
                Text = aItem.Element("Text").Value,
                Foreground = (Brush)new BrushConverter().ConvertFromInvariantString(aItem.Element("ForegroundColor").Value),
                FontSize = double.Parse(aItem.Element("FontSize").Value, System.Globalization.CultureInfo.InvariantCulture),
                FontWeight = (FontWeight)new FontWeightConverter().ConvertFromInvariantString(aItem.Element("FontWeight").Value)
            };
            if (aItem.Element("BackgroundColor") != null)
                aLine.Background = (Brush)new BrushConverter().ConvertFromInvariantString(aItem.Element("BackgroundColor").Value);

            myProgressListBox.Items.Add(aLine);
            myProgressListBox.ScrollIntoView(aLine);
        }

        private void myCreationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs theEventArguments)
        {
            SetCreationMode(false);

            if (theEventArguments.Error != null)
            {
                HandleException(theEventArguments.Error);
                return;
            }

            myBrowser.Navigate("StatusReport", myStatusReportData);
        }

        private void myCancelCreationButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            myCreationWorker.CancelAsync();
        }

        /// <summary>
        /// While a creation runs, its progress takes the browser's place, and the selection and the
        /// menu wait.
        /// </summary>
        private void SetCreationMode(bool isRunning)
        {
            myProgressGroupBox.Visibility = isRunning ? Visibility.Visible : Visibility.Hidden;
            myBrowserGroupBox.Visibility = isRunning ? Visibility.Hidden : Visibility.Visible;
            mySelectionGroupBox.IsEnabled = !isRunning;
            myWindowMenu.IsEnabled = !isRunning;
        }

        #endregion
    }
}
