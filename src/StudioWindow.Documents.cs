using System.Windows;
using System.Xml;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow
    {
        #region documents tree (DocumentsTreeProvider.ScreenTree)

        /// <summary>
        /// The tree is given to the tree view when it is shown, after the window's start has loaded
        /// the catalogues the generated topics are made from (the tree itself is built once).
        /// </summary>
        private void myDocumentsTreeView_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            myDocumentsTreeView.DataContext = DocumentsTreeProvider.ScreenTree;
        }

        /// <summary>
        /// A picked topic is shown in the browser; chapters and sections only open and close.
        /// </summary>
        private void myDocumentsTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> theEventArguments)
        {
            if (theEventArguments.NewValue is XmlElement aTopic && aTopic.Name == "Topic")
            {
                myBrowser.Navigate(aTopic.GetAttribute("UniformDocumentIdentifier"));
            }
        }

        #endregion
    }
}
