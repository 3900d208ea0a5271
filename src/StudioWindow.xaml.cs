using System;
using System.Windows;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow : Window
    {
        #region constructor (StudioWindow)

        /// <summary>
        /// The cover page shown at start: Data\Documents\CoverPages\CoverPage-Studio.xaml.
        /// </summary>
        private const string CoverPageId = "Studio";

        public StudioWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region start: load the catalogues and show the cover page

        private void StudioWindow_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            // Every list and document reads the case studies, emergencies and locations, so they
            // are loaded before anything else.
            MedicalRecordProvider.Instance.LoadData();
            myBrowser.Initialize(CoverPageId);
        }

        #endregion

        #region error report

        /// <summary>
        /// Called by the application for an unhandled error while the window is visible: the
        /// browser shows the error report, and the program goes on.
        /// </summary>
        public void HandleException(Exception theException)
        {
            // Also ends an open field editor (e.g. one that failed to start), which would leave the
            // browser hidden and the selection and the menu disabled.
            EditApplicationController.FinishEditing();
            myBrowser.Navigate("Exception", theException);
        }

        #endregion

        #region browser events

        private void myBrowser_ViewModeChanged(object sender, RoutedPropertyChangedEventArgs<ValleVanBrowser.ValleVanBrowserViewMode> theEventArguments)
        {
            // In full screen the browser gets the whole window; the selection comes back in work mode.
            mySelectionGroupBox.Visibility = theEventArguments.NewValue == ValleVanBrowser.ValleVanBrowserViewMode.Full ? Visibility.Collapsed : Visibility.Visible;
            mySelectionColumn.Width = theEventArguments.NewValue == ValleVanBrowser.ValleVanBrowserViewMode.Full ? new GridLength(0) : new GridLength(340);
        }

        private void myBrowser_ExternalLinkClicked(object sender, RoutedPropertyChangedEventArgs<string> theEventArguments)
        {
            // The browser hands on the link as "/ExternalLink/<address>".
            ExternalLinkProvider.Navigate(theEventArguments.NewValue.Substring("/ExternalLink/".Length));
        }

        private void myBrowser_PresentationLinkClicked(object sender, RoutedPropertyChangedEventArgs<string> theEventArguments)
        {
            // The slides link each other as "/Presentation/<slide>": the slide of the study record the presentation was opened with.
            myBrowser.Navigate(string.Format("StudyPresentation::{0}##{1}", myPresentationStudyTitle, theEventArguments.NewValue.Substring("/Presentation/".Length)), myPresentationRecord);
        }

        #endregion

        #region menu

        private void myPrintMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            // The browser's own button prints to the default printer; here the printer dialog chooses.
            myBrowser.Print();
        }

        private void myExitMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            Close();
        }

        #endregion
    }
}
