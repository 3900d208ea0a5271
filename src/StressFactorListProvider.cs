/*
 * Builds a new list on every read, with one StressFactor element per title in
 * StressFactorsProvider's data; each element holds the title, its class, the class's display text
 * and IsRequired set to "False".
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Supplies stress factor lists.
    /// </summary>
    class StressFactorListProvider
    {
        public static IList<XElement> TitleItems
        {
            get
            {
                List<XElement> aTitleItems = new List<XElement>();
                foreach (XAttribute aStressFactorTitle in StressFactorsProvider.Instance.StressFactorTitles)
                {
                    var aTitleItem = new XElement("StressFactor");
                    aTitleItem.Add(new XElement("Title", aStressFactorTitle.Value));
                    // GetStressFactor throws GarbeLor unless the title is unique, and the
                    // display-text lookup throws ArgumentOutOfRangeException for a class outside
                    // its seven known ids.
                    aTitleItem.Add(new XElement("Class", StressFactorsProvider.Instance.GetStressFactor(aStressFactorTitle.Value).Element("Class").Value));
                    aTitleItem.Add(new XElement("DisplayClass", StressFactorsProvider.Instance.GetStressFactorGroupDisplayText(StressFactorsProvider.Instance.GetStressFactor(aStressFactorTitle.Value).Element("Class").Value)));
                    aTitleItem.Add(new XElement("IsRequired", "False"));
                    aTitleItems.Add(aTitleItem);
                }
                return aTitleItems;
            }
        }
    }
}
