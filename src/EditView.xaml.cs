/*
 * Builds the pieces of a key/value editing view in WPF. Subclasses fill a ListBox created in the
 * constructor with group headers, empty-string delimiter entries and Grid blocks. Each Grid block
 * has two 20-pixel indent columns, a 175-pixel key column and a star value column. Headers sit in
 * row 0; key/value pairs sit in columns 2 and 3 at a row the caller chooses. When an edit panel is
 * supplied, the key is styled as editable, and clicking it highlights the value that follows it
 * among the Grid's children and passes the key to EditApplicationController.StartEditing. A
 * comparer also treats XML elements as equal when their Value text matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DataGridTemplate = System.Windows.Controls.Grid;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Interaktionslogik für EditView.xaml
    /// </summary>
    public partial class EditView : UserControl
    {
        /// <summary>
        /// Created in the constructor and appended to by every AddEditView method. It is not put
        /// into the XAML content here; it is handed out through GetEditListBox.
        /// </summary>
        ListBox myListBox = null;
        protected EditView() {
            this.InitializeComponent();

            myListBox = new ListBox();
        }

        /// <summary>
        /// The star width takes whatever space the fixed columns leave. MinWidth stops the value
        /// column shrinking below 125 pixels.
        /// </summary>
        protected ColumnDefinition GetStarColumnDefinition() {
            var theColumnDefinition = new ColumnDefinition();
            theColumnDefinition.Width = new GridLength(1, GridUnitType.Star);
            theColumnDefinition.MinWidth = 125;
            return theColumnDefinition;
        }

        protected ColumnDefinition GetIndentColumnDefinition() {
            var theColumnDefinition = new ColumnDefinition();
            theColumnDefinition.Width = new GridLength(20);
            return theColumnDefinition;
        }

        protected ColumnDefinition GetKeyColumnDefinition() {
            var theColumnDefinition = new ColumnDefinition();
            theColumnDefinition.Width = new GridLength(175);
            return theColumnDefinition;
        }

        protected RowDefinition GetDelimiterRowDefinition() {
            var theRowDefinition = new RowDefinition();
            theRowDefinition.Height = new GridLength(10);
            return theRowDefinition;
        }
        protected RowDefinition GetAutoRowDefinition() {
            var theRowDefinition = new RowDefinition();
            theRowDefinition.Height = GridLength.Auto;
            return theRowDefinition;
        }

        protected ListBox GetEditListBox() {
            return myListBox;
        }

        protected void AddEditViewGroupHeaderRow(string theTitle) {
            myListBox.Items.Add(GetGroupHeader(theTitle));
        }

        protected void AddEditViewDataRow(DataGridTemplate theData) {
            myListBox.Items.Add(theData);
        }

        /// <summary>
        /// The entry is an empty string, so the ListBox shows it as a blank item that separates
        /// groups.
        /// </summary>
        protected void AddEditViewDelimiterRow() {
            myListBox.Items.Add("");
        }

        /// <summary>
        /// Empty body; calling it has no effect.
        /// </summary>
        protected void Skip() { }

        /// <summary>
        /// Column indices: 0 and 1 are 20-pixel indents, 2 is the 175-pixel key and 3 is the star
        /// value. The fixed part is 215 pixels, plus at least 125 for the value.
        /// </summary>
        protected DataGridTemplate GetDataGridTemplate() {
            var theDataGrid = new DataGridTemplate();

            theDataGrid.ColumnDefinitions.Add(GetIndentColumnDefinition());
            theDataGrid.ColumnDefinitions.Add(GetIndentColumnDefinition());
            theDataGrid.ColumnDefinitions.Add(GetKeyColumnDefinition());
            theDataGrid.ColumnDefinitions.Add(GetStarColumnDefinition());

            return theDataGrid;
        }

        /// <summary>
        /// Adds one auto row, but the header always goes into row 0, whatever rows already exist.
        /// It starts in column 1 and spans the key column, so it is indented 20 pixels and keys 40.
        /// Data rows should use indices from 1 so they do not share its row.
        /// </summary>
        protected void AddDataGridGroupHeaderRow(DataGridTemplate theDataGrid, string theTitle) {
            theDataGrid.RowDefinitions.Add(GetAutoRowDefinition());
            var theGroupHeader = GetGroupHeader(theTitle);
            DataGridTemplate.SetColumn(theGroupHeader, 1);
            DataGridTemplate.SetColumnSpan(theGroupHeader, 2);
            DataGridTemplate.SetRow(theGroupHeader, 0);
            theDataGrid.Children.Add(theGroupHeader);
        }
        /// <summary>
        /// Same layout as the plain header, with the deleteable style. It returns the TextBlock so
        /// the caller can work with the header afterwards.
        /// </summary>
        protected TextBlock AddDataGridDeleteableGroupHeaderRow(DataGridTemplate theDataGrid, string theTitle) {
            theDataGrid.RowDefinitions.Add(GetAutoRowDefinition());
            var theGroupHeader = GetDeleteableGroupHeader(theTitle);
            DataGridTemplate.SetColumn(theGroupHeader, 1);
            DataGridTemplate.SetColumnSpan(theGroupHeader, 2);
            DataGridTemplate.SetRow(theGroupHeader, 0);
            theDataGrid.Children.Add(theGroupHeader);
            return theGroupHeader;
        }

        /// <summary>
        /// Inserts a row definition at theRowIndex, so the index may be at most the current row
        /// count. Example: after one header row, index 1 appends row 1. The key gets a trailing
        /// colon, for example "Name:". Without a panel the key is plain text and no value is added.
        /// </summary>
        protected void AddDataGridDataRow(DataGridTemplate theDataGrid, int theRowIndex, string theDataKey, IEditPanel theEditPanel) {
            theDataGrid.RowDefinitions.Insert(theRowIndex, GetAutoRowDefinition());
            var theDataKeyTextBlock = GetKey(theDataKey + ":");
            if (theEditPanel != null) {
                theDataKeyTextBlock.SetResourceReference(StyleProperty, "myEditableKeyTextStyle");
                theDataKeyTextBlock.MouseLeftButtonUp += EditableDataKey_MouseLeftButtonUp;
                theDataKeyTextBlock.Tag = theEditPanel;
            }
            DataGridTemplate.SetColumn(theDataKeyTextBlock, 2);
            DataGridTemplate.SetRow(theDataKeyTextBlock, theRowIndex);
            theDataGrid.Children.Add(theDataKeyTextBlock);
            // The panel's Target is added directly after the key. The click handler depends on
            // this, because it finds the value as the next child.
            if (theEditPanel != null) {
                DataGridTemplate.SetColumn(theEditPanel.Target, 3);
                DataGridTemplate.SetRow(theEditPanel.Target, theRowIndex);
                theDataGrid.Children.Add(theEditPanel.Target);
            }
        }

        /// <summary>
        /// Unlike the other overload, the value TextBlock is always added, and when a panel exists
        /// it becomes the panel's Target.
        /// </summary>
        protected void AddDataGridDataRow(DataGridTemplate theDataGrid, int theRowIndex, string theDataKey, IEditPanel theEditPanel, TextBlock theDataValue) {
            theDataGrid.RowDefinitions.Insert(theRowIndex, GetAutoRowDefinition());
            var theDataKeyTextBlock = GetKey(theDataKey + ":");
            if (theEditPanel != null) {
                theDataKeyTextBlock.SetResourceReference(StyleProperty, "myEditableKeyTextStyle");
                theDataKeyTextBlock.MouseLeftButtonUp += EditableDataKey_MouseLeftButtonUp;
                theEditPanel.Target = theDataValue;
                theDataKeyTextBlock.Tag = theEditPanel;
            }
            DataGridTemplate.SetColumn(theDataKeyTextBlock, 2);
            DataGridTemplate.SetRow(theDataKeyTextBlock, theRowIndex);
            theDataGrid.Children.Add(theDataKeyTextBlock);
            DataGridTemplate.SetColumn(theDataValue, 3);
            DataGridTemplate.SetRow(theDataValue, theRowIndex);
            theDataGrid.Children.Add(theDataValue);
        }

        protected TextBlock GetKey(string theTitle) {
            var theVisual = new TextBlock();
            theVisual.Text = theTitle;
            return theVisual;
        }

        protected TextBlock GetSingleLineTextValue(string theValue) {
            var theVisual = new TextBlock();
            theVisual.Text = theValue;
            theVisual.SetResourceReference(StyleProperty, "myDataTextStyle");
            return theVisual;
        }

        /// <summary>
        /// Lines are joined with Environment.NewLine and no separator is left at the end. For
        /// example, ["a","b"] becomes "a", a newline, then "b". An empty array gives empty text,
        /// and a null array throws on Length.
        /// </summary>
        protected TextBlock GetMultiLineTextValue(string[] theValues) {
            var theVisual = new TextBlock();
            var theBuilder = new StringBuilder("");
            if (theValues.Length > 0) {
                theBuilder.Append(theValues[0]);
                for (int i = 1; i < theValues.Length; i++) {
                    theBuilder.Append(Environment.NewLine);
                    theBuilder.Append(theValues[i]);
                }
            }
            theVisual.Text = theBuilder.ToString();
            theVisual.SetResourceReference(StyleProperty, "myDataTextStyle");
            return theVisual;
        }

        /// <summary>
        /// Like the multi-line value, but each item gets a "▪ " prefix. For example, ["x","y"]
        /// becomes "▪ x", a newline, then "▪ y".
        /// </summary>
        protected TextBlock GetListTextValue(string[] theValues) {
            var theVisual = new TextBlock();
            var theBuilder = new StringBuilder("");
            if (theValues.Length > 0) {
                theBuilder.AppendFormat("▪ {0}", theValues[0]);
                for (int i = 1; i < theValues.Length; i++) {
                    theBuilder.Append(Environment.NewLine);
                    theBuilder.AppendFormat("▪ {0}", theValues[i]);
                }
            }
            theVisual.Text = theBuilder.ToString();
            theVisual.SetResourceReference(StyleProperty, "myDataTextStyle");
            return theVisual;
        }

        /// <summary>
        /// The clicked key's parent Grid is searched for the child right after the key, which is
        /// the value added next by AddDataGridDataRow. That value is recoloured with the editor
        /// background and white text. The key, whose Tag holds the IEditPanel, is then handed to
        /// the controller.
        /// </summary>
        private void EditableDataKey_MouseLeftButtonUp(object theSender, MouseButtonEventArgs e) {
            var theParent = (theSender as TextBlock).Parent as Grid;
            var theDataValue = theParent.Children[theParent.Children.IndexOf(theSender as TextBlock) + 1] as TextBlock;
            theDataValue.Background = Application.Current.Resources["myEditorBackground"] as System.Windows.Media.Brush;
            theDataValue.Foreground = System.Windows.Media.Brushes.White;
            EditApplicationController.StartEditing(theSender as TextBlock);
        }

        TextBlock GetGroupHeader(string theTitle) {
            var theVisual = new TextBlock();
            theVisual.Text = theTitle;
            return theVisual;
        }

        TextBlock GetDeleteableGroupHeader(string theTitle) {
            var theVisual = new TextBlock();
            theVisual.Text = theTitle;
            theVisual.SetResourceReference(StyleProperty, "myDeleteableBlockHeaderTextStyle");
            return theVisual;
        }
    }

    /// <summary>
    /// Compares elements only by Value, the combined text of all their descendant text. For
    /// example, &lt;a&gt;1&lt;/a&gt; and &lt;b&gt;1&lt;/b&gt; are equal, and names and attributes
    /// are ignored. GetHashCode hashes the same Value, so equal elements always hash alike.
    /// </summary>
    public class ElementValueEqualityComparer : IEqualityComparer<System.Xml.Linq.XElement>
    {
        public bool Equals(System.Xml.Linq.XElement theElementA, System.Xml.Linq.XElement theElementB) {
            return theElementA.Value == theElementB.Value;
        }
        public int GetHashCode(System.Xml.Linq.XElement theElement) {
            return theElement.Value.GetHashCode();
        }
    }
}
