/*
 * Builds an editable list of the distinct "Titel" values of the top-level study elements, sorted
 * as text.
 */
using System;
using System.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
  internal class StudyTitleEditor : SingleItemEditListEditor
  {
    public StudyTitleEditor(TextBlock theTarget)
    {
      Title = "Kenndaten - Titel";
      InitializeEditor(theTarget);
    }

    public override void StartEditor()
    {
      var theAttributes = from theStudy in MedicalRecordProvider.Instance.Studys
                          select theStudy.Attribute("Titel");

      NumberOfSourceItems = theAttributes.Count();

      // OrderBy reads Value on each attribute, so each study must carry a Titel attribute.
      theAttributes = theAttributes.Distinct(new AttributeValueEqualityComparer()).OrderBy(aTitle => aTitle.Value);

      NumberOfSourceEnumerations = theAttributes.Count();

      Source = theAttributes.Select(aTitle => aTitle.Value).ToArray();

      SetEditor();
    }
  }
}
