/*
 * Runs a WPF document browser control. Each navigation asks the document server for a new
 * document, appends it to the document list and records a history entry that holds that list
 * index. Display then shows the entry's viewer in the document grid, and every navigation path in
 * this class goes through it. Back, next and the history combo box move between history entries,
 * not documents. Links clicked inside loaded documents come back through one handler: internal
 * references load in place, while presentation and external links are passed on as bubbling routed
 * events. The current history entry is also what printing, XPS saving and XPS preview work on.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Linq;
using Forms = System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace TorneNex.SymeLix
{
    public partial class ValleVanBrowser : System.Windows.Controls.UserControl
    {
        #region enum ValleVanBrowserViewMode

        /// <summary>
        /// The mode button switches only between Work and Full; a control in any other mode ignores
        /// that button.
        /// </summary>
        public enum ValleVanBrowserViewMode
        {
            None = 0,
            Full = 1,
            Work = 2,
            undefined = -19222
        };

        /// <summary>
        /// Starts in Work, so the navigation buttons and history combo box are visible until the
        /// mode button is first clicked.
        /// </summary>
        private ValleVanBrowserViewMode myViewMode = ValleVanBrowserViewMode.Work;

        #endregion

        #region events ViewModeChanged; PresentationLinkClicked; ExternalLinkClicked

        /// <summary>
        /// Bubbles from this control with the old and new mode, so a containing window can resize
        /// or rearrange itself when the toolbar is hidden or shown.
        /// </summary>
        public static readonly RoutedEvent ViewModeChangedEvent = EventManager.RegisterRoutedEvent("ViewModeChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<ValleVanBrowserViewMode>), typeof(ValleVanBrowser));
        public event RoutedPropertyChangedEventHandler<ValleVanBrowserViewMode> ViewModeChanged { add { AddHandler(ViewModeChangedEvent, value); } remove { RemoveHandler(ViewModeChangedEvent, value); } }

        /// <summary>
        /// Raised instead of loading the target when a clicked link starts with "/Presentation/";
        /// NewValue carries the full reference, prefix included, and OldValue is an empty string.
        /// </summary>
        public static readonly RoutedEvent PresentationLinkClickedEvent = EventManager.RegisterRoutedEvent("PresentationLinkClicked", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(ValleVanBrowser));
        public event RoutedPropertyChangedEventHandler<string> PresentationLinkClicked { add { AddHandler(PresentationLinkClickedEvent, value); } remove { RemoveHandler(PresentationLinkClickedEvent, value); } }

        /// <summary>
        /// Raised for links starting with "/ExternalLink/"; the browser loads nothing itself, so a
        /// handler higher in the tree must open the target.
        /// </summary>
        public static readonly RoutedEvent ExternalLinkClickedEvent = EventManager.RegisterRoutedEvent("ExternalLinkClicked", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(ValleVanBrowser));
        public event RoutedPropertyChangedEventHandler<string> ExternalLinkClicked { add { AddHandler(ExternalLinkClickedEvent, value); } remove { RemoveHandler(ExternalLinkClickedEvent, value); } }

        #endregion

        #region properties FindPattern; IsDocumentSet

        /// <summary>
        /// Defaults to an empty string and is passed to the document server for every document that
        /// receives link handling, and also in the XPS error overload.
        /// </summary>
        public static DependencyProperty FindPatternProperty = DependencyProperty.Register("FindPattern", typeof(string), typeof(ValleVanBrowser), new FrameworkPropertyMetadata("", new PropertyChangedCallback(OnFindPatternChanged)));
        public string FindPattern
        {
            get { return (string)GetValue(FindPatternProperty); }
            set { SetValue(FindPatternProperty, value); }
        }

        /// <summary>
        /// Starts false and is set to true by Display once any document has been shown, so bindings
        /// can enable actions that need a current document.
        /// </summary>
        public static DependencyProperty IsDocumentSetProperty = DependencyProperty.Register("IsDocumentSet", typeof(Nullable<bool>), typeof(ValleVanBrowser), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsDocumentSetChanged)));
        public Nullable<bool> IsDocumentSet
        {
            get { return (Nullable<bool>)GetValue(IsDocumentSetProperty); }
            set { SetValue(IsDocumentSetProperty, value); }
        }

        #endregion

        #region constructor (ValleVanBrowser) - Creates instances of a document server, -history, and -list.

        /// <summary>
        /// Creates a new document instance on every request, even for a reference that was loaded
        /// before.
        /// </summary>
        private DocumentServer myDocumentServer = new DocumentServer();
        /// <summary>
        /// Holds the entries used by back, next and the combo box; each entry points into
        /// myDocumentList by index rather than holding the document.
        /// </summary>
        private DocumentHistory myDocumentHistory = new DocumentHistory();
        /// <summary>
        /// Grows with every navigation, and LastIndex is read right after each Add to link the new
        /// history entry to the new document.
        /// </summary>
        private DocumentList myDocumentList = new DocumentList();

        public ValleVanBrowser()
        {
            InitializeComponent();
        }

        #endregion

        #region stand-alone node: Display a document in the document grid.

        /// <summary>
        /// Performs the steps in this order so the grid shows the document before the combo box
        /// lists it and displays its title; IsDocumentSet is set last.
        /// </summary>
        private void Display(DocumentHistoryEntry theHistoryEntry)
        {
            SetDocumentGridViewer(theHistoryEntry);
            SetDocumentHistoryComboBoxList();
            SetDocumentHistoryComboBoxTitle(theHistoryEntry);
            IsDocumentSet = true;
        }

        /// <summary>
        /// Clears the grid first, so exactly one document viewer is shown; the viewer comes from
        /// the list slot recorded in the history entry.
        /// </summary>
        private void SetDocumentGridViewer(DocumentHistoryEntry theHistoryEntry)
        {
            myDocumentGrid.Children.Clear();
            myDocumentGrid.Children.Add(myDocumentList.Get(theHistoryEntry.DocumentListIndex).DocumentViewer);
        }

        /// <summary>
        /// Rebinds the combo box to the journal on every display so new history entries appear.
        /// </summary>
        private void SetDocumentHistoryComboBoxList()
        {
            myViewHistoryComboBox.ItemsSource = myDocumentHistory.Journal;
            ICollectionView myViewHistoryCollectionView = CollectionViewSource.GetDefaultView(myViewHistoryComboBox.ItemsSource);
            // Sorts the default collection view by HistoryId in descending order, so the highest
            // id is at the top of the drop-down.
            myViewHistoryCollectionView.SortDescriptions.Add(new SortDescription("HistoryId", ListSortDirection.Descending));
        }

        /// <summary>
        /// Holds the title the combo box showed when an item was clicked, so the selection handler
        /// can tell a real change from re-picking the entry already shown.
        /// </summary>
        private string myCurrentViewHistoryComboBoxText = null;

        /// <summary>
        /// Sets the combo box text directly; because the drop-down is closed at this point, the
        /// selection handler's IsDropDownOpen check keeps this from starting another navigation.
        /// </summary>
        private void SetDocumentHistoryComboBoxTitle(DocumentHistoryEntry theHistoryEntry)
        {
            myViewHistoryComboBox.Text = theHistoryEntry.DisplayTitle;
        }

        /// <summary>
        /// Picks a title in priority order: an explicit DisplayTitle attribute, then a title parsed
        /// from a presentation identifier, otherwise the identifier itself.
        /// </summary>
        private string GetDocumentTitle(XAttribute theDocumentDataDisplayTitle, string theUniformDocumentIdentifier)
        {
            // The specified document has an attribute named 'DisplayTitle'!
            //
            if (theDocumentDataDisplayTitle != null)
            {
                // Get title from 'DisplayTitle' attribute.
                //
                return theDocumentDataDisplayTitle.Value;
            }
            // The specified document is a presentation!
            //
            else if (theUniformDocumentIdentifier.StartsWith("StudyPresentation"))
            {
                // Get presentation title from presentation's 'UniformDocumentIdentifier'.
                //
                string[] myPresentationTitleParsePattern = { "::", "##" };
                // Splits on both "::" and "##", so "StudyPresentation::A##B" yields
                // ["StudyPresentation", "A", "B"].
                string[] myPresentationTitleParseResult = theUniformDocumentIdentifier.Split(myPresentationTitleParsePattern, StringSplitOptions.None);
                // Any other number of parts, such as a missing "##" giving two parts, cannot be
                // mapped to a title and raises a GarbeLor.
                if (myPresentationTitleParseResult.Length != 3)
                {
                    throw new GarbeLor(string.Format("Get presentation title from Uniform Document Identifier '{0}' failed.", theUniformDocumentIdentifier));
                }
                // For the example above this returns "Präsentation: A; B", with the leading prefix
                // part dropped.
                return string.Format("Präsentation: {0}; {1}", myPresentationTitleParseResult[1], myPresentationTitleParseResult[2]);
            }
            // Use 'UniformDocumentidentifier' as title.
            //
            else return theUniformDocumentIdentifier;
        }

        #endregion

        #region event/stand-alone node handlers

        /// <summary>
        /// Does nothing when the history returns no previous entry, so clicking at the start of the
        /// history has no effect.
        /// </summary>
        private void myViewPreviousButton_Click(object theSender, RoutedEventArgs e)
        {
            DocumentHistoryEntry myHistoryEntry = myDocumentHistory.GetPrevious();
            if (myHistoryEntry != null)
            {
                Display(myHistoryEntry);
            }
        }

        /// <summary>
        /// Loads the start page with no find pattern and, unlike the Navigate overloads, attaches
        /// no link handler to the document.
        /// </summary>
        private void myViewHomeButton_Click(object theSender, RoutedEventArgs e)
        {
            // Always provide a newly created presentation server document instance!
            //
            ValleVanDocument myDocument = myDocumentServer.GetDocument(
                "XhtmlFilePath::Data\\Documents\\Text\\Start.xhtml", null);
            // Adds to the list before the history so that LastIndex refers to this document when
            // the history entry is created.
            myDocumentList.Add(myDocument);
            Display(myDocumentHistory.Add(myDocument.Title, myDocumentList.LastIndex));
        }

        /// <summary>
        /// Mirrors the previous button; a null entry at the end of the history leaves the display
        /// unchanged.
        /// </summary>
        private void myViewNextButton_Click(object theSender, RoutedEventArgs e)
        {
            DocumentHistoryEntry myHistoryEntry = myDocumentHistory.GetNext();
            if (myHistoryEntry != null)
            {
                Display(myHistoryEntry);
            }
        }

        /// <summary>
        /// Toggles between Work and Full by hiding or showing the toolbar panel and the history
        /// combo box, then raises ViewModeChanged with the old and new mode.
        /// </summary>
        private void myViewModeButton_Click(object theSender, RoutedEventArgs e)
        {
            Button myViewModeButton = theSender as Button;
            RoutedPropertyChangedEventArgs<ValleVanBrowserViewMode> myViewModeEventArgs = null;
            // The outer check ensures myViewModeEventArgs has been assigned by one of the two
            // branches before it is used below.
            if (myViewMode == ValleVanBrowserViewMode.Work || myViewMode == ValleVanBrowserViewMode.Full)
            {
                if (myViewMode == ValleVanBrowserViewMode.Work)
                {
                    myViewControlButtonsWrapPanel.Visibility = Visibility.Collapsed;
                    myViewHistoryComboBox.Visibility = Visibility.Collapsed;
                    myViewMode = ValleVanBrowserViewMode.Full;
                    // The button then shows the name of the mode it will switch back to, here the
                    // work view.
                    myViewModeButton.Content = "Arbeitsfläche";
                    myViewModeEventArgs = new RoutedPropertyChangedEventArgs<ValleVanBrowserViewMode>(ValleVanBrowserViewMode.Work, ValleVanBrowserViewMode.Full);
                }
                else if (myViewMode == ValleVanBrowserViewMode.Full)
                {
                    myViewControlButtonsWrapPanel.Visibility = Visibility.Visible;
                    myViewHistoryComboBox.Visibility = Visibility.Visible;
                    myViewMode = ValleVanBrowserViewMode.Work;
                    myViewModeButton.Content = "Vollbild";
                    myViewModeEventArgs = new RoutedPropertyChangedEventArgs<ValleVanBrowserViewMode>(ValleVanBrowserViewMode.Full, ValleVanBrowserViewMode.Work);
                }
                // Routed event arguments carry no event until one is assigned, and RaiseEvent
                // needs it to know which handlers to call.
                myViewModeEventArgs.RoutedEvent = ValleVanBrowser.ViewModeChangedEvent;
                this.RaiseEvent(myViewModeEventArgs);
            }
        }

        /// <summary>
        /// Records the shown title while an item is being picked from the open drop-down, before
        /// the selection handler compares against it.
        /// </summary>
        private void myViewHistoryComboBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.myViewHistoryComboBox.IsDropDownOpen == true && this.myViewHistoryComboBox.SelectedItem != null)
            {
                myCurrentViewHistoryComboBoxText = this.myViewHistoryComboBox.Text;
            }
        }

        /// <summary>
        /// Navigates only on a user pick from the open drop-down, and only when the picked entry's
        /// title differs from the remembered title.
        /// </summary>
        private void myViewHistoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs theEventArguments)
        {
            if (this.myViewHistoryComboBox.IsDropDownOpen == true && this.myViewHistoryComboBox.SelectedItem != null)
            {
                // Because the comparison is by title, picking a different entry that has the same
                // title as the remembered one does not navigate.
                if (this.myCurrentViewHistoryComboBoxText != (this.myViewHistoryComboBox.SelectedItem as DocumentHistoryEntry).DisplayTitle)
                {
                    // Looks the entry up in the history by HistoryId rather than displaying the
                    // combo item directly, so the history's own entry, and any position it tracks,
                    // is used.
                    DocumentHistoryEntry myHistoryEntry = myDocumentHistory.Get((theEventArguments.AddedItems[0] as DocumentHistoryEntry).HistoryId);
                    this.myCurrentViewHistoryComboBoxText = myHistoryEntry.DisplayTitle;
                    Display(myHistoryEntry);
                }
            }
        }

        private void myViewButton_Click(object sender, RoutedEventArgs e)
        {
            View();
        }

        private void myPrintButton_Click(object sender, RoutedEventArgs e)
        {
            PrintDocument();
        }

        private void mySaveButton_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        #endregion

        #region property change handlers (AsFindPatternChanged; IsDocumentSetChanged)
            
        /// <summary>
        /// Called by WPF whenever FindPattern changes, and writes the new value back to the same
        /// property.
        /// </summary>
        private static void OnFindPatternChanged(DependencyObject theSender, DependencyPropertyChangedEventArgs theEventArguments)
        {
            (theSender as ValleVanBrowser).FindPattern = theEventArguments.NewValue as string;
        }

        /// <summary>
        /// Called whenever IsDocumentSet changes, and writes the new value back the same way.
        /// </summary>
        private static void OnIsDocumentSetChanged(DependencyObject theSender, DependencyPropertyChangedEventArgs theEventArguments)
        {
            (theSender as ValleVanBrowser).IsDocumentSet = theEventArguments.NewValue as Nullable<bool>;
        }

        #endregion

        #region handlers ValleVanBrowser_DocumentLinkClicked; HandleInternalLink; HandleExternalLink; HandlePresentationLink

        /// <summary>
        /// Handles link clicks from loaded documents, which are subscribed in the Navigate
        /// overloads and in HandleInternalLink; it routes each reference by prefix.
        /// </summary>
        private void ValleVanBrowser_DocumentLinkClicked(object sender, EventArgs theEventArguments)
        {
            string myReference = (theEventArguments as DocumentLinkClickEventArgs).Reference;
            // Prefix checks are case sensitive; any reference that starts with neither prefix is
            // treated as an internal document reference.
            if (myReference.StartsWith("/Presentation/"))
            {
                HandlePresentationLink(myReference);
            }
            else if (myReference.StartsWith("/ExternalLink/"))
            {
                HandleExternalLink(myReference);
            }
            else
            {
                HandleInternalLink(myReference);
            }
        }

        /// <summary>
        /// Loads the referenced document with the current find pattern and subscribes this handler
        /// again, so links inside the new document keep working.
        /// </summary>
        private void HandleInternalLink(string theReference)
        {
            // Show the wait cursor while the document is loading
            Mouse.OverrideCursor = Cursors.Wait;

            // Always provide a newly created studio document instance!
            //
            ValleVanDocument myDocument = myDocumentServer.GetDocument(theReference, FindPattern);
            // A new subscription is needed because every navigation produces a new document
            // instance.
            myDocument.DocumentLinkClicked += new System.EventHandler(ValleVanBrowser_DocumentLinkClicked);
            myDocumentList.Add(myDocument);
            // The new entry is added to history and displayed at once, so an internal link behaves
            // like any other navigation.
            Display(myDocumentHistory.Add(myDocument.Title, myDocumentList.LastIndex));

            // Restore the regular cursor
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Passes the reference unchanged to listeners; this control does not open presentations
        /// itself.
        /// </summary>
        private void HandlePresentationLink(string theReference)
        {
            RoutedPropertyChangedEventArgs<string> myEventArguments = new RoutedPropertyChangedEventArgs<string>("", theReference);
            myEventArguments.RoutedEvent = ValleVanBrowser.PresentationLinkClickedEvent;
            this.RaiseEvent(myEventArguments);
        }

        /// <summary>
        /// Like HandlePresentationLink, but raises ExternalLinkClicked so the host decides how to
        /// open the target.
        /// </summary>
        private void HandleExternalLink(string theReference)
        {
            RoutedPropertyChangedEventArgs<string> myEventArguments = new RoutedPropertyChangedEventArgs<string>("", theReference);
            myEventArguments.RoutedEvent = ValleVanBrowser.ExternalLinkClickedEvent;
            this.RaiseEvent(myEventArguments);
        }

        #endregion

        #region Public functions for initializing the browser and navigating to documents.

        /// <summary>
        /// Initializes as the single-argument overload does, then shows or hides the mode button,
        /// for hosts that do not offer a full view.
        /// </summary>
        public void Initialize(string theCoverPageId, Visibility theViewModeButtonVisibility)
        {
            Initialize(theCoverPageId);
            myViewModeButton.Visibility = theViewModeButtonVisibility;
        }

        /// <summary>
        /// Clears the history and shows the cover page for the given id; an id "X" resolves to
        /// CoverPage-X.xaml under the cover pages folder.
        /// </summary>
        public void Initialize(string theCoverPageId)
        {
            // Clear history
            //
            myDocumentHistory.Clear();

            // Always provide a newly created presentation server document instance!
            //
            ValleVanDocument myDocument = myDocumentServer.GetDocument(string.Format("XamlFilePath::Data\\Documents\\CoverPages\\CoverPage-{0}.xaml", theCoverPageId), null);
            // The document list is not cleared, so the cover page gets the next list index after
            // any earlier documents.
            myDocumentList.Add(myDocument);
            Display(myDocumentHistory.Add(myDocument.Title, myDocumentList.LastIndex));
        }

        /// <summary>
        /// Loads a document by its identifier with the current find pattern and keeps the title the
        /// server assigned.
        /// </summary>
        public void Navigate(string theUniformDocumentIdentifier)
        {
            // Show the wait cursor while the document is loading
            Mouse.OverrideCursor = Cursors.Wait;

            // Always provide a newly created studio document instance!
            //
            ValleVanDocument myDocument = myDocumentServer.GetDocument(theUniformDocumentIdentifier, FindPattern);
            myDocument.DocumentLinkClicked += new System.EventHandler(ValleVanBrowser_DocumentLinkClicked);
            myDocumentList.Add(myDocument);
            Display(myDocumentHistory.Add(myDocument.Title, myDocumentList.LastIndex));

            // Restore the regular cursor
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Passes the location, qualification, laterality and stress factor titles to the server,
        /// which builds the document from them; the title stays as the server set it.
        /// </summary>
        public void Navigate(string theUniformDocumentIdentifier, string theLocationTitle, string theQualificationTitle, string theLateralityTitle, string[] theStressFactorsTitles)
        {
            // Show the wait cursor while the document is loading
            Mouse.OverrideCursor = Cursors.Wait;

            // Always provide a newly created studio document instance!
            //
            ValleVanDocument myDocument = myDocumentServer.GetDocument(theUniformDocumentIdentifier, theLocationTitle, theQualificationTitle, theLateralityTitle, theStressFactorsTitles, FindPattern);
            myDocument.DocumentLinkClicked += new System.EventHandler(ValleVanBrowser_DocumentLinkClicked);
            myDocumentList.Add(myDocument);
            Display(myDocumentHistory.Add(myDocument.Title, myDocumentList.LastIndex));

            // Restore the regular cursor
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Loads a training document and names it after the training.
        /// </summary>
        public void Navigate(string theUniformDocumentIdentifier, Training theTraining, string theQualificationTitle)
        {
            // Show the wait cursor while the document is loading
            Mouse.OverrideCursor = Cursors.Wait;

            // Always provide a newly created studio document instance!
            //
            ValleVanDocument myDocument = myDocumentServer.GetDocument(theUniformDocumentIdentifier, theTraining, theQualificationTitle, FindPattern);
            // For a training titled "T" the title becomes "Training: T"; a null training title
            // gives just "Training".
            myDocument.Title = theTraining.Title == null ? "Training" : string.Format("Training: {0}", theTraining.Title);
            myDocument.DocumentLinkClicked += new System.EventHandler(ValleVanBrowser_DocumentLinkClicked);
            myDocumentList.Add(myDocument);
            Display(myDocumentHistory.Add(myDocument.Title, myDocumentList.LastIndex));

            // Restore the regular cursor
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Works like the training overload but for an exercise.
        /// </summary>
        public void Navigate(string theUniformDocumentIdentifier, Exercise theExercise, string theQualificationTitle)
        {
            // Show the wait cursor while the document is loading
            Mouse.OverrideCursor = Cursors.Wait;

            // Always provide a newly created studio document instance!
            //
            ValleVanDocument myDocument = myDocumentServer.GetDocument(theUniformDocumentIdentifier, theExercise, theQualificationTitle, FindPattern);
            // An exercise titled "E" gives "Übung: E"; a null title gives "Übung".
            myDocument.Title = theExercise.Title == null ? "Übung" : string.Format("Übung: {0}", theExercise.Title);
            myDocument.DocumentLinkClicked += new System.EventHandler(ValleVanBrowser_DocumentLinkClicked);
            myDocumentList.Add(myDocument);
            Display(myDocumentHistory.Add(myDocument.Title, myDocumentList.LastIndex));

            // Restore the regular cursor
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Builds the document from the given XML data and takes its title from that data where
        /// possible.
        /// </summary>
        public void Navigate(string theUniformDocumentIdentifier, XElement theDocumentData)
        {
            // Show the wait cursor while the document is loading
            Mouse.OverrideCursor = Cursors.Wait;

            // Always provide a newly created studio document instance!
            //
            ValleVanDocument myDocument = myDocumentServer.GetDocument(theUniformDocumentIdentifier, theDocumentData, FindPattern);
            // Throws a GarbeLor for a "StudyPresentation" identifier that does not split into
            // three parts, so nothing is added to the list or history in that case.
            myDocument.Title = GetDocumentTitle(theDocumentData.Attribute("DisplayTitle"), theUniformDocumentIdentifier);
            myDocument.DocumentLinkClicked += new System.EventHandler(ValleVanBrowser_DocumentLinkClicked);
            myDocumentList.Add(myDocument);
            Display(myDocumentHistory.Add(myDocument.Title, myDocumentList.LastIndex));

            // Restore the regular cursor
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Passes the element and XSLT file to the server for transformation; the server's title is
        /// kept.
        /// </summary>
        public void Navigate(string theUniformDocumentIdentifier, XElement theXElement, FileInfo theXsltFilePath)
        {
            // Show the wait cursor while the document is loading
            Mouse.OverrideCursor = Cursors.Wait;

            // Always provide a newly created studio document instance!
            //
            ValleVanDocument myDocument = myDocumentServer.GetDocument(theUniformDocumentIdentifier, theXElement, theXsltFilePath, FindPattern);
            myDocument.DocumentLinkClicked += new System.EventHandler(ValleVanBrowser_DocumentLinkClicked);
            myDocumentList.Add(myDocument);
            Display(myDocumentHistory.Add(myDocument.Title, myDocumentList.LastIndex));

            // Restore the regular cursor
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Turns an exception into a displayable report; links in the report are handled like those
        /// in any other document.
        /// </summary>
        public void Navigate(string theUniformDocumentIdentifier, Exception theException)
        {
            // Show the wait cursor while the document is loading
            Mouse.OverrideCursor = Cursors.Wait;

            // Always provide a newly created studio document instance!
            //
            ValleVanDocument myDocument = myDocumentServer.GetDocument(theUniformDocumentIdentifier, theException, FindPattern);
            // Every exception report gets this fixed title, so history entries for several reports
            // look the same.
            myDocument.Title = "Fehlerreport: Programmausführung";
            myDocument.DocumentLinkClicked += new System.EventHandler(ValleVanBrowser_DocumentLinkClicked);
            myDocumentList.Add(myDocument);
            Display(myDocumentHistory.Add(myDocument.Title, myDocumentList.LastIndex));

            // Restore the regular cursor
            Mouse.OverrideCursor = null;
        }

        #endregion

        #region Functions performing the manipulations of printing a document, saving it as an XPS file and viewing it

        /// <summary>
        /// Prints the current document's content on the default printer without a dialog; any
        /// failure is rethrown as a GarbeLor naming the document.
        /// </summary>
        public void PrintDocument()
        {
            try
            {
                // Print document with the default printer.
                //
                FlowDocumentServer.Print(myDocumentList.Get(myDocumentHistory.Current.DocumentListIndex).Document.Content);
            }
            catch (Exception theException)
            {
                // Wraps the original exception as the inner exception, so its details stay
                // available to the caller.
                throw new GarbeLor(string.Format("Print document '{0}' with default printer failed.", myDocumentHistory.Current.DocumentTitle), theException);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Lets the user pick a printer and settings first; cancelling the dialog prints nothing.
        /// </summary>
        public void Print()
        {
            try
            {
                // Create a print dialog providing control of the printer
                PrintDialog myPrintDialog = new PrintDialog();
                // ShowDialog returns a nullable bool; only an explicit true continues to printing.
                if (myPrintDialog.ShowDialog().Value == true)
                {
                    // Print document based on print dialog settings.
                    //
                    myPrintDialog.PrintDocument((myDocumentList.Get(myDocumentHistory.Current.DocumentListIndex).Document.Content as IDocumentPaginatorSource).DocumentPaginator, myDocumentHistory.Current.DisplayTitle);
                }
            }
            catch (Exception theException)
            {
                throw new GarbeLor(string.Format("Print document '{0}' failed.", myDocumentHistory.Current.DocumentTitle), theException);
            }
        }

        /// <summary>
        /// Saves the current document as an XPS file at a path chosen by the user; cancelling
        /// writes nothing.
        /// </summary>
        public void Save()
        {
            // Created outside the try block so the catch block can include the chosen file name in
            // its error message.
            SaveFileDialog mySaveFileDialog = new SaveFileDialog();
            try
            {
                // Create a file save dialog in order to save the current XPS document
                //
                mySaveFileDialog.Filter = "XML Paper Specification (XPS) Files (*.xps)|*.xps";
                mySaveFileDialog.InitialDirectory = GetInitialDirectory();
                mySaveFileDialog.FileName = GetInitialFileName();
                // Makes the dialog restore the process's current directory, which the relative
                // "UserDocuments" path in GetInitialDirectory depends on.
                mySaveFileDialog.RestoreDirectory = true;
                if (mySaveFileDialog.ShowDialog().Value == true)
                {
                    // Save document as XML Paper Specification (XPS) file.
                    //
                    FlowDocumentServer.SaveAsXpsFile(myDocumentList.Get(myDocumentHistory.Current.DocumentListIndex).Document.Content, mySaveFileDialog.FileName);
                }
            }
            catch (Exception theException)
            {
                throw new GarbeLor(string.Format("Save document '{0}' as XML Paper Specification (XPS) file '{1}' failed.", myDocumentHistory.Current.DocumentTitle, mySaveFileDialog.FileName), theException);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Prefers a writable "UserDocuments" folder relative to the current directory, then
        /// C:\temp.
        /// </summary>
        private string GetInitialDirectory()
        {
            // The user application's directory
            //
            if (Directory.Exists("UserDocuments") && (new DirectoryInfo("UserDocuments").Attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly) return "UserDocuments";

            else if (Directory.Exists("C:\\temp")) return "C:\\temp";
            else return null; // defaults to "MyDocuments" folder.
        }

        /// <summary>
        /// Windows file names cannot contain ':', so a title such as "Training: Yoga" becomes
        /// "Training -- Yoga".
        /// </summary>
        private string GetInitialFileName()
        {
            return myDocumentHistory.Current.DocumentTitle.Replace(":", " --");
        }

        /// <summary>
        /// Opens a non-modal window that shows the current document converted to a fixed layout.
        /// </summary>
        public void View()
        {
            try
            {
                // Create an XPS document viewer in order to view the current XPS document ...
                //
                XpsViewer myXpsViewer = new XpsViewer();

                // Convert current document to XPS document format.
                //
                myXpsViewer.Document = XpsViewer.ConvertFlowDocumentToFixedDocument(myDocumentList.Get(myDocumentHistory.Current.DocumentListIndex).Document.Content);
                // Activates the preview window when it opens, so it comes to the front instead of
                // appearing behind the browser.
                myXpsViewer.ShowActivated = true;
                myXpsViewer.Show();
            }
            catch (Exception theException)
            {
                throw new GarbeLor(string.Format("View document '{0}' in XML Paper Specification (XPS) format failed.", myDocumentHistory.Current.DocumentTitle), theException);
            }
        }

        #endregion
    }
}
