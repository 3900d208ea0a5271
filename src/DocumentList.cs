/*
 * Holds documents in insertion order, each wrapped with its own viewer, and returns entries by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorneNex.SymeLix
{
    public class DocumentList
    {
        private IList<DocumentListEntry> myDocumentList = new List<DocumentListEntry>();


        public int FirstIndex
        {
            get { return 0; }
        }

        public int LastIndex
        {
            // An empty list also reports 0, so LastIndex alone cannot tell an empty list from one
            // with a single entry.
            get { return myDocumentList.Count() > 0 ? myDocumentList.Count() - 1 : 0; }
        }


        public void Add(ValleVanDocument theDocument)
        {
            myDocumentList.Add(new DocumentListEntry(theDocument));
        }


        public DocumentListEntry Get(int theDocumentIndex)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            return myDocumentList[theDocumentIndex];
        }
    }
}
