/*
 * Picks a DocumentTransformer output by format name ("Questions", "Answers" or "Trainer", matched
 * case-sensitively) and parses its text into an XElement. Any other name throws
 * ArgumentOutOfRangeException, which the catch wraps into GarbeLor together with any transformer
 * or parse failure.
 */
using System;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    internal class TestScriptXamlEngine
    {
        #region public methods
        public static XElement GetTestScriptXamlXElement(string theFormat, XElement theData)
        {
            try
            {
                if (theFormat == "Questions") return XElement.Parse(DocumentTransformer.GetTestScriptQuestionsXamlStringWriter(theData).ToString());
                if (theFormat == "Answers") return XElement.Parse(DocumentTransformer.GetTestScriptAnswersXamlStringWriter(theData).ToString());
                if (theFormat == "Trainer") return XElement.Parse(DocumentTransformer.GetTestScriptTrainerXamlStringWriter(theData).ToString());
                throw new ArgumentOutOfRangeException();
            }
            catch (Exception aException)
            {
                throw new GarbeLor(String.Format("Get Test Script failed. Format '{0}' not supported", theFormat), aException);
            }
        }
        #endregion
    }
}
