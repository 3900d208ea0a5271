/*
 * Sets up a selection list for the "Geschlecht" attribute of Mime elements. The choices come from
 * the fixed sex enumeration list, not from the values stored in the studies; the study attributes
 * are only counted.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
  internal class BystanderSexEditor : SingleItemSelectListEditor
  {
    public BystanderSexEditor(TextBlock theTarget)
    {
      Title = "Mime - Geschlecht";
      InitializeEditor(theTarget);
    }

    public override void StartEditor()
    {
      var theAttributes = from theBystander in MedicalRecordProvider.Instance.Studys.Descendants("Mime")
                          select theBystander.Attribute("Geschlecht");

      // Counts every Mime element, including those without a Geschlecht attribute, because the
      // query keeps null attributes.
      NumberOfSourceItems = theAttributes.Count();

      var theValues = EmergencyEnumerationListProvider.Instance.GetSexIdEnumerations();

      NumberOfSourceEnumerations = theValues.Count();

      Source = theValues.ToArray();

      SetEditor();
    }
  }
}
