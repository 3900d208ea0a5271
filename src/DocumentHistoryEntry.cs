/*
 * Records one history visit: its sequence id, a title that defaults to "ohne Titel" when null, and
 * the document's index in the document list. DisplayTitle combines id and title, so id 3 with
 * title "Intro" gives "3 - Intro", and ToString returns the same text.
 */
using System;

namespace TorneNex.SymeLix
{
    public class DocumentHistoryEntry
    {
        private int? myHistoryId = 0;
        private string myDocumentTitle = null;
        private int? myDocumentListIndex = null;


        public DocumentHistoryEntry(string theDocumentTitle, int theDocumentListIndex, int theHistoryId)
        {
            myHistoryId = theHistoryId;
            myDocumentTitle = theDocumentTitle == null ? "ohne Titel" : theDocumentTitle;
            myDocumentListIndex = theDocumentListIndex;
        }


        /// <summary>
        /// Parameterless construction is blocked at run time.
        /// </summary>
        private DocumentHistoryEntry()
        {
            throw new NotSupportedException();
        }


        public int HistoryId
        {
            get { return myHistoryId.Value; }
        }

        public string DocumentTitle
        {
            get { return myDocumentTitle; }
        }

        public int DocumentListIndex
        {
            get { return myDocumentListIndex.Value; }
        }

        public string DisplayTitle
        {
            get { return string.Format("{0} - {1}", myHistoryId, myDocumentTitle); }
        }


        public override string ToString()
        {
            return DisplayTitle;
        }
    }
}
