/*
 * Each handler starts one background creation through RunCreation. It passes a German display
 * title for the progress lines and the status report, no worker argument, and a lambda. The lambda
 * builds a XamlBookCreator on the run's controller and writes the product from the documents
 * screen tree and the artefact UID manager tree into a new root folder, and its bool becomes the
 * run's success.
 */
using System.Windows;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow
    {
        #region books: XPS book, HTML4/HTML5 website and eBook pages of the ticked topics

        /// <summary>
        /// Each product is one creator run over the topics ticked in the documents tree, into a new
        /// product folder.
        /// </summary>
        private void myXpsBookMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            // The new root path is asked for inside the lambda, so it is only fetched when the
            // worker runs the creation.
            RunCreation("XPS-Buch", null, aController => new XamlBookCreator(aController).CreateXpsBook(DocumentsTreeProvider.ScreenTree, DocumentsTreeProvider.ArtefactUidManagerTree, PathProvider.Instance.GetNewXpsBookRootDirectoryPath()));
        }

        private void myHtml4WebsiteMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("HTML4-Website", null, aController => new XamlBookCreator(aController).CreateHtml4WebsitePages(DocumentsTreeProvider.ScreenTree, DocumentsTreeProvider.ArtefactUidManagerTree, PathProvider.Instance.GetNewHtml4WebsiteRootDirectoryPath()));
        }

        private void myHtml5WebsiteMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("HTML5-Website", null, aController => new XamlBookCreator(aController).CreateHtml5WebsitePages(DocumentsTreeProvider.ScreenTree, DocumentsTreeProvider.ArtefactUidManagerTree, PathProvider.Instance.GetNewHtml5WebsiteRootDirectoryPath()));
        }

        /// <summary>
        /// The eBook pages go to the path provided for a new ePUB book root.
        /// </summary>
        private void myEBookMenuItem_Click(object sender, RoutedEventArgs theEventArguments)
        {
            RunCreation("eBook-Seiten", null, aController => new XamlBookCreator(aController).CreateEBookPages(DocumentsTreeProvider.ScreenTree, DocumentsTreeProvider.ArtefactUidManagerTree, PathProvider.Instance.GetNewEpubBookRootDirectoryPath()));
        }

        #endregion
    }
}
