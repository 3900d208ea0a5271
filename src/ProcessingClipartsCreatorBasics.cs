/*
 * Summarises which survey letters appear on acting items anywhere below an emergency element. The
 * result is a five-character string with one position for each letter A to E and a dash for each
 * letter not seen. ConvertSurveyState turns such a string into the list of letters present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class ProcessingClipartsCreatorBasics
    {
        public static string FindPrimarySurveyState(XElement theEmergency, string theActingItemTagName)
        {
            // Positions 0 to 4 stand for A to E; items with Survey values C and A, in any order,
            // give A-C--, and repeated values change nothing.
            StringBuilder primarySurveyState = new StringBuilder("-----");

            foreach (XElement aActingItem in theEmergency.Descendants(theActingItemTagName))
            {
                // Only an exact single uppercase letter counts; values such as a, AB or F leave
                // the string unchanged.
                if (aActingItem.Attribute("Survey") != null)
                {
                    if (aActingItem.Attribute("Survey").Value == "A")
                        primarySurveyState[0] = 'A';
                    if (aActingItem.Attribute("Survey").Value == "B")
                        primarySurveyState[1] = 'B';
                    if (aActingItem.Attribute("Survey").Value == "C")
                        primarySurveyState[2] = 'C';
                    if (aActingItem.Attribute("Survey").Value == "D")
                        primarySurveyState[3] = 'D';
                    if (aActingItem.Attribute("Survey").Value == "E")
                        primarySurveyState[4] = 'E';
                }
            }

            return primarySurveyState.ToString();
        }

        public static string FindSecondarySurveyState(XElement theEmergency, string theActingItemTagName)
        {
            StringBuilder secondarySurveyState = new StringBuilder("-----");

            foreach (XElement aActingItem in theEmergency.Descendants(theActingItemTagName))
            {
                if (aActingItem.Attribute("Survey") != null)
                {
                    // Lowercase values are stored as uppercase letters, so values b and e give
                    // -B--E, the same form as the primary result.
                    if (aActingItem.Attribute("Survey").Value == "a")
                        secondarySurveyState[0] = 'A';
                    if (aActingItem.Attribute("Survey").Value == "b")
                        secondarySurveyState[1] = 'B';
                    if (aActingItem.Attribute("Survey").Value == "c")
                        secondarySurveyState[2] = 'C';
                    if (aActingItem.Attribute("Survey").Value == "d")
                        secondarySurveyState[3] = 'D';
                    if (aActingItem.Attribute("Survey").Value == "e")
                        secondarySurveyState[4] = 'E';
                }
            }

            return secondarySurveyState.ToString();
        }

        public static IList<string> ConvertSurveyState(string theSurveyState)
        {
            // Drops only dashes and keeps every other character in order, so A-C-- becomes A, C
            // and ----- becomes an empty list.
            return theSurveyState.Select(aCharacter => aCharacter.ToString()).Where(aCharacter => aCharacter != "-").ToList();
        }
    }
}
