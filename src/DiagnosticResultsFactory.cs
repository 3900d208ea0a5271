/*
 * Derives two variants of a study-sequence results tree, each working on a deep copy so the input
 * element stays unchanged. CreateResults processes the Consciousness, Respiration and Circulation
 * sections. In those sections, statements whose value is "ohne Befund" are either removed or
 * replaced by a fixed default value with a unit. CreateAsFoundValues instead relabels every such
 * value anywhere in the copy. Each per-statement helper expects exactly one Statement with the
 * given Prefix in its section and wraps any failure in a GarbeLor.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class DiagnosticResultsFactory
    {
        public XElement CreateResults(XElement theStudySequenceResults)
        {
            // The XElement copy constructor copies the whole subtree, so the edits below never
            // touch the caller's tree.
            var aDiagnosticResults = new XElement(theStudySequenceResults);

            // Each of the three sections must exist as a direct child of the copied root.
            RecreateConsciousness(aDiagnosticResults.Element("Consciousness"));
            RecreateRespiration(aDiagnosticResults.Element("Respiration"));
            RecreateCirculation(aDiagnosticResults.Element("Circulation"));

            return aDiagnosticResults;
        }


        public XElement CreateAsFoundValues(XElement theStudySequenceResults)
        {
            var anAsFoundValues = new XElement(theStudySequenceResults);

            // Descendants covers every nesting level, not only direct children, and compares the
            // element's full concatenated text.
            foreach (var anItem in anAsFoundValues.Descendants().Where(aItem => aItem.Value == "ohne Befund"))
            {
                anItem.Value = "wie vorgefunden";
            }

            return anAsFoundValues;
        }


        private void RecreateConsciousness(XElement theStatements)
        {
            RemoveIfNotSet(theStatements, "Lage:");
            RemoveIfNotSet(theStatements, "Schmerzen:");
            RemoveIfNotSet(theStatements, "Pupillen:");
        }


        private void RecreateRespiration(XElement theStatements)
        {
            RemoveIfNotSet(theStatements, "Lage:");
            // The random flag is false, so the middle entry at index 2 is used, giving "12" with
            // unit "1/min".
            SetDefaultIfNotSet(theStatements, "Frequenz:", new[] { "10", "11", "12", "13", "14" }, "1/min", false);
            RemoveIfNotSet(theStatements, "Rhythmus:");
            RemoveIfNotSet(theStatements, "Geräusch:");
            RemoveIfNotSet(theStatements, "Bewegung:");
        }


        private void RecreateCirculation(XElement theStatements)
        {
            RemoveIfNotSet(theStatements, "Lage:");
            // With index 2 this gives "80". The later calls give "120/80" with no unit, "98",
            // "105" and "37.0".
            SetDefaultIfNotSet(theStatements, "Frequenz:", new[] { "70", "75", "80", "85", "90" }, "1/min", false);
            RemoveIfNotSet(theStatements, "Rhythmus:");
            SetDefaultIfNotSet(theStatements, "Blutdruck:", new[] { "110/70", "115/75", "120/80", "125/85", "130/90" }, null, false);
            SetDefaultIfNotSet(theStatements, "Blutsauerstoff:", new[] { "96", "97", "98", "99", "100" }, "%", false);
            SetDefaultIfNotSet(theStatements, "Blutzucker:", new[] { "95", "100", "105", "110", "115" }, "mg / 100 ml", false);
            SetDefaultIfNotSet(theStatements, "Temperatur:", new[] { "36.6", "36.8", "37.0", "37.2", "37.4" }, "°C", false);
        }


        private void SetDefaultIfNotSet(XElement theStatements, string thePrefix, string[] theValues, string thePostfix, bool theSetRandomValuesFlag)
        {
            try
            {
                // Single throws when the prefix is missing or repeated in the section, and a
                // Statement without a Prefix attribute throws too.
                var anElement = theStatements.Descendants("Statement").Where(aItem => aItem.Attribute("Prefix").Value == thePrefix).Single();

                // A statement that already has a value keeps it, and no Postfix is added.
                if (anElement.Value != "ohne Befund")
                    return;

                // Adding a Postfix to an element that already has that attribute throws, and the
                // catch wraps it.
                if (!string.IsNullOrEmpty(thePostfix))
                    anElement.Add(new XAttribute("Postfix", thePostfix));

                // With the flag set, Next picks any index from 0 to Length minus 1, because its
                // upper bound is exclusive.
                anElement.Value = theValues[theSetRandomValuesFlag ? new Random().Next(0, theValues.Length) : 2];
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Set default value to diagnostic statement '{0} - {1}' if not set failed.", theStatements.Name.ToString(), thePrefix), e);
            }
        }


        private void RemoveIfNotSet(XElement theStatements, string thePrefix)
        {
            try
            {
                var anElement = theStatements.Descendants("Statement").Where(aItem => aItem.Attribute("Prefix").Value == thePrefix).Single();

                // Only a statement holding exactly "ohne Befund" is removed; any other value keeps
                // it in the results.
                if (anElement.Value == "ohne Befund")
                    anElement.Remove();
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Remove diagnostic statement '{0} - {1}' if not set failed.", theStatements.Name.ToString(), thePrefix), e);
            }
        }
    }
}
