/*
 * Runs StudyQueryFactory.GetFindings for the pattern and returns the text of the StringWriter that
 * DocumentTransformer builds from the result.
 */
namespace TorneNex.SymeLix
{
    internal class StudyQueryXamlEngine : XamlEngine
    {
        public static string GetQueryXamlDocument(string theQueryPattern, bool theDetailsFlag)
        {
            return DocumentTransformer.GetStudyQueryXamlStringWriter(StudyQueryFactory.GetFindings(theQueryPattern, theDetailsFlag)).ToString();
        }
    }
}
