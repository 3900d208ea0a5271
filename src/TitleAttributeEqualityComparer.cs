/*
 * Compares XML elements only by the string value of their Title attribute, so hash-based sets or
 * Distinct treat elements with equal titles as one item.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  public class TitleAttributeEqualityComparer : IEqualityComparer<XElement>
  {
    #region methods...
    #region helper methods...
    /// <summary>
    /// Both elements need a Title attribute, or reading Value throws.
    /// </summary>
    public bool Equals(XElement theElementA, XElement theElementB)
    {
      return
        theElementA.Attribute("Title").Value ==
        theElementB.Attribute("Title").Value;
    }

    public int GetHashCode(XElement theElement)
    {
      return
        theElement.Attribute("Title").Value.GetHashCode();
    }
    #endregion
    #endregion
  }
}
