/*
 * Builds an XML error report from an exception and turns it into a XAML element. The report holds
 * a GarralioMan section, the chain of exception messages and types, and the stack frames, each
 * marked as application or system code. The report is passed through DocumentTransformer, and the
 * resulting text is parsed back into an XElement. The second overload skips building and
 * transforms report data the caller has already prepared.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Klasse zur Erstellung valider XAML Dokmuente auf Basis interner Daten
    /// </summary>
    class ErrorReportXamlEngine
    {
        /// <summary>
        /// Gibt den erstellten Fehlerbericht zurück
        /// </summary>
        /// <returns>XML-Element des Fehlerberichts</returns>
        public static XElement GetErrorReportXamlXElement(Exception theException)
        {
            // The transformer's text output is parsed again, so output that is not well-formed XML
            // makes XElement.Parse throw.
            return XElement.Parse(DocumentTransformer.GetErrorReportXamlStringWriter(GetErrorReportData(theException)).ToString());            
        }

        /// <summary>
        /// Gibt den erstellten Fehlerbericht zurück
        /// </summary>
        /// <param name="theErrorReportData">Fehlerberichtsdaten</param>
        /// <returns>XML-Element des Fehlerberichts</returns>
        public static XElement GetErrorReportXamlXElement(XElement theErrorReportData)
        {
            return XElement.Parse(DocumentTransformer.GetErrorReportXamlStringWriter(theErrorReportData).ToString());
        }

        /// <summary>
        /// Erstellt die Fehlerbericht-Struktur
        /// </summary>
        /// <returns>Fehlerbericht-XML-Element</returns>
        private static XElement GetErrorReportData(Exception theException)
        {
            // Überschriftenstruktur
            XElement aResult = new XElement("ErrorReport",
                new XElement("GarralioMan"),
                new XElement("ExceptionTrace"),
                new XElement("StackTrace"));

            // Inhalte aufrufen
            GetGarralioMan(aResult.Element("GarralioMan"));
            // Exception elements come outermost first, e.g. a GarbeLor wrapping an
            // ArgumentOutOfRangeException yields GarbeLor, then ArgumentOutOfRangeException.
            GetExceptionTrace(aResult.Element("ExceptionTrace"), theException);
            // Stack items come in the opposite order, with the innermost exception's frames first.
            GetStackTrace(aResult.Element("StackTrace"), theException);

            return aResult;
        }

        /// <summary>
        /// Erstellt die Ausnahme-Inhalt-Struktur (Sektion)
        /// </summary>
        private static void GetExceptionTrace(XElement theExceptionTrace, Exception theException)
        {
            theExceptionTrace.Add(new XElement("Exception",
                new XElement("Text", theException.Message),
                new XElement("Type", theException.GetType().ToString())
                ));
            
            if(theException.InnerException != null)
            { 
                // Recurses once per InnerException level, appending to the same ExceptionTrace
                // element.
                GetExceptionTrace(theExceptionTrace, theException.InnerException);
            }
        }

        /// <summary>
        /// Erstellt die Stacktrace-Struktur (Sektion)
        /// </summary>
        private static void GetStackTrace(XElement theStackTrace, Exception theException)
        {
            // Recursing before adding this exception's own frames is what puts the inner frames
            // ahead of the outer ones.
            if (theException.InnerException != null)
            {
                GetStackTrace(theStackTrace, theException.InnerException);
            }

            // StackTrace is null for an exception that was never thrown, so only its inner
            // exceptions' frames appear.
            if (theException.StackTrace != null)
            {
                // Splitting on Environment.NewLine keeps empty segments, and each becomes a System
                // StackItem with an empty Signature.
                GetStackTrace(theStackTrace, theException.StackTrace.Split(new string[] { Environment.NewLine }, StringSplitOptions.None));
            }            
        }

        /// <summary>
        /// Erstellt die Stacktrace-Einträge (Sektion)
        /// </summary>
        private static void GetStackTrace(XElement theStackTrace, string[] theStackItems)
        {
            foreach (string aStackItem in theStackItems)
            {
                // Removes every " at " in the line, not only the leading one, then Trim drops the
                // indentation.
                string aStackItemText = aStackItem.Replace(" at ", "").Trim();

                XElement aStackItemElement = new XElement("StackItem");

                // Frames are classed by prefix only. Anything outside the
                // TorneNex.SymeLix namespace counts as System.
                if (aStackItemText.StartsWith("TorneNex.SymeLix"))
                {
                    aStackItemElement.Add(new XAttribute("Origin", "Application"));

                    // Splits "TorneNex.SymeLix.Foo.Bar(int x)" into
                    // "TorneNex.SymeLix.", "Foo.Bar" and "(int x)". A '#' inside the
                    // frame text yields more than three parts.
                    string[] aArtefactItems = Regex.Replace(aStackItemText, @"(?<Namespace>^TorneNex.SymeLix[.])(?<MethodName>[A-Za-z0-9_.]*)(?<ArgumentList>[(].*$)", "${Namespace}#${MethodName}#${ArgumentList}").Split('#');

                    // Three parts come out only when the regex matched and the text has no other
                    // '#'. Otherwise, e.g. a frame without "(", the whole text is kept as
                    // Signature. ArgumentList keeps everything from "(" to the end, including any
                    // trailing file and line text.
                    if (aArtefactItems.Length == 3)
                    {
                        aStackItemElement.Add(new XElement("Artefact",
                        new XElement("Namespace", aArtefactItems[0]),
                        new XElement("MethodName", aArtefactItems[1]),
                        new XElement("ArgumentList", aArtefactItems[2])
                        ));
                    }
                    else
                    {
                        aStackItemElement.Add(new XElement("Artefact",
                        new XElement("Signature", aStackItemText)
                        ));
                    }
                }
                else
                {
                    // Frames from outside the application keep their full text as Signature.
                    aStackItemElement.Add(new XAttribute("Origin", "System"));

                    aStackItemElement.Add(new XElement("Artefact",
                        new XElement("Signature", aStackItemText)
                        ));
                }

                // Items are appended in the order of the split lines.
                theStackTrace.Add(aStackItemElement);
            }
        }

        /// <summary>
        /// Erstellt die GarralioMan-Struktur (Sektion)
        /// </summary>
        private static void GetGarralioMan(XElement theGarralioMan)
        {
            // Whatever GarralioManXamlEngine returns is added unchanged as this section's content.
            theGarralioMan.Add(new GarralioManXamlEngine().GetErrorGarralioMan());
        }
    }
}
