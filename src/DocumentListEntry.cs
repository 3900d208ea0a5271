/*
 * Pairs a document with a scroll viewer that is created at construction and shows the document's
 * Content, so each entry carries a ready display for its document.
 */
using System;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
    public class DocumentListEntry
    {
        private ValleVanDocument myDocument = null;
        private FlowDocumentScrollViewer myDocumentViewer = null;


        public DocumentListEntry(ValleVanDocument theDocument)
        {
            myDocument = theDocument;
            myDocumentViewer = new FlowDocumentScrollViewer();
            // A null document throws NullReferenceException here.
            myDocumentViewer.Document = theDocument.Content;
        }


        private DocumentListEntry()
        {
            // Parameterless construction is blocked at run time.
            throw new NotSupportedException();
        }


        public ValleVanDocument Document
        {
            get { return myDocument; }
        }

        public FlowDocumentScrollViewer DocumentViewer
        {
            get { return myDocumentViewer; }
        }
    }
}
