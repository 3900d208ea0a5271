using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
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
        /// added and the browser shows all lines as the status report document. The two log items
        /// of the Produktdaten menu apply to the run's controller: the full log reports every action,
        /// debug writes the log book beside the program and the link pass's missing references.
        /// </summary>
        private void RunCreation(string theDisplayTitle, object theArgument, Func<DataCreationController, bool> theCreate)
        {
            myStatusReportData = new XElement("StatusReport", new XAttribute("DisplayTitle", string.Format("Statusbericht: {0}", theDisplayTitle)));
            myProgressListBox.Items.Clear();
            myProgressStatusTextBlock.Text = "";
            SetCreationMode(true);
            // Read here: the worker's thread cannot read the menu items.
            bool aIsFullLog = myFullLogMenuItem.IsChecked;
            bool aIsDebug = myDebugMenuItem.IsChecked;

            myCreationWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            myCreationWorker.DoWork += (aSender, theWorkerEventArguments) =>
            {
                DataCreationController aController = new DataCreationController((BackgroundWorker)aSender, theWorkerEventArguments, theDisplayTitle);
                if (aIsFullLog) aController.SetFullLog();
                if (aIsDebug) aController.SetDebug();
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

        #region product data: one menu item per creator run

        // No creator of these runs reads the worker argument, so it stays empty.

        private void myAgeGroupIconsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Icons 'Altersgruppen'", null, aController => new AgeGroupIconsCreator(aController).Create());
        }

        private void myApplicationIconsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Icons 'Applikationen'", null, aController => new ApplicationIconsCreator(aController).Create());
        }

        private void myLateralityIconsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Icons 'Seitigkeiten'", null, aController => new LateralityIconsCreator(aController).Create());
        }

        private void myQualificationIconsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Icons 'Qualifikationen'", null, aController => new QualificationIconsCreator(aController).Create());
        }

        private void myLocationsIconsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Icons 'Notfallorte'", null, aController => new LocationsIconsCreator(aController).Create());
        }

        private void myStressFactorIconsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Icons 'Stressfaktoren'", null, aController => new StressFactorIconsCreator(aController).Create());
        }

        private void myStudyIconsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Icons 'Fallbeispiele'", null, aController => new StudyIconsCreator(aController).Create());
        }

        private void myWeatherClipartsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Cliparts 'Wetter'", null, aController => new WeatherClipartsCreator(aController).Create());
        }

        private void myPatientClipartsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Cliparts 'Patienten'", null, aController => new PatientClipartsCreator(aController).Create());
        }

        private void myPositionClipartsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Cliparts 'Lagerungen'", null, aController => new PositionClipartsCreator(aController).Create());
        }

        private void myProcessingClipartsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Cliparts 'Beurteilungen'", null, aController => new ProcessingClipartsCreator(aController).Create());
        }

        private void myAcronymsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Abkürzungen", null, aController => new AcronymsDataCreator(aController).Create());
        }

        private void myScoresMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Scores", null, aController => new ScoresDataCreator(aController).Create());
        }

        private void myPageColorCodesMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Farbcodes", null, aController => new PageColorCodesCreator(aController).Create());
        }

        private void myProcedureSpecialDocumentFilesMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Hygieneplan", null, aController => new ProcedureSpecialDocumentFilesCreator(aController).Create());
        }

        private void myNewsCuttingTitlesMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Zeitungsausschnitte", null, aController => new NewsCuttingTitlesDataFileCreator(aController).Create());
        }

        private void myIllustrationsTitlesMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Abbildungen", null, aController => new IllustrationsTitlesDataFileCreator(aController).Create());
        }

        private void myDevelopementProcedureTitlesMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Praxisanleitungen (Entwicklung)", null, aController => new ProcedureTitlesDataFileCreator(aController).Create("Developement"));
        }

        private void myReleaseProcedureTitlesMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Praxisanleitungen (Freigabe)", null, aController => new ProcedureTitlesDataFileCreator(aController).Create("Release"));
        }

        private void myReferencesListsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Quellenverzeichnisse", null, aController => new ReferencesListDataFilesCreator(aController).Create());
        }

        private void myExaminationScriptTemplateMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Prüfungsvorlage", null, aController => new ExaminationScriptTemplateCreator(aController).Create());
        }

        private void mySanProgramsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Ausbildungsprogramme und Zeitpläne", null, aController => new SanProgramsDataCreator(aController).Create());
        }

        private void myQueryDataMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("Suchindex Fallbeispiele", null, aController => new QueryDataCreator(aController).Create(PathProvider.Instance.ApplicationRootDirectoryPath));
        }

        #endregion

        #region products: the editions into new product folders, the released products

        /// <summary>
        /// The Applications edition of the menu item's edition id (its Tag) into a new folder below
        /// the applications root, by the release list ReleaseManager\ReleaseList--&lt;edition id&gt;.xml.
        /// </summary>
        private void myApplicationsEditionMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            string aEditionId = (string)((MenuItem)sender).Tag;

            RunCreation(EditionIdConverter.GetEditionDisplalyTitle(aEditionId), aEditionId, aController =>
            {
                string aSourceRootDirectoryPath = PathProvider.Instance.ApplicationRootDirectoryPath;
                string aTargetRootDirectoryPath = PathProvider.Instance.GetNewApplicationsRootDirectoryPath();

                return new EnvironmentCreator(aController).Create(aSourceRootDirectoryPath, aTargetRootDirectoryPath)
                    && new RootDirectoryCreator(aController).Create(aTargetRootDirectoryPath)
                    && new ApplicationsEditionDataCreator(aController).Create(aSourceRootDirectoryPath, aTargetRootDirectoryPath)
                    && new ProgramsConfigurationCreator(aController).Create(aTargetRootDirectoryPath);
            });
        }

        /// <summary>
        /// The Study Service into a new folder below the study service root: its data by the
        /// release list ReleaseManager\ReleaseList--StudyService.xml, its configurations, the
        /// favorite icon and the study search index.
        /// </summary>
        private void myStudyServiceMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation(EditionIdConverter.GetEditionDisplalyTitle("StudyService"), "StudyService", aController =>
            {
                string aSourceRootDirectoryPath = PathProvider.Instance.ApplicationRootDirectoryPath;
                string aTargetRootDirectoryPath = PathProvider.Instance.GetNewStudyServiceRootDirectoryPath();

                return new EnvironmentCreator(aController).Create(aSourceRootDirectoryPath, aTargetRootDirectoryPath)
                    && new StudyServiceEditionDataCreator(aController).Create(aSourceRootDirectoryPath, aTargetRootDirectoryPath, @"ReleaseManager\ReleaseList--StudyService.xml")
                    && new StudyServiceProviderConfigurationCreator(aController).Create(aTargetRootDirectoryPath)
                    && new StudyServiceWebConfigurationCreator(aController).Create(aTargetRootDirectoryPath)
                    && new StudyServiceAspNetWebApiConfigurationCreator(aController).Create(aTargetRootDirectoryPath)
                    && new StudyServiceFavoriteIconCreator(aController).Create(aTargetRootDirectoryPath)
                    && new QueryDataCreator(aController).Create(aTargetRootDirectoryPath);
            });
        }

        /// <summary>
        /// The released products are read again each time the products menu opens.
        /// </summary>
        private void myProductsMenuItem_SubmenuOpened(object sender, RoutedEventArgs theEventArguments)
        {
            if (theEventArguments.OriginalSource == myProductsMenuItem)
                myReleasedProductsMenuItem.ItemsSource = ReleaseObjectListProvider.TitleItems;
        }

        /// <summary>
        /// A released product opens by the path its title item carries: an XPS book in the XPS
        /// viewer (as the browser's "Ansicht" shows a document), a PDF or ePUB book through the system,
        /// whatever its title says, a website's folder in the internet browser and a program
        /// collection's folder through the system.
        /// </summary>
        private void myReleasedProductsMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            // Without released products the menu item itself is clicked: it carries no title item.
            XElement aTitleItem = ((MenuItem)theEventArguments.OriginalSource).Header as XElement;
            if (aTitleItem == null)
                return;

            if (aTitleItem.Element("XpsFilePath") != null)
            {
                new XpsViewer { Title = aTitleItem.Element("Title").Value, Document = new XpsDocument(aTitleItem.Element("XpsFilePath").Value, FileAccess.Read).GetFixedDocumentSequence(), ShowActivated = true }.Show();
            }
            else if (aTitleItem.Element("PdfFilePath") == null && aTitleItem.Element("EpubFilePath") == null && aTitleItem.Element("Title").Value.Contains(" Website "))
            {
                // The HTML4 website has no start page, so the browser shows the website's folder.
                InternetBrowser aInternetBrowser = new InternetBrowser();
                new Window { Title = aTitleItem.Element("Title").Value, Content = aInternetBrowser }.Show();
                aInternetBrowser.Navigate(new Uri(aTitleItem.Element("DirectoryPath").Value));
            }
            else
            {
                Process.Start((aTitleItem.Element("PdfFilePath") ?? aTitleItem.Element("EpubFilePath") ?? aTitleItem.Element("DirectoryPath")).Value);
            }
        }

        #endregion
    }
}
