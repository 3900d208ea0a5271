using System;
using System.Xml;

namespace TorneNex.SymeLix
{
    // PLACEHOLDER: replaced by the real provider.
    public static class DocumentsTreeProvider
    {
        public static XmlDocument ScreenTree { get { throw new NotImplementedException(); } }

        public static XmlNode ArtefactUidManagerTree { get { throw new NotImplementedException(); } }
    }
}
