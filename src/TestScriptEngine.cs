/*
 * Turns a test script specification into a self-contained XElement for rendering. The input
 * XmlElement is copied into LINQ to XML, then three steps run in a fixed order. Unselected test
 * items and emptied categories and skills are removed first, each skill then gets full test item
 * elements from ExaminationProvider in place of its categories, and finally a GradingKeys block is
 * put in front. For every skill the grading key sums the question target values and scales a fixed
 * percentage grade table to that sum.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Collections.Generic;

namespace TorneNex.SymeLix
{
    public class TestScriptEngine
    {
        #region public methods
        public static XElement GetTestScriptData(object theTestScriptSpecification)
        {
            // Parsing OuterXml gives an independent copy, so the steps below never change the
            // caller's XmlElement; a non-XmlElement argument becomes null through as and throws
            // here.
            XElement aTestScriptData = XElement.Parse((theTestScriptSpecification as XmlElement).OuterXml);
            FilterTestScriptData(aTestScriptData);
            ReformateTestScriptData(aTestScriptData);
            AddGradingKey(aTestScriptData);

            return aTestScriptData;
        }
        #endregion

        #region private methods
        private static void ReformateTestScriptData(XElement theTestScriptData)
        {
            foreach (XElement aSkill in theTestScriptData.Descendants("Skill"))
            {
                // OrderBy buffers every id before the first Add, so appending to the skill inside
                // the loop does not disturb the query. Ids are compared as strings, so "10" sorts
                // before "9".
                foreach (string aId in aSkill.Descendants("TestItem").OrderBy(aItem => aItem.Attribute("Id").Value).Select(aItem => aItem.Attribute("Id").Value))
                    aSkill.Add(ExaminationProvider.Instance.GetTestItemById(aId));
                // Removing the categories also drops the original TestItem selection entries,
                // leaving only the items just appended.
                aSkill.Descendants("Category").Remove();
            }
        }

        private static void FilterTestScriptData(XElement theTestScriptData)
        {
            // IsSelected is compared case-insensitively; an item without that attribute makes
            // Value throw.
            theTestScriptData.Descendants("TestItem").Where(aItem => aItem.Attribute("IsSelected").Value.ToLower() == "false").Remove();
            // The three removals must run in this order: a category is dropped only after its
            // items are gone, and a skill only after its categories are gone.
            theTestScriptData.Descendants("Category").Where(aCategory => aCategory.Elements("TestItem").Count() == 0).Remove();
            theTestScriptData.Descendants("Skill").Where(aSkill => aSkill.Elements("Category").Count() == 0).Remove();
        }

        private static void AddGradingKey(XElement theTestScriptData)
        {
            XElement aGradingKeys = new XElement("GradingKeys");
            foreach (XElement aSkill in theTestScriptData.Descendants("Skill"))
            {
                XElement aGradingKey = new XElement("GradingKey");
                int aActualValue = GetActualValueOfSkill(aSkill);

                // Adding an attribute that already belongs to the skill adds a copy; if the skill
                // lacks it, Add receives null and adds nothing.
                aGradingKey.Add(aSkill.Attribute("DisplayTitle"));
                aGradingKey.Add(aSkill.Attribute("TargetValue"));
                aGradingKey.Add(new XAttribute("ActualValue", aActualValue.ToString()));
                aGradingKey.Add(GetGradingKeyGrades(aActualValue));

                aGradingKeys.Add(aGradingKey);
            }
            // AddFirst puts the grading keys ahead of all skills in the returned document.
            theTestScriptData.AddFirst(aGradingKeys);
        }

        private static int GetActualValueOfSkill(XElement theSkill)
        {
            int aActualValue = 0;

            // A skill without questions totals 0.
            foreach (XElement aQuestion in theSkill.Descendants("Question"))
            {
                aActualValue = aActualValue + GetTargetValueOfQuestion(aQuestion);
            }
            return aActualValue;
        }

        private static int GetTargetValueOfQuestion(XElement theQuestion)
        {
            try
            {
                return Int32.Parse(theQuestion.Attribute("TargetValue").Value);
            }
            catch (Exception aException)
            {
                // The error names the id of the enclosing TestItem and the question text, so the
                // offending entry can be found.
                throw new GarbeLor(String.Format("Get target value of question '{0} - {1}' failed.", theQuestion.Ancestors("TestItem").First().Attribute("Id").Value, theQuestion.Element("Text").Value), aException);
            }
        }

        private static XElement GetGradingKeyGrades(int theActualValue)
        {
            Dictionary<int, List<int>> aGradTable = GetGradeTable(GetGradeTableSpecification(), theActualValue);
            XElement aGrades = new XElement("Grades");

            foreach (int aKey in aGradTable.Keys){
                aGrades.Add(new XElement("Grade",
                                        new XAttribute("Key", aKey.ToString()),
                                        new XAttribute("StartValue", aGradTable[aKey][0].ToString()),
                                        new XAttribute("EndValue", aGradTable[aKey][1].ToString())));
            }
            return aGrades;
        }

        /// <summary>
        /// Each grade maps to a percentage band, upper bound first; grade 1 covers 100 to 95
        /// percent, grade 6 covers 25 to 0.
        /// </summary>
        private static Dictionary<int, List<double>> GetGradeTableSpecification()
        {
            Dictionary<int, List<double>> aGradeRange = new Dictionary<int, List<double>>();

            aGradeRange.Add(1, new List<double>() { 100, 95 });
            aGradeRange.Add(2, new List<double>() { 94, 84 });
            aGradeRange.Add(3, new List<double>() { 83, 73 });
            aGradeRange.Add(4, new List<double>() { 72, 60 });
            aGradeRange.Add(5, new List<double>() { 59, 26 });
            aGradeRange.Add(6, new List<double>() { 25, 0 });
            return aGradeRange;
        }

        private static Dictionary<int, List<int>> GetGradeTable(Dictionary<int, List<double>> theGradSpecification, double theActualValue)
        {
            Dictionary<int, List<int>> aGradeTable = new Dictionary<int, List<int>>();
            // Dividing a percentage by 100/actual turns it into points. For example, with 20
            // points the ratio is 5, grade 1 becomes 20–19 and grade 2 becomes 19–17 (94/5 = 18.8
            // rounds to 19). With 0 points the ratio is infinite, every bound becomes 0, and none
            // of the adjustments below apply.
            double aGradeRatio = 100.0 / theActualValue;

            foreach (int aKey in theGradSpecification.Keys){
                aGradeTable.Add(aKey, new List<int>() { GetGradeValueRatio(theGradSpecification[aKey][0], aGradeRatio), 
                                                        GetGradeValueRatio(theGradSpecification[aKey][1], aGradeRatio)});
            }
            // Where rounding makes a grade's upper bound equal the lower bound of the grade above,
            // it is lowered by one so the ranges do not overlap, unless that would take it below
            // its own lower bound (never below 0). In the example, grade 2 then starts at 18. The
            // checks run in order, and each one uses the bound adjusted before it.
            if (aGradeTable[2][0] == aGradeTable[1][1] && aGradeTable[2][0] > aGradeTable[2][1]) aGradeTable[2][0] = aGradeTable[2][0] - 1;
            if (aGradeTable[3][0] == aGradeTable[2][1] && aGradeTable[3][0] > aGradeTable[3][1]) aGradeTable[3][0] = aGradeTable[3][0] - 1;
            if (aGradeTable[4][0] == aGradeTable[3][1] && aGradeTable[4][0] > aGradeTable[4][1]) aGradeTable[4][0] = aGradeTable[4][0] - 1;
            if (aGradeTable[5][0] == aGradeTable[4][1] && aGradeTable[5][0] > aGradeTable[5][1]) aGradeTable[5][0] = aGradeTable[5][0] - 1;
            if (aGradeTable[6][0] == aGradeTable[5][1] && aGradeTable[6][0] > aGradeTable[6][1]) aGradeTable[6][0] = aGradeTable[6][0] - 1;
            return aGradeTable;
        }

        private static int GetGradeValueRatio(double theGradeValue, double theGradeRatio)
        {
            // Math.Round rounds midpoints to the even neighbour by default, so 12.5 becomes 12 and
            // 13.5 becomes 14.
            return (int)Math.Round(theGradeValue / theGradeRatio);
        }
        #endregion
    }
}
