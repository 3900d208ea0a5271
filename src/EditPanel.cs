/*
 * A WPF user control lets the user build a new text for a target TextBlock by picking entries from
 * a list of source strings. SetEditor fills the title, the statistics and the selection list. It
 * then checks the runtime subtype with a series of "this is" tests to choose one of three editing
 * surfaces, and attaches a matching click handler to the selection list. These surfaces are a
 * single-item text box, a multi-item list box and a free edit text box. The Apply, Clear and Close
 * buttons write the built text, an empty text, or nothing back to the target, and each then calls
 * EditApplicationController.FinishEditing. Source, Title and Target must be set before SetEditor
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Text.RegularExpressions;


namespace TorneNex.SymeLix
{
    public partial class EditPanel : UserControl, IEditPanel
    {
        #region Private definition

        /// <summary>
        /// Raw entries shown in the selection list. SetSelectionList iterates it, so it must be
        /// assigned before SetEditor. A non-null value is all that IsStarted checks.
        /// </summary>
        private string[] mySource = null;
        /// <summary>
        /// Used only in the statistics text. Without a value it prints as an empty string, because
        /// Nullable ToString returns "" in that case.
        /// </summary>
        private int? myNumberOfSourceItems = null;
        private int? myNumberOfSourceEnumerations = null;

        private string myTitle = null;
        /// <summary>
        /// Its Text seeds every manipulation surface and is overwritten on Apply or Clear. Almost
        /// every private method dereferences it, so it has to be set before SetEditor.
        /// </summary>
        private TextBlock myTarget = null;

        private EditorNavigatorFinder myFinder = null;

        #endregion



        #region Initialization

        public EditPanel()
        {
            InitializeComponent();

            // The finder is given the selection list box and the status text block, so searching
            // acts on the same list the user picks entries from.
            myFinder = new EditorNavigatorFinder(mySelectionListBox, myFindResultStatusTextBlock);
        }

        #endregion


        
        #region Properties

        public string[] Source
        {
            set { mySource = value; }
        }

        public int? NumberOfSourceItems
        {
            set { myNumberOfSourceItems = value; }
        }

        public int? NumberOfSourceEnumerations
        {
            set { myNumberOfSourceEnumerations = value; }
        }

        public TextBlock Target
        {
            get { return myTarget; }
            set { myTarget = value; }
        }

        public string Title
        {
            get { return myTitle; }
            set { myTitle = value; }
        }

        #endregion
        


        #region Public functions

        /// <summary>
        /// Is the editor started
        /// </summary>
        public bool IsStarted
        {
            get
            {
                // Only the source array decides this. Title, target and counts may still be unset
                // when it returns true.
                return mySource != null;
            }
        }

        public void InitializeEditor(TextBlock theTarget)
        {
            myTarget = theTarget;            
        }

        public void SetEditor()
        {
            myTitleTextBlock.Text = myTitle;
            // With 3 enumerations and 12 items this shows "3/12". If enumerations is null it shows
            // "/12".
            myStatisticsTextBlock.Text = string.Format("{0}/{1}", myNumberOfSourceEnumerations.ToString(), myNumberOfSourceItems.ToString());

            // The selection list is filled before the navigation area is set up, because the
            // letter navigator inspects the list items to decide which letters respond to clicks.
            SetSelectionList();
            SetNavigationArea();            
            SetManipulationArea();
        }

        /// <summary>
        /// Empty in this class. Subclasses can override it.
        /// </summary>
        public virtual void StartEditor()
        {
        }

        #endregion



        #region Static functions

        /// <summary>
        /// The text goes into a single Run. Code elsewhere in this class reads an item's text back
        /// through Inlines.FirstInline cast to Run, so that Run must stay first.
        /// </summary>
        public static TextBlock GetListItem(string theText)
        {
            TextBlock listItem = new TextBlock(new Run(theText));
            listItem.Background = Brushes.Transparent;
            listItem.TextWrapping = TextWrapping.Wrap;
            
            return listItem;             
        }

        public static TextBlock GetColoredListItem(string theText, Regex theRegularExpression)
        {
            TextBlock listItem = new TextBlock();
            listItem.Background = Brushes.Transparent;
            listItem.TextWrapping = TextWrapping.Wrap;
            
            // Each matched text comes back as a part of its own, however many groups the pattern
            // holds, and gets highlighted here.
            foreach (string subString in StringColorCoder.SplitKeepingMatches(theRegularExpression, theText))
            {
                Run partRun = new Run(subString);

                // A piece is highlighted when the pattern matches somewhere inside it. Every other
                // piece is added without a background.
                if (theRegularExpression.IsMatch(subString))
                    partRun.Background = new SolidColorBrush(Colors.YellowGreen);

                listItem.Inlines.Add(partRun);
            }

            return listItem;
        }

        #endregion



        #region Event handling

        /// <summary>
        /// Copies the raw source text stored in the clicked entry's Tag into the single-item text
        /// box, replacing what was there.
        /// </summary>
        private void mySelectionListBox_SingleItemListEditorMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mySelectionListBox.SelectedItem != null)
            {
                myManipulationSingleItemTextBox.Text = (mySelectionListBox.SelectedItem as TextBlock).Tag as string;
            }
        }

        /// <summary>
        /// This handler reads the single-item text box rather than the clicked entry. It relies on
        /// the single-item handler, which was subscribed earlier, having already copied the entry's
        /// text there. WPF calls handlers on the same element in the order they were added.
        /// </summary>
        private void mySelectionListBox_PositionEditorMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mySelectionListBox.SelectedItem != null)
            {
                ShowPosition(myEhPositionCanvas, myManipulationSingleItemTextBox.Text, "EH");
                ShowPosition(mySanPositionCanvas, myManipulationSingleItemTextBox.Text, "San");
                ShowPosition(myRdPositionCanvas, myManipulationSingleItemTextBox.Text, "RD");
            }
        }

        /// <summary>
        /// Appends a new item built from the clicked entry's Tag and selects it. The same entry can
        /// be added any number of times.
        /// </summary>
        private void mySelectionListBox_MultiItemListEditorMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mySelectionListBox.SelectedItem != null)
            {
                myManipulationMultiItemListBox.Items.Add(GetListItem((mySelectionListBox.SelectedItem as TextBlock).Tag as string));
                myManipulationMultiItemListBox.SelectedIndex = myManipulationMultiItemListBox.Items.Count - 1;
            }
        }

        /// <summary>
        /// Replaces the whole edit text with the clicked entry. It does not append.
        /// </summary>
        private void mySelectionListBox_SingleLineTextEditorMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mySelectionListBox.SelectedItem != null)
            {
                myManipulationEditTextBox.Text = (mySelectionListBox.SelectedItem as TextBlock).Tag as string;            
            }
        }

        private void mySelectionListBox_MultiLineTextEditorMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mySelectionListBox.SelectedItem != null)
            {
                // The entry is appended on a new line, and no separator is added when the box is
                // empty. For example, "" plus "A" gives "A", and then "A" plus "B" gives "A", a
                // newline, and "B".
                myManipulationEditTextBox.Text = String.Format("{0}{1}{2}", myManipulationEditTextBox.Text, myManipulationEditTextBox.Text == "" ? "" : Environment.NewLine, (mySelectionListBox.SelectedItem as TextBlock).Tag as string);           
            }                      
        }

        /// <summary>
        /// The finding count is written even when Search returned early because the search text was
        /// blank.
        /// </summary>
        private void myFindStartSearchButton_Click(object sender, RoutedEventArgs e)
        {
            Search();
            myFindResultStatusTextBlock.Text = myFinder.NumberOfFindings.ToString();
        }

        /// <summary>
        /// Pressing Return runs the search, clears the status text and jumps straight to the first
        /// finding if there is one.
        /// </summary>
        private void myFindTextBox_KeyDown(object sender, KeyEventArgs theEventArguments)
        {
            if (theEventArguments.Key == Key.Return)
            {
                Search();
                myFindResultStatusTextBlock.Text = "";
                if (myFinder.HasFindings) myFinder.First();
            }
        }

        private void myFindResetSearchButton_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor stays in place while the finder resets, and is released by setting
            // the override back to null.
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

            myFinder.Reset();
            myFindTextBox.Text = "";
            myFindResultStatusTextBlock.Text = "";
            // Hiding the panel removes the next, previous, first and last buttons until a new
            // search finds something.
            myFindListNavigatorStackPanal.Visibility = Visibility.Hidden;

            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        private void myFindNextFindingButton_Click(object sender, RoutedEventArgs e)
        {
            myFinder.Next();            
        }

        private void myFindPreviousFindingButton_Click(object sender, RoutedEventArgs e)
        {
            myFinder.Previous();
        }

        private void myFindFirstFindingButton_Click(object sender, RoutedEventArgs e)
        {
            myFinder.First();            
        }

        private void myFindLastFindingButton_Click(object sender, RoutedEventArgs e)
        {
            myFinder.Last();            
        }

        private void Search()
        {
            // Blank or whitespace-only text does nothing: the finder state and the visibility of
            // the navigator panel stay as they were.
            if (myFindTextBox.Text.Trim() == "") return;

            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

            myFinder.Find(myFindTextBox.Text);
            // The navigation buttons are shown only when the finder reports at least one finding.
            myFindListNavigatorStackPanal.Visibility = myFinder.HasFindings ? Visibility.Visible : Visibility.Hidden;

            System.Windows.Input.Mouse.OverrideCursor = null;

        }


        /// <summary>
        /// Moves the selected item one place down. With an empty list nothing happens, and with no
        /// selection a message box asks the user to mark an entry.
        /// </summary>
        private void myManipulationMultiItemMoveDownButton_Click(object sender, RoutedEventArgs e)
        {
            if (myManipulationMultiItemListBox.Items.Count > 0)
            {
                if (myManipulationMultiItemListBox.SelectedItems.Count > 0)
                {
                    // SelectedIndex is the index of the first selected item, so only that item is
                    // moved.
                    int index = myManipulationMultiItemListBox.SelectedIndex;

                    // The last item cannot move down, so nothing happens for it.
                    if (index < myManipulationMultiItemListBox.Items.Count - 1)
                    {
                        // A fresh TextBlock is built from the first Run's text, so only that text
                        // is carried over to the new position.
                        TextBlock item = GetListItem(((myManipulationMultiItemListBox.SelectedItem as TextBlock).Inlines.FirstInline as Run).Text);

                        myManipulationMultiItemListBox.Items.Remove(myManipulationMultiItemListBox.SelectedItem);
                        myManipulationMultiItemListBox.Items.Insert(index + 1, item);

                        // Example: in the list A, B, C with B selected (index 1), B is removed and
                        // reinserted at 2, giving A, C, B with B still selected.
                        myManipulationMultiItemListBox.SelectedIndex = index + 1;
                    }
                }
                else
                {
                    MessageBox.Show("Bitte markieren Sie einen Eintrag in der Liste.", "Editor - Eintrag nach unten verschieben", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Mirrors the move-down handler. Index 0 cannot move up, so the first item stays where it
        /// is.
        /// </summary>
        private void myManipulationMultiItemMoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            if (myManipulationMultiItemListBox.Items.Count > 0)
            {
                if (myManipulationMultiItemListBox.SelectedItems.Count > 0)
                {
                    int index = myManipulationMultiItemListBox.SelectedIndex;

                    if (index > 0)
                    {
                        TextBlock item = GetListItem(((myManipulationMultiItemListBox.SelectedItem as TextBlock).Inlines.FirstInline as Run).Text);

                        myManipulationMultiItemListBox.Items.Remove(myManipulationMultiItemListBox.SelectedItem);
                        myManipulationMultiItemListBox.Items.Insert(index - 1, item);

                        myManipulationMultiItemListBox.SelectedIndex = index - 1;        
                    }
                }
                else
                {
                    MessageBox.Show("Bitte markieren Sie einen Eintrag in der Liste.", "Editor - Eintrag nach oben verschieben", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Removes the selected item and keeps a selection on a neighbouring item.
        /// </summary>
        private void myManipulationMultiItemRemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (myManipulationMultiItemListBox.Items.Count > 0)
            {
                if (myManipulationMultiItemListBox.SelectedItems.Count > 0)
                {
                    int index = myManipulationMultiItemListBox.SelectedIndex;

                    myManipulationMultiItemListBox.Items.Remove(myManipulationMultiItemListBox.SelectedItem);

                    // When the removed item was last, the selection steps back one place. In a
                    // list of 3, removing index 2 leaves 2 items, so index 1 is selected. Removing
                    // the only item selects -1, which means nothing is selected.
                    if (index == myManipulationMultiItemListBox.Items.Count)
                    {
                        myManipulationMultiItemListBox.SelectedIndex = index - 1;
                    }
                    else
                    {
                        myManipulationMultiItemListBox.SelectedIndex = index;
                    }
                }
                else
                {
                    MessageBox.Show("Bitte markieren Sie einen Eintrag in der Liste.", "Editor - Eintrag löschen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Clearing the selection first makes the Apply button of the edit overlay append a new
        /// item instead of replacing one.
        /// </summary>
        private void myManipulationMultiItemCreateButton_Click(object sender, RoutedEventArgs e)
        {
            myManipulationMultiItemListBox.SelectedIndex = -1;
            VisibleManipulationItemEditor("");                    
        }

        private void myManipulationMultiItemModifyButton_Click(object sender, RoutedEventArgs e)
        {
            if (myManipulationMultiItemListBox.Items.Count > 0)
            {
                if (myManipulationMultiItemListBox.SelectedItems.Count > 0)
                {
                    // The overlay opens with the selected item's text, and Apply later writes the
                    // result back at the same index.
                    VisibleManipulationItemEditor(((myManipulationMultiItemListBox.SelectedItem as TextBlock).Inlines.FirstInline as Run).Text);
                }
                else
                {
                    MessageBox.Show("Bitte markieren Sie einen Eintrag in der Liste.", "Editor - Eintrag ändern", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }    
        }

        private void myManipulationEditApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // A selected index means the overlay was opened through Modify, so that item is
            // replaced. Otherwise it was opened through Create, and a new item is appended.
            if (myManipulationMultiItemListBox.SelectedIndex != -1)
            {
                int index = myManipulationMultiItemListBox.SelectedIndex;               
                myManipulationMultiItemListBox.Items[index] = GetListItem(myManipulationEditTextBox.Text);
                
                // Resetting to -1 first makes the next assignment a real change of value, so the
                // replaced item at that index is selected anew.
                myManipulationMultiItemListBox.SelectedIndex = -1;
                myManipulationMultiItemListBox.SelectedIndex = index;
            }
            else
            {
                myManipulationMultiItemListBox.Items.Add(GetListItem(myManipulationEditTextBox.Text));
                myManipulationMultiItemListBox.SelectedIndex = myManipulationMultiItemListBox.Items.Count - 1;
            }

            // Closing the overlay enables the selection list and control area again and brings
            // back the multi-item grid.
            HideManipulationItemEditor();
        }

        private void myManipulationEditClearButton_Click(object sender, RoutedEventArgs e)
        {
            myManipulationEditTextBox.Text = "";
        }

        private void myManipulationEditCloseButton_Click(object sender, RoutedEventArgs e)
        {
            HideManipulationItemEditor();
        }


        /// <summary>
        /// Replaces whatever follows the first comma of the selected item with ", rechts". Only the
        /// first Run's text is kept.
        /// </summary>
        private void myEmergencyLateralityRightButton_Click(object sender, EventArgs e)
        {
            if (myManipulationMultiItemListBox.Items.Count > 0)
            {
                if (myManipulationMultiItemListBox.SelectedItems.Count > 0)
                {
                    int index = myManipulationMultiItemListBox.SelectedIndex;
                    // Example: "Title, links" splits into "Title" and " links", and the new text
                    // becomes "Title, rechts". Text without a comma keeps its whole text as the
                    // first part.
                    string[] emergencyTitle = ((myManipulationMultiItemListBox.SelectedItem as TextBlock).Inlines.FirstInline as Run).Text.Split(new char[] { ',' });

                    myManipulationMultiItemListBox.Items[index] = GetListItem(string.Format("{0}, rechts", emergencyTitle[0]));

                    myManipulationMultiItemListBox.SelectedIndex = -1;
                    myManipulationMultiItemListBox.SelectedIndex = index;
                }
                else
                {
                    MessageBox.Show("Bitte markieren Sie einen Eintrag in der Liste.", "Editor - Seitigkeit 'rechts' setzen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }    
        }

        private void myEmergencyLateralityNoneButton_Click(object sender, EventArgs e)
        {
            if (myManipulationMultiItemListBox.Items.Count > 0)
            {
                if (myManipulationMultiItemListBox.SelectedItems.Count > 0)
                {
                    int index = myManipulationMultiItemListBox.SelectedIndex;
                    string[] emergencyTitle = ((myManipulationMultiItemListBox.SelectedItem as TextBlock).Inlines.FirstInline as Run).Text.Split(new char[] { ',' });

                    // Keeps only the part before the first comma, which removes any laterality
                    // suffix.
                    myManipulationMultiItemListBox.Items[index] = GetListItem(emergencyTitle[0]);

                    myManipulationMultiItemListBox.SelectedIndex = -1;
                    myManipulationMultiItemListBox.SelectedIndex = index;
                }
                else
                {
                    MessageBox.Show("Bitte markieren Sie einen Eintrag in der Liste.", "Editor - Seitigkeit zurücksetzen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }    
        }

        private void myEmergencyLateralityLeftButton_Click(object sender, EventArgs e)
        {
            if (myManipulationMultiItemListBox.Items.Count > 0) 
            {
                if (myManipulationMultiItemListBox.SelectedItems.Count > 0)
                {
                    int index = myManipulationMultiItemListBox.SelectedIndex;
                    string[] emergencyTitle = ((myManipulationMultiItemListBox.SelectedItem as TextBlock).Inlines.FirstInline as Run).Text.Split(new char[] { ',' });

                    myManipulationMultiItemListBox.Items[index] = GetListItem(string.Format("{0}, links", emergencyTitle[0]));

                    myManipulationMultiItemListBox.SelectedIndex = -1;
                    myManipulationMultiItemListBox.SelectedIndex = index;
                }
                else
                {
                    MessageBox.Show("Bitte markieren Sie einen Eintrag in der Liste.", "Editor - Seitigkeit 'links' setzen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }    
        }

        
        /// <summary>
        /// Strips any " (EH)", " (San)" or " (RD)" suffix and then adds " (EH)". Each item
        /// therefore carries at most one of these markers.
        /// </summary>
        private void myMedicalAidEhButton_Click(object sender, EventArgs e)
        {
            if (myManipulationMultiItemListBox.Items.Count > 0)
            {
                if (myManipulationMultiItemListBox.SelectedItems.Count > 0)
                {
                    int index = myManipulationMultiItemListBox.SelectedIndex;
                    // Example: "Item (San)" becomes "Item", and the new text is "Item (EH)".
                    // Running it on "Item (EH)" gives the same text again.
                    string medicalAid = ((myManipulationMultiItemListBox.SelectedItem as TextBlock).Inlines.FirstInline as Run).Text.Replace(" (EH)", "").Replace(" (San)", "").Replace(" (RD)", "");

                    myManipulationMultiItemListBox.Items[index] = GetListItem(string.Format("{0} (EH)", medicalAid));

                    myManipulationMultiItemListBox.SelectedIndex = -1;
                    myManipulationMultiItemListBox.SelectedIndex = index;
                }
                else
                {
                    MessageBox.Show("Bitte markieren Sie einen Eintrag in der Liste.", "Editor - Maßnahmen 'Erste-Hilfe (EH)' setzen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }    
        }

        private void myMedicalAidSanButton_Click(object sender, EventArgs e)
        {
            if (myManipulationMultiItemListBox.Items.Count > 0)
            {
                if (myManipulationMultiItemListBox.SelectedItems.Count > 0)
                {
                    int index = myManipulationMultiItemListBox.SelectedIndex;
                    string medicalAid = ((myManipulationMultiItemListBox.SelectedItem as TextBlock).Inlines.FirstInline as Run).Text.Replace(" (EH)", "").Replace(" (San)", "").Replace(" (RD)", "");

                    myManipulationMultiItemListBox.Items[index] = GetListItem(string.Format("{0} (San)", medicalAid));

                    myManipulationMultiItemListBox.SelectedIndex = -1;
                    myManipulationMultiItemListBox.SelectedIndex = index;
                }
                else
                {
                    MessageBox.Show("Bitte markieren Sie einen Eintrag in der Liste.", "Editor - Maßnahmen 'Sanitätsdienst (San)' setzen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }    
        }

        private void myMedicalAidRdButton_Click(object sender, EventArgs e)
        {
            if (myManipulationMultiItemListBox.Items.Count > 0)
            {
                if (myManipulationMultiItemListBox.SelectedItems.Count > 0)
                {
                    int index = myManipulationMultiItemListBox.SelectedIndex;
                    string medicalAid = ((myManipulationMultiItemListBox.SelectedItem as TextBlock).Inlines.FirstInline as Run).Text.Replace(" (EH)", "").Replace(" (San)", "").Replace(" (RD)", "");

                    myManipulationMultiItemListBox.Items[index] = GetListItem(string.Format("{0} (RD)", medicalAid));

                    myManipulationMultiItemListBox.SelectedIndex = -1;
                    myManipulationMultiItemListBox.SelectedIndex = index;
                }
                else
                {
                    MessageBox.Show("Bitte markieren Sie einen Eintrag in der Liste.", "Editor - Maßnahmen 'Rettungsdienst (RD)' setzen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }    
        }


        private void myApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // The data is written before the layout is set. SetTargetLayout makes the target bold,
            // and ResetTargetLayout later reads that bold weight.
            SetTargetData(GetTargetData());
            SetTargetLayout();

            EditApplicationController.FinishEditing();
        }

        private void myClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Empties the target and the manipulation area. ResetTargetLayout keeps the font
            // weight, so a target that was applied earlier keeps the editor foreground.
            SetTargetData("");

            ResetTargetLayout();
            ResetSelectionArea();
            ClearManipulationArea();

            EditApplicationController.FinishEditing();
        }

        private void myCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the target text untouched and rebuilds the manipulation area from it, which
            // discards the user's unapplied changes.
            ResetTargetLayout();            
            ResetSelectionArea();            
            ResetManipulationArea();

            EditApplicationController.FinishEditing();
        }

        #endregion



        #region Private functions

        private void SetSelectionList()
        {
            // The list is cleared first, so calling SetEditor again does not duplicate the
            // entries.
            mySelectionListBox.Items.Clear();

            foreach (string element in mySource)
            {
                mySelectionListBox.Items.Add(GetSelectionListItem(element));
            }
        }

        private void ResetSelectionArea()
        {
            // An empty list has no first item to scroll to, so the method returns early.
            if (mySelectionListBox.Items.Count < 1) return;

            mySelectionListBox.SelectedIndex = -1;
            mySelectionListBox.ScrollIntoView(mySelectionListBox.Items[0]);
        }


        private void SetManipulationArea()
        {
            // Each test runs independently, so a type that matches several of these checks gets
            // every matching setup applied, in this order.
            if (this is SingleItemSelectListEditor) SetToSingleItemSelectListEditor();
            if (this is SingleItemEditListEditor) SetToSingleItemEditListEditor();
            if (this is MultiItemSelectListEditor) SetToMultiItemSelectListEditor();
            if (this is MultiItemEditListEditor) SetToMultiItemEditListEditor();
            if (this is SingleLineTextEditor) SetToSingleLineTextEditor();
            if (this is MultiLineTextEditor) SetToMultiLineTextEditor();
        }

        private void SetToSingleItemSelectListEditor()
        {
            myManipulationSingleItemGrid.Visibility = Visibility.Visible;
            // The select variant makes the single-item box read-only, so its value can only come
            // from clicks in the selection list.
            myManipulationSingleItemTextBox.IsReadOnly = true;
            myManipulationSingleItemTextBox.Background = Application.Current.Resources["myEditorBackground"] as Brush;
            myManipulationSingleItemTextBox.Text = myTarget.Text;            

            // The single-item handler is subscribed before the position handler, which the
            // position handler depends on.
            mySelectionListBox.MouseLeftButtonUp += mySelectionListBox_SingleItemListEditorMouseLeftButtonUp;

            if (this is PositionEditor) UpdateToPositionEditor();
        }

        private void UpdateToPositionEditor()
        {
            // The canvases are drawn only when the trimmed target text is a known position title.
            // The untrimmed text is what gets passed to ShowPosition.
            if (PositionProvider.Instance.IsPositionTitle(myTarget.Text.Trim()))
            {
                ShowPosition(myEhPositionCanvas, myTarget.Text, "EH");
                ShowPosition(mySanPositionCanvas, myTarget.Text, "San");
                ShowPosition(myRdPositionCanvas, myTarget.Text, "RD");
            }

            // The position grid is shown even when no drawing was produced, so its canvases can
            // stay empty until a list click.
            myManipulationSingleItemPositionGrid.Visibility = Visibility.Visible;

            mySelectionListBox.MouseLeftButtonUp += mySelectionListBox_PositionEditorMouseLeftButtonUp;                  
        }

        private void SetToSingleItemEditListEditor()
        {
            myManipulationSingleItemGrid.Visibility = Visibility.Visible;
            // Unlike the select variant, the box stays editable, so the user can type a value or
            // take one from the list.
            myManipulationSingleItemTextBox.Text = myTarget.Text;

            mySelectionListBox.MouseLeftButtonUp += mySelectionListBox_SingleItemListEditorMouseLeftButtonUp;                        
        }


        private void SetToMultiItemSelectListEditor()
        {
            myManipulationMultiItemGrid.Visibility = Visibility.Visible;

            // The multi-item list is filled from the bulleted target text. See GetTargetList for
            // the format it expects.
            foreach (TextBlock item in GetTargetList(myTarget.Text))
            {
                myManipulationMultiItemListBox.Items.Add(item);
            }

            // The laterality buttons appear only for EmergencyTitlesEditor.
            if (this is EmergencyTitlesEditor) myEmergencyLateralityStackPanel.Visibility = Visibility.Visible;

            mySelectionListBox.MouseLeftButtonUp += mySelectionListBox_MultiItemListEditorMouseLeftButtonUp;
        }

        private void SetToMultiItemEditListEditor()
        {
            myManipulationMultiItemGrid.Visibility = Visibility.Visible;

            foreach (TextBlock item in GetTargetList(myTarget.Text))
            {
                myManipulationMultiItemListBox.Items.Add(item);
            }

            // Only the edit variant shows Create and Modify, which open the item overlay.
            myManipulationMultiItemCreateButton.Visibility = Visibility.Visible;
            myManipulationMultiItemModifyButton.Visibility = Visibility.Visible;

            // The medical aid buttons appear only for MedicalAidEditor.
            if (this is MedicalAidEditor) myMedicalAidStackPanel.Visibility = Visibility.Visible;

            mySelectionListBox.MouseLeftButtonUp += mySelectionListBox_MultiItemListEditorMouseLeftButtonUp;
        }


        private void SetToSingleLineTextEditor()
        {
            myManipulationEditGrid.Visibility = Visibility.Visible;
            myManipulationEditTextBox.Text = myTarget.Text;
            
            // In the text editors the edit grid is the main surface. Apply and Close belong to the
            // item overlay, so they are hidden here, and the panel's own Apply writes the text.
            myManipulationEditApplyButton.Visibility = Visibility.Hidden;
            myManipulationEditCloseButton.Visibility = Visibility.Hidden;

            mySelectionListBox.MouseLeftButtonUp += mySelectionListBox_SingleLineTextEditorMouseLeftButtonUp;
        }

        private void SetToMultiLineTextEditor()
        {
            myManipulationEditGrid.Visibility = Visibility.Visible;
            // Multi-line mode allows Return in the box. The target text is assigned after this.
            myManipulationEditTextBox.AcceptsReturn = true;
            myManipulationEditTextBox.Text = myTarget.Text;

            myManipulationEditApplyButton.Visibility = Visibility.Hidden;
            myManipulationEditCloseButton.Visibility = Visibility.Hidden;

            mySelectionListBox.MouseLeftButtonUp += mySelectionListBox_MultiLineTextEditorMouseLeftButtonUp;
        }


        /// <summary>
        /// Restores each surface from the current target text. The matching of types uses the same
        /// independent "this is" tests as the setup.
        /// </summary>
        private void ResetManipulationArea()
        {
            if (this is SingleItemListEditor) ResetSingleItemListEditor();
            if (this is MultiItemListEditor) ResetMultiItemListEditor();
            if (this is TextEditor) ResetTextEditor();
        }

        private void ResetSingleItemListEditor()
        {
            myManipulationSingleItemTextBox.Text = myTarget.Text;
        }

        private void ResetMultiItemListEditor()
        {
            // The list is cleared before refilling so the restored items replace the edited ones.
            myManipulationMultiItemListBox.Items.Clear();

            foreach (TextBlock item in GetTargetList(myTarget.Text))
            {
                myManipulationMultiItemListBox.Items.Add(item);
            }
        }

        private void ResetTextEditor()
        {
            myManipulationEditTextBox.Text = myTarget.Text;
        }


        /// <summary>
        /// Empties the surfaces without reading the target.
        /// </summary>
        private void ClearManipulationArea()
        {
            if (this is SingleItemListEditor) ClearSingleItemListEditor();
            if (this is MultiItemListEditor) ClearMultiItemListEditor();
            if (this is TextEditor) ClearTextEditor();
        }

        private void ClearSingleItemListEditor()
        {
            myManipulationSingleItemTextBox.Text = "";
        }

        private void ClearMultiItemListEditor()
        {
            myManipulationMultiItemListBox.Items.Clear();
        }

        private void ClearTextEditor()
        {
            myManipulationEditTextBox.Text = "";
        }


        private void SetNavigationArea()
        {
            // EmergencyTitlesEditor gets the letter navigator. The check two lines down excludes
            // it from the find grid even though it is a multi-item editor.
            if (this is EmergencyTitlesEditor) SetListNavigator();
            if (this is SingleItemListEditor) SetListNavigator();
            if (this is MultiItemListEditor && (this as EmergencyTitlesEditor) == null) SetFindNavigator();
            if (this is TextEditor) SetFindNavigator();
        }

        private void SetListNavigator()
        {
            myNavigatorStackPanel.Children.Add(GetListNavigator());
            myNavigatorStackPanel.Visibility = Visibility.Visible;
        }

        private void SetFindNavigator()
        {
            myFindGrid.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// The first matching editor kind decides how the text is built. A type that matches none
        /// of them reaches the exception below.
        /// </summary>
        private string GetTargetData()
        {
            if (this is SingleItemListEditor) return GetTargetDataFromSingleItemListEditor();
            if (this is MultiItemListEditor) return GetTargetDataFromMultiItemListEditor();
            if (this is TextEditor) return GetTargetDataFromTextEditor();

            throw new GarbeLor(string.Format("Get Traget Data form editor of type {0} failed.", GetType().Name));
        }

        private string GetTargetDataFromSingleItemListEditor()
        {
            return myManipulationSingleItemTextBox.Text;
        }

        private string GetTargetDataFromMultiItemListEditor()
        {
            StringBuilder returnValue = new StringBuilder("");

            if (myManipulationMultiItemListBox.Items.Count > 0)
            {
                // Every item gets a "▪ " prefix, and items are joined with Environment.NewLine.
                // For example, the items A and B become "▪ A", a newline, and "▪ B". An empty list
                // gives "".
                returnValue.AppendFormat("▪ {0}", ((myManipulationMultiItemListBox.Items[0] as TextBlock).Inlines.FirstInline as Run).Text);                

                for (int i = 1; i < myManipulationMultiItemListBox.Items.Count; i++)
                {
                    returnValue.Append(Environment.NewLine);
                    returnValue.AppendFormat("▪ {0}", ((myManipulationMultiItemListBox.Items[i] as TextBlock).Inlines.FirstInline as Run).Text);
                }                                
            }

            return returnValue.ToString();
        }

        private string GetTargetDataFromTextEditor()
        {
            return myManipulationEditTextBox.Text;
        }


        private void SetTargetData(string theText)
        {
            myTarget.Text = theText;
        }


        /// <summary>
        /// Parses the format written by GetTargetDataFromMultiItemListEditor. Lines are split on
        /// '\n', the first two characters are dropped and the rest is trimmed. For example, "▪ A"
        /// followed by a carriage return becomes "A", because Trim removes that carriage return.
        /// </summary>
        private IList<TextBlock> GetTargetList(string theTargetText)
        {                        
            IList<TextBlock> target = new List<TextBlock>();

            // An empty target gives an empty list rather than one blank item.
            if (theTargetText != String.Empty)
            {
                foreach (string element in theTargetText.Split(new char[] { '\n' }))
                {
                    target.Add(GetListItem(element.Substring(2).Trim()));
                }
            }

            return target;
        }

        private TextBlock GetSelectionListItem(string theText)
        {
            TextBlock listItem = new TextBlock(new Run(theText));
            // Tag keeps the raw source text. The selection click handlers read the Tag rather than
            // the displayed Run.
            listItem.Tag = theText;
            listItem.LineHeight = 0.0034;
            listItem.Margin = new Thickness(0, 0, 0, 2);
            listItem.Background = Brushes.Transparent;
            listItem.TextWrapping = TextWrapping.Wrap;

            return listItem;
        }


        private void SetTargetLayout()
        {
            // Applied targets are shown bold with the editor foreground taken from the application
            // resources.
            myTarget.Background = Brushes.White;            
            myTarget.FontWeight = FontWeights.Bold;
            myTarget.Foreground = Application.Current.Resources["myEditorForeground"] as Brush;
        }

        private void ResetTargetLayout()
        {
            myTarget.Background = Brushes.White;            
            // Only the colour is reset. A bold target, meaning one that was applied earlier, keeps
            // the editor foreground, and any other target turns black.
            myTarget.Foreground = myTarget.FontWeight == FontWeights.Bold ? Application.Current.Resources["myEditorForeground"] as Brush : Brushes.Black;
        }

        
        /// <summary>
        /// Builds one blue Run per character, separated by spaces. Only characters that begin a
        /// selection list entry are underlined, get the hand cursor and react to the mouse. The
        /// list must therefore be filled before this runs.
        /// </summary>
        public TextBlock GetListNavigator()
        {
            string letters = "<>-1234567890AÄBCDEFGHIJKLMNOÖPQRSTUÜVWXYZ";
            char[] lettersArray = letters.ToCharArray();

            TextBlock navigator = new TextBlock();
            navigator.TextWrapping = TextWrapping.Wrap;

            foreach (char element in lettersArray)
            {
                Run navigatorLetter = new Run(element.ToString());
                navigatorLetter.Foreground = Brushes.Blue;

                if (IsLetterInUse(element))
                {
                    navigatorLetter.TextDecorations.Add(TextDecorations.Underline);
                    navigatorLetter.Cursor = Cursors.Hand;
                    navigatorLetter.MouseEnter += new MouseEventHandler(NavigatorLetter_MouseEnter);
                    navigatorLetter.MouseLeave += new MouseEventHandler(NavigatorLetter_MouseLeave);
                    navigatorLetter.MouseDown += new MouseButtonEventHandler(NavigatorLetter_MouseDown);
                }

                navigator.Inlines.Add(navigatorLetter);
                navigator.Inlines.Add(new Run(" "));
            }

            return navigator;
        }
        
        private bool IsLetterInUse(char theLetter)
        {
            foreach (TextBlock item in mySelectionListBox.Items)
            {
                // The entry text is upper-cased before the comparison, so "apple" counts for "A".
                // The digits and symbols in the navigator string are compared as they are.
                if (((item.Inlines.FirstInline as Run).Text.ToUpper()).StartsWith(theLetter.ToString())) return true;
            }

            return false;
        }

        /// <summary>
        /// Hover colour for active letters. The leave handler turns them back to blue.
        /// </summary>
        private void NavigatorLetter_MouseEnter(object theSender, MouseEventArgs e)
        {
            ((Run)theSender).Foreground = Brushes.Red;
        }

        private void NavigatorLetter_MouseLeave(object theSender, MouseEventArgs e)
        {
            ((Run)theSender).Foreground = Brushes.Blue;
        }

        /// <summary>
        /// Scrolls the selection list to the first entry that starts with the clicked character,
        /// once again comparing in upper case.
        /// </summary>
        private void NavigatorLetter_MouseDown(object theSender, MouseButtonEventArgs e)
        {
            foreach (TextBlock listDataItem in mySelectionListBox.Items)
            {
                if (((listDataItem.Inlines.FirstInline as Run).Text).ToUpper().StartsWith((theSender as Run).Text))
                {
                    // The list is first scrolled to its last item and then back to the match.
                    // Because the second scroll goes upward, the match is brought into view at the
                    // top of the list.
                    mySelectionListBox.ScrollIntoView(mySelectionListBox.Items[mySelectionListBox.Items.Count - 1]);
                    // UpdateLayout after each scroll lets the first scroll take effect before the
                    // second one is measured.
                    mySelectionListBox.UpdateLayout();

                    mySelectionListBox.ScrollIntoView(listDataItem);
                    mySelectionListBox.UpdateLayout();
                    break;
                }
            }
        }


        /// <summary>
        /// Turns the multi-item area into a modal-like text editor. The selection list and control
        /// area are disabled and the list grid is hidden until Apply or Close calls
        /// HideManipulationItemEditor.
        /// </summary>
        private void VisibleManipulationItemEditor(string theTextToEdit)
        {
            mySelectionListBox.IsEnabled = false;
            myManipulationMultiItemGrid.Visibility = Visibility.Hidden;
            myControlAreaStackPanel.IsEnabled = false;
            
            myManipulationEditGrid.Visibility = Visibility.Visible;
            myManipulationEditTextBox.Text = theTextToEdit;

            // Focus moves into the box so the user can type at once.
            Keyboard.Focus(myManipulationEditTextBox);
        }

        private void HideManipulationItemEditor()
        {
            myManipulationEditGrid.Visibility = Visibility.Hidden;
            mySelectionListBox.IsEnabled = true;
            myManipulationMultiItemGrid.Visibility = Visibility.Visible;
            myControlAreaStackPanel.IsEnabled = true;
        }
        
        private void ShowPosition(Canvas thePositionCanvas, string thePositionTitle, string theQualificationId)
        {
            // The drawing comes back as an XElement. It is turned into a string and parsed by
            // XamlReader into a live Canvas.
            XElement drawing = new PositionXamlEngine().GetCanvas(thePositionTitle, theQualificationId);
            Size size = PositionProvider.Instance.GetPositionSize(thePositionTitle, theQualificationId);

            // Earlier drawings are removed, so each canvas shows only the latest position.
            thePositionCanvas.Children.Clear();
            thePositionCanvas.Children.Add(XamlReader.Load(XmlReader.Create(new StringReader(drawing.ToString()))) as Canvas);
            
            // The canvas takes the size reported for this title and qualification id.
            thePositionCanvas.Width = size.Width;
            thePositionCanvas.Height = size.Height;
        }

        #endregion                
    }
}
