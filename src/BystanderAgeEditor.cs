/*
 * Fills an editable single-item list with the distinct "Alter" values found on every "Mime"
 * element in all studies, sorted as text. The counts are taken before and after the values are
 * filtered and merged.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
  internal class BystanderAgeEditor : SingleItemEditListEditor
  {
    public BystanderAgeEditor(TextBlock theTarget)
    {
      Title = "Mime - Alter";
      InitializeEditor(theTarget);
    }

    public override void StartEditor()
    {
      var theAttributes = from theBystander in MedicalRecordProvider.Instance.Studys.Descendants("Mime")
                          select theBystander.Attribute("Alter");

      // Counts every Mime element, including those without an Alter attribute, because null
      // attributes are only dropped on the next step.
      NumberOfSourceItems = theAttributes.Count();

      // Sorting compares strings, not numbers, so "10" comes before "9".
      theAttributes = theAttributes.Where(aAge => aAge != null).Distinct(new AttributeValueEqualityComparer()).OrderBy(aAge => aAge.Value);

      NumberOfSourceEnumerations = theAttributes.Count();

      Source = theAttributes.Select(aAge => aAge.Value).ToArray();

      SetEditor();
    }
  }
}
