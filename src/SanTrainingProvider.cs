/*
 * Serves San-Training specification data as LINQ to XML elements from one lazily created shared
 * instance. The constructor loads the topic list once. That list holds sections of topics, and
 * each topic's SortId, SourceFileName and IndexTitle attributes drive lookups, file paths and
 * titles. Time table files are loaded on first request and cached by file name for the life of the
 * process, and the teaching-unit totals sum TeachingUnits over the cached sequence list. Most
 * public methods rethrow any failure as GarbeLor with the failing argument in the message,
 * including a missing attribute or Single finding zero or several matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Provider class for handling San-Training specification data.
    /// </summary>
    public class SanTrainingProvider
    {
        //
        //  Members
        //

        // Instance member for singleton pattern
        private static SanTrainingProvider myInstance;

        // San-Training data
        private XElement myTrainingData = null;

        // Specification file data of San-Training
        private FileInfo myTrainingDataFileInfo = new FileInfo("Data\\SanTraining\\SanTrainingList.xml");

        // Time table source directory
        private DirectoryInfo myTimeTableDirectoryInfo = new DirectoryInfo("Data\\SanTraining\\TimeTable");

        // Time tables per source file name
        private Dictionary<string, XElement> myTimeTables = new Dictionary<string, XElement>();


        //
        //  Construction and Destruction
        //

        // Constructor
        SanTrainingProvider()
        {
            // The specification file is read once here and never reloaded, so edits to it need a
            // new process to take effect; a missing or malformed file fails construction with the
            // raw load exception, not a GarbeLor.
            LoadData();
        }


        //
        //  Properties
        //

        // Instance member for singleton pattern
        public static SanTrainingProvider Instance
        {
            get
            {
                // Creation is lazy; if the constructor throws, myInstance stays null and the next
                // access tries loading again.
                if (myInstance == null) myInstance = new SanTrainingProvider();
                return myInstance;
            }
        }

        /// <summary>
        /// Enumeration is deferred, so each pass re-walks the loaded data; Topic elements of all
        /// sections are merged, so a SortId may repeat across sections.
        /// </summary>
        public IEnumerable<XElement> Topics
        {
            get { return myTrainingData.Elements("Section").Elements("Topic"); }
        }

        public IEnumerable<XElement> Sections
        {
            get { return myTrainingData.Elements("Section"); }
        }

        /// <summary>
        /// The getter loads or fetches the cached sequence list time table as soon as it is read;
        /// only the walk over Sequence descendants is deferred.
        /// </summary>
        public IEnumerable<XElement> Sequences
        {
            get { return GetTimeTable("ErlangerModel-SequenceList.xml").Descendants("Sequence"); }
        }

        /// <summary>
        /// Used as the time table file name by GetTrainingSectionTopicsData.
        /// </summary>
        public string TrainingSpecificationFileName
        {
            get { return "ErlangerModel-Ausbildungsplan.xml"; }
        }


        //
        //  Public methods
        //

        public IList<XElement> GetSectionTopics(string theSectionName)
        {
            IList<XElement> aTopics;

            try
            {
                // A section without a Name attribute throws while filtering, and a name matching
                // no section yields an empty list. SortId is compared as a string, so "10" sorts
                // before "9"; zero-padded ids keep numeric order.
                aTopics =
                    (
                        from aTopic in myTrainingData.Elements("Section")
                            .Where(aSection => aSection.Attribute("Name").Value == theSectionName)
                            .Elements()
                            .Where(aArtefact => aArtefact.Name == "Topic")
                        orderby aTopic.Attribute("SortId").Value
                        select aTopic
                        ).ToList();
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get topics from section '{0}' failed.", theSectionName), e);
            }

            return aTopics;
        }

        public XElement GetTopic(string theIdentifier)
        {
            XElement aResult;
            try
            {
                // A null identifier throws here and is wrapped as GarbeLor like the other
                // failures.
                string[] aTokens = theIdentifier.Split(new string[] { "." }, StringSplitOptions.None);
                // Splitting on every dot means a section name or sort id containing a dot cannot
                // be addressed: "Basics.0200" gives the tokens "Basics" and "0200", while
                // "A.B.0200" gives three and is rejected.
                if (aTokens.Length != 2)
                    throw new ArgumentOutOfRangeException("theIdentifier", "Identifier format is not <section>.<sort id> -");

                // Single throws when no topic or more than one topic matches, and both cases
                // surface as GarbeLor.
                aResult =
                    (
                        from aTopic in Topics
                            .Where(aTopic => aTopic.Parent.Attribute("Name").Value == aTokens[0] && aTopic.Attribute("SortId").Value == aTokens[1])
                        select aTopic
                        ).Single();
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get topic from identifier '{0}' failed.", theIdentifier), e);
            }

            return aResult;
        }

        public string GetTopicIdentifier(string theFileName)
        {
            string aIdentifier;
            try
            {
                // Special handling of template file
                if (theFileName == "InstructionFieldChartTableTemplate.xhtml") return null;

                // Searches Topic elements at any depth; any Topic without SourceFileName throws
                // during the search. The identifier is built by the static overload as
                // Name.SortId.
                aIdentifier = GetTopicIdentifier(
                    (from aTopic in myTrainingData
                        .Descendants("Topic").Where(aTopic => aTopic.Attribute("SourceFileName").Value == theFileName)
                    select aTopic).Single());
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get topic identifier from San-Training file name '{0}' failed.", theFileName), e);
            }

            return aIdentifier;
        }

        public static bool IsTopicSortId(string theSortId)
        {
            bool aExists;
            try
            {
                // Counts across all sections, so a SortId defined in two sections returns false,
                // just like an undefined one.
                aExists = Instance.Topics.Where(aTopic => aTopic.Attribute("SortId").Value == theSortId).Count() == 1;
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Check if sort id '{0}' defined failed.", theSortId), e);
            }

            return aExists;
        }

        public static string GetTopicFilePath(string theSortId)
        {
            XElement aTopic;
            string aDirectoryPath, aFileName, aFilePath;

            try
            {
                // Matches on SortId alone over every section, so the topic must be unique across
                // the whole list.
                aTopic =
                    (
                        from aElement in Instance.Topics
                            .Where(aElement => aElement.Attribute("SortId").Value == theSortId)
                        select aElement
                        ).Single();

                // The directory comes from the topic's section and the file name from the topic
                // itself.
                aDirectoryPath = aTopic.Parent.Attribute("SourceDirectoryPath").Value;
                aFileName = aTopic.Attribute("SourceFileName").Value;

                // FullName resolves a relative SourceDirectoryPath against the process's current
                // directory; the file need not exist.
                aFilePath = new FileInfo(aDirectoryPath + "\\" + aFileName).FullName;
            }
            catch (Exception e)
            {
                throw new GarbeLor(
                    string.Format("Get topic file name from San-Training sort id '{0}' failed.", theSortId), e);
            }

            return aFilePath;
        }

        /// <summary>
        /// Inverse of the format GetTopic parses: a topic with SortId "0200" in section "Basics"
        /// gives "Basics.0200". A missing attribute throws unwrapped.
        /// </summary>
        public static string GetTopicIdentifier(XElement theTopic)
        {
            return string.Format("{0}.{1}", theTopic.Parent.Attribute("Name").Value, theTopic.Attribute("SortId").Value);
        }

        public static string GetTopicTitle(XElement theTopic)
        {
            try
            {
                // Title precedence: sequence topics take the sequence title and method, other
                // topics use IndexTitle, and only topics lacking both read the title from their
                // source XHTML file. If GetSourceFileInfo returns null, that call throws and is
                // wrapped.
                if (IsSequenceTopic(theTopic)) return Instance.GetSequenceTopicIndexTitle(theTopic.Attribute("SortId").Value);
                if (theTopic.Attribute("IndexTitle") != null) return theTopic.Attribute("IndexTitle").Value;
                return XhtmlDocumentProvider.GetDocumentTitle(GetSourceFileInfo(theTopic).FullName);
            }
            catch (Exception e)
            {
                throw new GarbeLor(
                    string.Format("Get topic title from San-Training topic '{0}.{1}' failed.",
                        theTopic.Parent.Attribute("Name").Value, theTopic.Attribute("SortId").Value), e);
            }
        }

        public static FileInfo GetSourceFileInfo(XElement theTopic)
        {
            // Returns null instead of throwing when either path part is missing, and does not
            // check that the file exists.
            if (theTopic.Parent.Attribute("SourceDirectoryPath") == null) return null;
            if (theTopic.Attribute("SourceFileName") == null) return null;
            return new FileInfo(
                                    string.Format("{0}\\{1}",
                                        theTopic.Parent.Attribute("SourceDirectoryPath").Value, theTopic.Attribute("SourceFileName").Value));
        }

        public static string GetTransformerName(XElement theTopic)
        {
            // Null means the topic names no transformer.
            if (theTopic.Attribute("Transformer") == null) return null;
            return theTopic.Attribute("Transformer").Value;
        }

        public XElement GetPresentationsSectionTopicsData()
        {
            XElement aPresentations;
            try
            {
                aPresentations = new XElement("Presentations");

                // The Version attribute is the current local date, not a value read from the data
                // file.
                aPresentations.Add(new XAttribute("Version", (System.DateTime.Now.ToString("yyyy-MM-dd"))));

                // Single requires exactly one section named Presentations.
                var aData =
                    (
                        from aItem in
                            myTrainingData.Elements("Section")
                                .Where(aItem => aItem.Attribute("Name").Value == "Presentations")
                        select aItem
                        ).Single();

                // Only sort ids ending in "00" are listed, so "0300" is included and "0310" is
                // not; the order is by string comparison.
                foreach (var aTopic in aData.Elements("Topic")
                            .Where(aItem => aItem.Attribute("SortId").Value.EndsWith("00"))
                            .OrderBy(aItem => aItem.Attribute("SortId").Value))
                {
                    XElement aPresentation = new XElement("Presentation");
                    // Every selected topic must carry IndexTitle and SourceFileName, and the
                    // section must carry SourceDirectoryPath, or the whole call fails.
                    aPresentation.Add(new XAttribute("Title", aTopic.Attribute("IndexTitle").Value));
                    aPresentation.Add(new XAttribute("FilePath",
                            string.Format("{0}\\{1}",
                                aData.Attribute("SourceDirectoryPath").Value, aTopic.Attribute("SourceFileName").Value)));

                    aPresentations.Add(aPresentation);
                }
            }
            catch (Exception t)
            {
                throw new GarbeLor("Get presentations data failed.", t);
            }

            return aPresentations;
        }

        public XElement GetTrainingSectionTopicsData(string theTrainingName)
        {
            string aFileName;
            XElement aSequenceTopicsData;
            try
            {
                // Select time table sequence topics
                aFileName = TrainingSpecificationFileName;
                // The XElement copy constructor deep-copies the matched Kurs element, so the
                // Version attribute added below stays out of the cached time table. Kurs elements
                // without a Training attribute are skipped rather than throwing, unlike most
                // filters here.
                aSequenceTopicsData =
                    new XElement(
                        (
                            from aTrack in GetTimeTable(aFileName)
                                .Descendants("Kurs")
                                .Where(aTrack => aTrack.Attribute("Training") != null && aTrack.Attribute("Training").Value == theTrainingName)
                            select aTrack
                        ).Single());

                // Add the time table version to sequence topics data
                aSequenceTopicsData.Add(new XAttribute(GetTimeTable(aFileName).Attribute("Version")));
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get sequence topics data of training name '{0}' failed.", theTrainingName), e);
            }
            return aSequenceTopicsData;
        }

        public XElement GetTimeTable(string theSourceFileName)
        {
            try
            {
                // Check if source has not been loaded yet
                if (!myTimeTables.ContainsKey(theSourceFileName))
                    myTimeTables.Add(theSourceFileName, 
                        XElement.Load(string.Format("{0}\\{1}", myTimeTableDirectoryInfo.FullName, theSourceFileName)));

                // Return loaded time table
                return myTimeTables[theSourceFileName];
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get time table from source file name '{0}' failed.", theSourceFileName), e);
            }
        }

        public IList<XElement> GetSequenceThemes(string theSequenceName)
        {
            try
            {
                List<XElement> aThemes = new List<XElement>();
                // Results are concatenated in this fixed file order; both guides must load or the
                // call fails.
                aThemes.AddRange(GetSequenceThemes(GetTimeTable("Leitfaden--Drk-Sanitaeter.xml"), theSequenceName));
                aThemes.AddRange(GetSequenceThemes(GetTimeTable("Leitfaden--Brk-Fachausbildung.xml"), theSequenceName));
                return aThemes;
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get sequence themes from sequence name '{0}' failed.", theSequenceName), e);
            }
        }

        public int GetSumOfInstructionMethodTeachingUnits(string theInstructionMethod)
        {
            int aSum;
            try
            {
                aSum = 0;
                // Every sequence must carry InstructionMethod, and each matched TeachingUnits must
                // parse as an integer. Matches with "2" and "4" sum to 6, and no match gives 0.
                foreach (var aTeachingUnits in Instance.Sequences
                    .Where(aItem => aItem.Attribute("InstructionMethod").Value == theInstructionMethod)
                    .Select(aItem => aItem.Attribute("TeachingUnits").Value))
                {
                    aSum += int.Parse(aTeachingUnits);
                }
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get sum of teaching units of instruction method '{0}' failed.", theInstructionMethod), e);
            }
            return aSum;
        }

        public int GetSumOfInstructionFieldTeachingUnits(string theInstructionField)
        {
            int aSum;
            try
            {
                aSum = 0;
                // Works like the method sum but filters on InstructionField, which every sequence
                // must carry.
                foreach (var aTeachingUnits in Instance.Sequences
                    .Where(aItem => aItem.Attribute("InstructionField").Value == theInstructionField)
                    .Select(aItem => aItem.Attribute("TeachingUnits").Value))
                {
                    aSum += int.Parse(aTeachingUnits);
                }
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get sum of teaching units of instruction field '{0}' failed.", theInstructionField), e);
            }
            return aSum;
        }

        public List<double> GetSumsOfInstructionMethods(string theInstructionFieldCode)
        {
            try
            {
                List<double> aSums = new List<double>();
                // Positions are fixed: index 0 is Seminar, 1 Training, 2 Fallbeispiele, 3 Test.
                // For field "EH" with Seminar units 4 and Training units 2 the list is 4, 2, 0, 0.
                aSums.Add(GetSumOfTeachingUnits(theInstructionFieldCode, "Seminar"));
                aSums.Add(GetSumOfTeachingUnits(theInstructionFieldCode, "Training"));
                aSums.Add(GetSumOfTeachingUnits(theInstructionFieldCode, "Fallbeispiele"));
                aSums.Add(GetSumOfTeachingUnits(theInstructionFieldCode, "Test"));
                return aSums;
            }
            catch (Exception e)
            {
                throw new GarbeLor(
                    string.Format("Get sums of teaching units of instruction methods of instruction code '{0}' failed.", theInstructionFieldCode), e);
            }
        }

        public List<double> GetSumsOfInstructionMethods()
        {
            try
            {
                List<double> aSums = new List<double>();
                // Same fixed method order as the per-field overload, but totalled over every
                // field.
                aSums.Add(GetSumOfInstructionMethodTeachingUnits("Seminar"));
                aSums.Add(GetSumOfInstructionMethodTeachingUnits("Training"));
                aSums.Add(GetSumOfInstructionMethodTeachingUnits("Fallbeispiele"));
                aSums.Add(GetSumOfInstructionMethodTeachingUnits("Test"));
                return aSums;
            }
            catch (Exception e)
            {
                throw new GarbeLor(
                    string.Format("Get sums of teaching units of all instruction methods failed."), e);
            }
        }

        public List<double> GetSumsOfInstructionFields()
        {
            try
            {
                List<double> aSums = new List<double>();
                // Fixed order of six fields; a code absent from the sequence list contributes 0 in
                // its slot.
                aSums.Add(GetSumOfInstructionFieldTeachingUnits("EH"));
                aSums.Add(GetSumOfInstructionFieldTeachingUnits("HLW"));
                aSums.Add(GetSumOfInstructionFieldTeachingUnits("Mat"));
                aSums.Add(GetSumOfInstructionFieldTeachingUnits("San"));
                aSums.Add(GetSumOfInstructionFieldTeachingUnits("KT"));
                aSums.Add(GetSumOfInstructionFieldTeachingUnits("NA"));
                return aSums;
            }
            catch (Exception e)
            {
                throw new GarbeLor(
                    string.Format("Get sums of teaching units of all instruction methods failed."), e);
            }
        }


        //
        //  Private methods
        //

        private int GetSumOfTeachingUnits(string theInstructionFieldCode, string theInstructionMethod)
        {
            int aSum;
            try
            {
                aSum = 0;
                // Because && short-circuits, InstructionField must exist on every sequence, but
                // InstructionMethod is read only where the field already matches.
                foreach (var aTeachingUnits in Instance.Sequences
                    .Where(
                        aItem => 
                            aItem.Attribute("InstructionField").Value == theInstructionFieldCode &&
                            aItem.Attribute("InstructionMethod").Value == theInstructionMethod)
                    .Select(aItem => aItem.Attribute("TeachingUnits").Value))
                {
                    aSum += int.Parse(aTeachingUnits);
                }
            }
            catch (Exception e)
            {
                throw new GarbeLor(
                    string.Format("Get sum of teaching units of instruction code '{0}' of instruction method '{1}' failed.", 
                        theInstructionFieldCode, theInstructionMethod), e);
            }
            return aSum;
        }

        private IList<XElement> GetSequenceThemes(XElement theProgram, string theSequenceName)
        {
            // Themes without a Sequence attribute are skipped rather than failing the call.
            return theProgram.Descendants("Theme")
                .Where(aTheme => aTheme.Attribute("Sequence") != null && aTheme.Attribute("Sequence").Value == theSequenceName).ToList();
        }

        private string GetSequenceTopicIndexTitle(string theSortId)
        {
            // A sequence topic's SortId holds a sequence Title, matched after trimming; zero or
            // duplicate titles make Single throw, and GetTopicTitle wraps that.
            XElement aSequence =
                (
                    from aItem in Sequences
                        .Where(aItem => aItem.Attribute("Title").Value == theSortId.Trim())
                    select aItem
                    ).Single();
            // A sequence titled "A1" with InstructionMethod "Seminar" yields "A1 (Seminar)".
            return string.Format("{0} ({1})",
                aSequence.Attribute("Title").Value, aSequence.Attribute("InstructionMethod").Value);
        }

        private void LoadData()
        {
            // The relative specification path is resolved against the current directory of the
            // process.
            myTrainingData = XElement.Load(myTrainingDataFileInfo.FullName);
        }

        private XElement LoadData(FileInfo theFileInfo)
        {
            try
            {
                // Wraps a load failure as GarbeLor with the resolved full path in the message.
                return XElement.Load(theFileInfo.FullName);
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Load San-Training specification file '{0}' failed.", theFileInfo.FullName), e);
            }
        }

        private static bool IsSequenceTopic(XElement theTopic)
        {
            // StartsWith is case-sensitive: a section named "TopicsA" counts as a sequence
            // section, while "topicsA" does not.
            if (theTopic.Parent.Attribute("Name").Value.StartsWith("Topics")) return true;
            return false;
        }
    }
}
