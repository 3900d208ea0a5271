using System;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    // PLACEHOLDER: replaced by the real provider.
    public class DocumentTitleConformityProvider
    {
        public XElement DocumentTitleConformityData { get { throw new NotImplementedException(); } }
    }
}
