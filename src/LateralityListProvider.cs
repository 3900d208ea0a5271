/*
 * Exposes laterality titles from the medical record provider as a list of XML nodes, each a
 * Laterality element with a Title child. The constructor is private, so the class is used only
 * through its static property.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    class LateralityListProvider
    {
        #region Data

        public static IList<XElement> TitleItems
        {
            get
            {
                // Builds a new list on every read, so callers may change the returned nodes
                // without affecting later reads.
                List<XElement> aTitleItems = new List<XElement>();
                foreach (XAttribute aTitle in MedicalRecordProvider.Instance.LateralityTitles)
                {
                    XElement aNode = new XElement("Laterality");
                    aNode.Add(new XElement("Title", aTitle.Value));
                    aTitleItems.Add(aNode);
                }
                return aTitleItems;
            }
        }
        #endregion

        #region Constructor

        private LateralityListProvider()
        { }

        #endregion
    }
}
