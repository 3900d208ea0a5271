/*
 * Builds an identifier-style name from a display title. Slashes, hyphens and commas become word
 * breaks, umlauts and ß are spelled out, and other symbols are dropped. Each word is then
 * capitalized and the words are joined without spaces.
 */
using System;
using System.Text.RegularExpressions;

namespace TorneNex.SymeLix
{
    class NameGenerator
    {
        public static string GetName(string theTitle)
        {
            var aRawName = theTitle;
            
            aRawName = Regex.Replace(aRawName, @"[/\-,]", " ");
            aRawName = Regex.Replace(aRawName, @"[äöüßÄÖÜ]", UmlautMatch);
            aRawName = Regex.Replace(aRawName, @"[^ a-zA-Z0-9]", "");
            aRawName = aRawName.ToLower();
            // Example: "Blood-Pressure/Übung" has become "blood pressure uebung" by this point,
            // and this step plus the space removal give "BloodPressureUebung".
            aRawName = Regex.Replace(aRawName, @"\b\w", UpperCaseMatch);
            aRawName = aRawName.Replace(" ", "");

            return aRawName;
        }

        private static string UpperCaseMatch(Match theMatch)
        {
            return theMatch.Value.ToUpper();
        }

        private static string UmlautMatch(Match theMatch)
        {
            if (theMatch.Value == "ä")
                return "ae";
            if (theMatch.Value == "ö")
                return "oe";
            if (theMatch.Value == "ü")
                return "ue";
            if (theMatch.Value == "ß")
                return "ss";
            if (theMatch.Value == "Ä")
                return "Ae";
            if (theMatch.Value == "Ö")
                return "Oe";
            // The pattern passes only the seven listed characters, so reaching this line means the
            // match was Ü.
            return "Ue";
        }
    }
}
