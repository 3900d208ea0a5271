/*
 * Builds an editable list of the distinct "Name" values of the top-level study elements, sorted as
 * text.
 */
using System;
using System.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
  internal class StudyIdEditor : SingleItemEditListEditor
  {
    public StudyIdEditor(TextBlock theTarget)
    {
      Title = "Kenndaten - ID";
      InitializeEditor(theTarget);
    }

    public override void StartEditor()
    {
      var theAttributes = from theStudy in MedicalRecordProvider.Instance.Studys
                          select theStudy.Attribute("Name");

      NumberOfSourceItems = theAttributes.Count();

      // OrderBy reads Value on each attribute, so each study must carry a Name attribute.
      theAttributes = theAttributes.Distinct(new AttributeValueEqualityComparer()).OrderBy(aId => aId.Value);

      NumberOfSourceEnumerations = theAttributes.Count();

      Source = theAttributes.Select(aId => aId.Value).ToArray();

      SetEditor();
    }
  }
}
