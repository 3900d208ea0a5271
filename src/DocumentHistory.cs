/*
 * Keeps back-and-forward navigation over documents. It holds an append-only journal of every new
 * visit plus a back stack and a forward stack around the current entry. Add and Get record a new
 * position and empty the forward stack. GetPrevious and GetNext move one step by shifting the
 * current entry onto the opposite stack. Clear rebuilds all collections and resets the current
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;

namespace TorneNex.SymeLix
{
    public class DocumentHistory
    {
        private IList<DocumentHistoryEntry> myDocumentJournal = null;
        private DocumentHistoryEntry myCurrentDocumentHistoryEntry = null;
        private Stack<DocumentHistoryEntry> myNextStack = null;
        private Stack<DocumentHistoryEntry> myPreviousStack = null;


        public DocumentHistory()
        {
            Initialize();
        }


        public IList<DocumentHistoryEntry> Journal
        {
            get { return myDocumentJournal; }
        }

        public DocumentHistoryEntry Current
        {
            get { return myCurrentDocumentHistoryEntry == null ? null : myCurrentDocumentHistoryEntry; }
            set { myCurrentDocumentHistoryEntry = value; }
        }

        public int Length
        {
            get { return myDocumentJournal.Count; }
        }


        public void Clear()
        {
            Initialize();
        }


        public DocumentHistoryEntry Add(string theDocumentTitle, int theDocumentIndex)
        {
            // The first visit has no earlier entry, so the back stack starts empty.
            if (myDocumentJournal.Count > 0)
                myPreviousStack.Push(Current);

            myNextStack.Clear();

            // HistoryId is the journal count before adding, so ids run 0, 1, 2 in visit order.
            Current = new DocumentHistoryEntry(theDocumentTitle, theDocumentIndex, myDocumentJournal.Count);

            myDocumentJournal.Add(Current);

            return Current;
        }


        public DocumentHistoryEntry Get(int theIndex)
        {
            // An out-of-range index returns null and leaves the state unchanged.
            if (theIndex < 0 || theIndex > myDocumentJournal.Count - 1)
                return null;

            // Jumping to an existing journal entry counts as a move on the back stack, but adds no
            // journal entry.
            myPreviousStack.Push(Current);
            myNextStack.Clear();

            Current = myDocumentJournal[theIndex];

            return Current;
        }


        public DocumentHistoryEntry GetNext()
        {
            if (myNextStack.Count == 0)
                return null;

            myPreviousStack.Push(Current);
            // Example: after visits A, B and C, GetPrevious returns B and leaves A on the back
            // stack and C on the forward stack. GetNext then returns C.
            Current = myNextStack.Peek();
            return myNextStack.Pop();
        }


        public DocumentHistoryEntry GetPrevious()
        {
            if (myPreviousStack.Count == 0)
                return null;

            myNextStack.Push(Current);
            Current = myPreviousStack.Peek();
            return myPreviousStack.Pop();
        }


        private void Initialize()
        {
            myDocumentJournal = new List<DocumentHistoryEntry>();
            myCurrentDocumentHistoryEntry = null;
            myNextStack = new Stack<DocumentHistoryEntry>();
            myPreviousStack = new Stack<DocumentHistoryEntry>();
        }
    }
}
