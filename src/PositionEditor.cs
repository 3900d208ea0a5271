/*
 * Prepares the single-choice positioning editor. Non-blank Lagerung titles directly under
 * Massnahmen are counted, while the offered choices come from the enumeration provider's position
 * list.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class PositionEditor : SingleItemSelectListEditor
   {

      public PositionEditor(TextBlock theTarget)
      {
         Title = @"Maßnahmen - Lagerung";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         // Massnahmen is matched at any depth, but Lagerung only as its direct child. Titles that
         // are blank after trimming are skipped.
         var XPositions = from XActions in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"Massnahmen"))
                          from XPosition in XActions.Elements(XName.Get(@"Lagerung"))
                          where (XPosition.Attribute(XName.Get(@"Titel")) is not null && XPosition.Attribute(XName.Get(@"Titel")).Value.Trim().Equals(string.Empty) is not true)
                          select XPosition.Attribute(XName.Get(@"Titel"));

         // This counts uses across all records; the list of choices does not depend on these
         // values.
         NumberOfSourceItems = XPositions.Count();

         // The source and NumberOfSourceEnumerations both come from this provider list, so titles
         // found only in the records are not offered.
         var sTitleEnumerations = EmergencyEnumerationListProvider.Instance.GetPositionTitleEnumerations();

         NumberOfSourceEnumerations = sTitleEnumerations.Count();

         Source = sTitleEnumerations.ToArray<string>();

         SetEditor();
      }
   }
}
