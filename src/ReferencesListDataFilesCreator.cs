/*
 * Builds three reference list files from the references found in the documents below Data\. The
 * references are parsed once. Then, for each of Citation, FurtherReading and Reference, they are
 * selected, normalized, sorted and grouped by display title, arranged into a ReferenceListData
 * element and saved as <type>ListData.xml in Data\Documents\References\. Each stage reports its
 * own failure line and rethrows, so one error stops the remaining lists and reaches
 * CreateTaskArtefacts, which sets the shared Cancel flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public  class ReferencesListDataFilesCreator : ProductDataCreator
    {
        #region Constructor

        public ReferencesListDataFilesCreator(DataCreationController theController)
        : base(theController)
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Filled by ParseDocuments; every later step reads it, so parsing must run first.
        /// </summary>
        private IList<System.Xml.Linq.XElement> References { get; set; } = null;
        private String CitationCode { get; set; } = "Citation";
        private String FurtherReadingCode { get; set; } = "FurtherReading";
        private String ReferenceCode { get; set; } = "Reference";
        /// <summary>
        /// Both directories are relative paths, so they resolve against the process's working
        /// directory.
        /// </summary>
        private System.IO.DirectoryInfo DocumentsRootDirectoryInfo { get; set; } = new System.IO.DirectoryInfo(@"Data\");
        private System.IO.DirectoryInfo TargetDirectoryInfo { get; set; } = new System.IO.DirectoryInfo(@"Data\Documents\References\");
        private ReferenceFactory ReferenceFactory { get; set; } = new ReferenceFactory();
        #endregion Properties

        #region Create...

        public bool Create()
        {
            ProtocolTaskStart("Create References List Data Files");

            CreateTaskArtefacts();

            ProtocolTaskStop("Create References List Data Files");

            return Controller.WorkerEventArguments.Cancel == false;
        }

        private void CreateTaskArtefacts()
        {
            try
            {
                ParseDocuments();
                CreateReferencesListData();
            }
            catch (Exception exception)
            {
                // Joins the messages of nested exceptions; the failing stage has already written
                // its own line before rethrowing.
                ProtocolNormalAction($"- create references list data files failed:{ConcatenateExceptionMessages(exception)}");
                Controller.WorkerEventArguments.Cancel = true;
            }
        }
        #endregion Create...

        #region ParseDocuments    

        /// <summary>
        /// GetListOfReferences receives the absolute Data path, and its result replaces any earlier
        /// list.
        /// </summary>
        private void ParseDocuments()
        {
            References = ReferenceFactory.GetListOfReferences(DocumentsRootDirectoryInfo.FullName);
        }

        #endregion ParseDocuments       

        #region CreateReferencesListData

        private void CreateReferencesListData()
        {
            // Order matters on failure: an exception while building Citation leaves FurtherReading
            // and Reference unwritten.
            CreateReferenceListData(CitationCode);
            CreateReferenceListData(FurtherReadingCode);
            CreateReferenceListData(ReferenceCode);
        }
        /// <summary>
        /// Saving is reached only when building succeeded, since every build failure rethrows.
        /// </summary>
        private void CreateReferenceListData(string theReferenceType)
        {
            System.Xml.Linq.XElement referenceListData = BuildUpReferenceListData(theReferenceType);
            SaveReferenceListData(referenceListData, theReferenceType);
        }
        private System.Xml.Linq.XElement BuildUpReferenceListData(string theReferenceType)
        {
            try
            {
                System.Xml.Linq.XElement referenceListData = null;

                IList<System.Xml.Linq.XElement> referencesOfType = FindReferences(theReferenceType);
                IList<System.Xml.Linq.XElement> normalizedReferences = NormalizeReferences(referencesOfType);
                Dictionary<String, IList<System.Xml.Linq.XElement>> bundledReferences = BundleNormalizedReferences(normalizedReferences);
                referenceListData = ArrangeReferenceData(bundledReferences, theReferenceType);

                // E.g. three references titled B, A and B give '3'D references ... arranged to 2'D
                // list items', because the two B entries share one item.
                ProtocolMajorAction(string.Format($"- {referencesOfType.Count.ToString()}'D references of type '{theReferenceType}' found and arranged to {referenceListData.Elements("Reference").Count()}'D list items"));

                return referenceListData;
            }
            catch (Exception exception)
            {
                // Reports which list type failed, then rethrows so the outer handler sets Cancel.
                ProtocolNormalAction(string.Format("- build up reference list data of type '" + theReferenceType + "' failed (" + exception.Message + ")"));
                throw;
            }
        }
        private IList<System.Xml.Linq.XElement> FindReferences(string theReferenceType)
        {
            // Reference is the catch-all list: it copies every parsed reference, whatever its
            // Type.
            if (theReferenceType == "Reference")
                return References.ToList();

            // An element without a Type attribute throws here.
            return (from aItem in References where aItem.Attribute("Type").Value == theReferenceType select aItem).ToList();
        }
        private IList<System.Xml.Linq.XElement> NormalizeReferences(IList<System.Xml.Linq.XElement> theReferences)
        {
            IList<System.Xml.Linq.XElement> normalizedReferences;

            try
            {
                IList<System.Xml.Linq.XElement> unNormalizedReferences = new List<System.Xml.Linq.XElement>();
                foreach (System.Xml.Linq.XElement item in theReferences)
                {
                    unNormalizedReferences.Add(ReferenceFactory.NormalizeReference(item));
                }

                // Sorting here fixes the order in which BundleNormalizedReferences first meets
                // each title, e.g. B, A, B becomes A, B, B.
                normalizedReferences = (
                    from aItem in unNormalizedReferences
                    orderby aItem.Element("ReferenceDisplayTitle").Value
                    select aItem).ToList();
            }
            catch (Exception exception)
            {
                ProtocolNormalAction(string.Format("- normalize references failed (" + exception.Message + ")"));
                throw;
            }
            return normalizedReferences;
        }
        private Dictionary<String, IList<System.Xml.Linq.XElement>> BundleNormalizedReferences(IList<System.Xml.Linq.XElement> theReferences)
        {
            Dictionary<String, IList<System.Xml.Linq.XElement>> bundledReferences;

            try
            {
                bundledReferences = new Dictionary<string, IList<System.Xml.Linq.XElement>>();

                foreach (System.Xml.Linq.XElement item in theReferences)
                {
                    // Groups by exact display title. The first occurrence creates the bundle, and
                    // later ones join it in sorted order.
                    if (!bundledReferences.ContainsKey(item.Element("ReferenceDisplayTitle").Value))
                        bundledReferences.Add(item.Element("ReferenceDisplayTitle").Value, new List<System.Xml.Linq.XElement>());

                    bundledReferences[item.Element("ReferenceDisplayTitle").Value].Add(item);
                }
            }
            catch (Exception exception)
            {
                ProtocolNormalAction(string.Format("- bundle normalized references failed (" + exception.Message + ")"));
                throw;
            }
            return bundledReferences;
        }
        private XElement ArrangeReferenceData(Dictionary<String, IList<System.Xml.Linq.XElement>> theBundledReferences, string theReferenceType)
        {
            XElement referenceListData;
            System.Xml.Linq.XElement referenceItem;
            System.Xml.Linq.XElement quotationsItem;
            try
            {
                // Version is today's local date, so regenerating on another day changes the file
                // even when the references are the same.
                referenceListData = new System.Xml.Linq.XElement("ReferenceListData",
                    new System.Xml.Linq.XAttribute("Type", theReferenceType),
                    new System.Xml.Linq.XAttribute("Version", DateTime.Now.ToString("yyyy-MM-dd")));

                // Items come out in the Keys enumeration order of the bundle dictionary, into
                // which titles were added in sorted order.
                foreach (String referenceDisplayTitle in theBundledReferences.Keys)
                {
                    referenceItem = new System.Xml.Linq.XElement("Reference");
                    referenceItem.Add(new System.Xml.Linq.XElement("DisplayTitle", referenceDisplayTitle));
                    quotationsItem = new System.Xml.Linq.XElement("Quotations");
                    // Within a title, quotations are ordered by SourceTitle. An element lacking
                    // SourceTitle throws and fails the whole list.
                    foreach (System.Xml.Linq.XElement quotation in (from aItem in theBundledReferences[referenceDisplayTitle]
                                                                    orderby aItem.Element("SourceTitle").Value
                                                                    select aItem))
                    {
                        // Adds a copy, so the normalized elements are not moved into this tree.
                        quotationsItem.Add(new System.Xml.Linq.XElement(quotation));
                    }
                    referenceItem.Add(quotationsItem);
                    referenceListData.Add(referenceItem);
                }
            }
            catch (Exception exception)
            {
                ProtocolNormalAction(string.Format("- arrange bundled reference data to reference list data of type '" + theReferenceType + "' failed (" + exception.Message + ")"));
                throw;
            }

            return referenceListData;
        }
        private void SaveReferenceListData(XElement theReferenceListData, string theReferenceType)
        {
            try
            {
                // Save overwrites an existing file. The References directory must already exist,
                // since nothing here creates it.
                theReferenceListData.Save($"{TargetDirectoryInfo.FullName}{theReferenceType}ListData.xml");
                ProtocolMajorAction(String.Format($"- reference list data file '{TargetDirectoryInfo.FullName}{theReferenceType}ListData.xml' saved"));
            }
            catch (Exception exception)
            {
                ProtocolNormalAction(String.Format($"- save reference list data file '{TargetDirectoryInfo.FullName}{theReferenceType}ListData.xml' failed (" + exception.Message + ")"));
                throw;
            }
        }
        #endregion CreateReferencesListData         
    }
}
