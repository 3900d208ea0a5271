/*
 * Treats two XML attributes as equal when their values match, whatever their names, and hashes by
 * value so the hash agrees with equality.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  public class AttributeValueEqualityComparer : IEqualityComparer<XAttribute>
  {
    public bool Equals( XAttribute theAttributeA, XAttribute theAttributeB )
    {
      return theAttributeA.Value == theAttributeB.Value;
    }

    public int GetHashCode( XAttribute theAttribute )
    {
      return theAttribute.Value.GetHashCode();
    }
  }
}
