/*
 * Event data that carries the reference text of a clicked document link, fixed at construction.
 */
using System;

namespace TorneNex.SymeLix
{
    public class DocumentLinkClickEventArgs : EventArgs
    {
        private readonly string myReference;


        public DocumentLinkClickEventArgs(string theReference)
        {
            myReference = theReference;
        }


        public string Reference
        {
            get { return myReference; }
        }
    }
}
