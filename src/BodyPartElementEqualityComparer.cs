/*
 * Compares body part elements by their Code and Defect attributes and by the Code of their Organ
 * child. An element without Organ matches only another element without Organ.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  public class BodyPartElementEqualityComparer : IEqualityComparer<XElement>
  {
    public bool Equals( XElement theElementA, XElement theElementB )
    {
      // An element lacking Code or Defect makes Equals throw NullReferenceException.
      string aCodeA = theElementA.Attribute( "Code" ).Value;
      string aCodeB = theElementB.Attribute( "Code" ).Value;

      string aDefectA = theElementA.Attribute( "Defect" ).Value;
      string aDefectB = theElementB.Attribute( "Defect" ).Value;

      string aOrganCodeA = theElementA.Element( "Organ" ) != null ? theElementA.Element( "Organ" ).Attribute( "Code" ).Value : null;
      string aOrganCodeB = theElementB.Element( "Organ" ) != null ? theElementB.Element( "Organ" ).Attribute( "Code" ).Value : null;

      return
        aCodeA == aCodeB &&
        aDefectA == aDefectB &&
        aOrganCodeA == aOrganCodeB;
    }

    public int GetHashCode( XElement theElement )
    {
      return theElement.Value.GetHashCode();
    }
  }
}
