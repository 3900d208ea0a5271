/*
 * Builds a selection list of the distinct "Einsatzart" values on Notfallort elements, sorted as
 * text. The query is deferred, so each Count and the final ToArray run it again.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
  internal class EinsatzartEditor : SingleItemSelectListEditor
  {
    public EinsatzartEditor(TextBlock theTarget)
    {
      Title = "Einsatzart";
      InitializeEditor(theTarget);
    }

    public override void StartEditor()
    {
      // The where clause drops locations without the attribute before counting, so
      // NumberOfSourceItems counts only locations that have it.
      var theAttributes = from theLocation in MedicalRecordProvider.Instance.Studys.Descendants("Notfallort")
                          where theLocation.Attribute("Einsatzart") != null
                          select theLocation.Attribute("Einsatzart");

      NumberOfSourceItems = theAttributes.Count();

      theAttributes = theAttributes.Distinct(new AttributeValueEqualityComparer()).OrderBy(aEinsatzart => aEinsatzart.Value);

      NumberOfSourceEnumerations = theAttributes.Count();

      Source = theAttributes.Select(aEinsatzart => aEinsatzart.Value).ToArray();

      SetEditor();
    }
  }
}
