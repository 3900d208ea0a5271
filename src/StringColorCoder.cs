/*
 * Highlights regex matches in a text for three targets: a WPF Span of Runs, XText and HTML span
 * nodes, or XText and XAML Run elements. Each public method returns the text unchanged when the
 * pattern is blank or finds no match. Otherwise it wraps the pattern in a capture group, cuts the
 * text with SplitKeepingMatches and gives each part the regex matches a YellowGreen background.
 * Only the XAML variant catches errors, such as an invalid pattern, and falls back to plain text;
 * the others let errors propagate.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    class StringColorCoder
    {
        public static Inline GetColoredText(string theText, string thePattern)
        {
            // A non-blank pattern with a null text makes Regex.IsMatch throw
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(thePattern))
                return new Span(new Run(theText));

            if (!Regex.IsMatch(theText, thePattern))
                return new Span(new Run(theText));

            // The text is split so that each matched text is kept as its own part. Example: text
            // "abcab" with pattern "b" gives "a","b","c","b","".
            return GetColoredText(theText, new Regex(string.Format("({0})", thePattern), RegexOptions.Compiled));
        }

        private static Inline GetColoredText(string theText, Regex theRegularExpression)
        {
            Span aSpan = new Span();

            foreach (var aPart in SplitKeepingMatches(theRegularExpression, theText))
            {
                Run aRun = new Run(aPart);

                // Each part is tested again on its own, so it gets the background whenever the
                // regex finds a match anywhere in it.
                if (theRegularExpression.IsMatch(aPart))
                    aRun.Background = new SolidColorBrush(Colors.YellowGreen);

                aSpan.Inlines.Add(aRun);
            }

            return aSpan;
        }

        /// <summary>
        /// Returning a object array of XText and XElement span(highlighted match).
        /// </summary>
        public static object[] GetColoredHtmlTagText(string theText, string thePattern)
        {
            // The early returns give a single text node with no span.
            if (string.IsNullOrWhiteSpace(thePattern))
                return new XText[] { new XText(theText) };

            if (!Regex.IsMatch(theText, thePattern))
                return new XText[] { new XText(theText) };

            return GetColoredHtmlTagText(theText, new Regex(string.Format("({0})", thePattern), RegexOptions.Compiled));
        }

        private static object[] GetColoredHtmlTagText(string theText, Regex theRegularExpression)
        {
            var aParts = SplitKeepingMatches(theRegularExpression, theText);
            var aTextParts = new object[aParts.Length];
            for (int i = 0; i < aParts.Length; i++)
            {
                if (theRegularExpression.IsMatch(aParts[i]))
                    aTextParts[i] = new XElement("span", new XAttribute("style", "background-color: YellowGreen;"), aParts[i]);
                else
                    aTextParts[i] = new XText(aParts[i]);
            }

            return aTextParts;
        }

        /// <summary>
        /// Returning a object array of XText and XElement Run(highlighted match). 
        /// </summary>
        public static object[] GetColoredXamlRunText(string theText, string thePattern)
        {
            // The catch turns a pattern that does not parse as a regex into a plain result holding
            // the whole text as one node.
            try
            {
                if (string.IsNullOrWhiteSpace(thePattern))
                    return new XText[] { new XText(theText) };

                if (!Regex.IsMatch(theText, thePattern))
                    return new XText[] { new XText(theText) };

                return GetColoredXamlRunText(theText, new Regex(string.Format("({0})", thePattern), RegexOptions.Compiled));
            }
            catch
            {
                return new XText[] { new XText(theText) };
            }
        }

        private static object[] GetColoredXamlRunText(string theText, Regex theRegularExpression)
        {
            var aParts = SplitKeepingMatches(theRegularExpression, theText);
            var aTextParts = new object[aParts.Length];
            for (int i = 0; i < aParts.Length; i++)
            {
                // XamlEngine.WpfNamespace puts the Run element in that namespace rather than in no
                // namespace.
                if (theRegularExpression.IsMatch(aParts[i]))
                    aTextParts[i] = new XElement(XamlEngine.WpfNamespace + "Run", new XAttribute("Background", "YellowGreen"), aParts[i]);
                else
                    aTextParts[i] = new XText(aParts[i]);
            }

            return aTextParts;
        }

        /// <summary>
        /// Returns 2n+1 parts for n matches: gaps at even indexes and matched text at odd ones,
        /// with empty strings where matches touch each other or an end of the text. For example,
        /// "x12y" with "\d+" matches "12" at index 1 and gives "x", "12", "y"; with no match, the
        /// result is just the whole text.
        /// </summary>
        internal static string[] SplitKeepingMatches(Regex theRegularExpression, string theText)
        {
            var aParts = new List<string>();
            int aStart = 0;
            foreach (Match aMatch in theRegularExpression.Matches(theText))
            {
                aParts.Add(theText.Substring(aStart, aMatch.Index - aStart));
                aParts.Add(aMatch.Value);
                aStart = aMatch.Index + aMatch.Length;
            }
            aParts.Add(theText.Substring(aStart));
            return aParts.ToArray();
        }
    }
}
