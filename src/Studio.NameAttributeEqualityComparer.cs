/*
 * Compares XElements by their Name attribute value alone, case-sensitively, so that set operations
 * such as Distinct treat elements with equal names as duplicates. Every element passed in needs a
 * Name attribute.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class NameAttributeEqualityComparer : IEqualityComparer<XElement>
    {
        public bool Equals(XElement theElementA, XElement theElementB)
        {
            return theElementA.Attribute("Name").Value == theElementB.Attribute("Name").Value;
        }

        public int GetHashCode(XElement theElement)
        {
            return theElement.Attribute("Name").Value.GetHashCode();
        }
    }
}
