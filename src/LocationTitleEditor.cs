/*
 * Builds a selection list of location titles. It merges the "Name" attributes of Notfallort
 * elements, maps each one to a title through GetLocationTitle, and sorts by title.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
  internal class LocationTitleEditor : SingleItemSelectListEditor
  {
    public LocationTitleEditor(TextBlock theTarget)
    {
      Title = "Notfallort - Ort";
      InitializeEditor(theTarget);
    }

    public override void StartEditor()
    {
      var theAttributes = from theLocation in MedicalRecordProvider.Instance.Studys.Descendants("Notfallort")
                          select theLocation.Attribute("Name");

      // Null attributes are not filtered, so this count includes locations without a Name.
      NumberOfSourceItems = theAttributes.Count();

      theAttributes = theAttributes.Distinct(new AttributeValueEqualityComparer());

      // The merge is done on the Name values. Two names that map to the same title both stay in
      // the list, and this count is taken before the titles are looked up.
      NumberOfSourceEnumerations = theAttributes.Count();

      Source = theAttributes.Select(aId => MedicalRecordProvider.Instance.GetLocationTitle(aId)).OrderBy(aTitle => aTitle.Value).Select(aTitle => aTitle.Value).ToArray();

      SetEditor();
    }
  }
}
