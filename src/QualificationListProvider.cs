/*
 * Wraps each qualification title from QualificationProvider in a new Qualification element with a
 * Title child, building a fresh list on every access in the provider's order EH, SSD, San, RD.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    class QualificationListProvider
    {
        public static IList<XElement> TitleItems
        {
            get
            {
                IList<XElement> theQualificationItems = new List<XElement>();

                foreach (XAttribute aQualificationTitle in QualificationProvider.Instance.QualificationTitles)
                {
                    XElement theQualificationItem = new XElement("Qualification");
                    theQualificationItem.Add(new XElement("Title", aQualificationTitle.Value));

                    theQualificationItems.Add(theQualificationItem);
                }

                return theQualificationItems;
            }
        }
    }
}
