using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class NewsCuttingProvider
    {
        private static NewsCuttingProvider myInstance = null;

        /// <summary>
        /// Both paths are built during type initialization, so the first use of this class also
        /// creates the PathProvider instance and fixes the root directory as it resolves at that
        /// moment.
        /// </summary>
        private static readonly string myDataDirectoryPath = string.Format("{0}\\Data\\NewsCuttings\\Text", PathProvider.Instance.ApplicationRootDirectoryPath);
        private static readonly string myDataFilePath = string.Format("{0}\\Data\\NewsCuttings\\NewsCuttings.xml", PathProvider.Instance.ApplicationRootDirectoryPath);

        private XElement myData = null;

        private NewsCuttingProvider()
        {
            // If the index file is missing or malformed, LoadData throws. The first read of
            // Instance then fails, myInstance stays null, and the next read tries the load again.
            LoadData();
        }

        public static NewsCuttingProvider Instance
        {
            get
            {
                if (myInstance == null)
                    myInstance = new NewsCuttingProvider();
                return myInstance;
            }
        }

        public string NewsCuttingsDirectoryPath
        {
            get
            {
                return myDataDirectoryPath;
            }
        }

        public string NewsCuttingsDataFilePath
        {
            get
            {
                return myDataFilePath;
            }
        }

        public XElement NewsCuttingsTitlesData
        {
            get
            {
                // A new element is built on each read, so callers may change the result without
                // affecting myData.
                var aData = new XElement("NewsCuttings");

                foreach (var aNewsCutting in myData.Elements("NewsCutting"))
                {
                    // The Reference and Source helpers may return null, which the XElement
                    // constructor skips, so those attributes are simply left out. Title is
                    // required, because copying a missing attribute throws.
                    aData.Add(
                        new XElement("NewsCutting",
                            GetNewsCuttingsReference(aNewsCutting.Attribute("Reference")),
                                new XAttribute(aNewsCutting.Attribute("Title")),
                            GetNewsCuttingsSource(aNewsCutting.Attribute("Source"))
                        )
                    );
                }

                return aData;
            }
        }

        public XElement GetDocument(string theDocumentPath)
        {
            try
            {
                var aXhtmlData = XElement.Load(theDocumentPath);
                AddCopyRight(aXhtmlData);
                return aXhtmlData;
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Load and prepare News Cutting XHTML file '{0}' failed.", new FileInfo(theDocumentPath)), e);
            }
        }

        public string GetNewsCuttingsTitle(string theReference)
        {
            try
            {
                // Matching uses the raw Reference value from the index, not the resolved path.
                // Single throws when there are zero or several matches, and that surfaces as
                // GarbeLor.
                return myData.Elements("NewsCutting").Where(aItem => aItem.Attribute("Reference").Value == theReference).Single().Attribute("Title").Value;
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get news cutting title from reference '{0}' failed.", new FileInfo(theReference)), e);
            }
        }

        public XAttribute GetNewsCuttingsReference(string theDocumentPath)
        {
            // The attribute name shows whether the path exists: "Reference" for an existing file,
            // "NewsCuttingReference" otherwise, with the value unchanged in both cases.
            if(File.Exists(theDocumentPath))
                return new XAttribute("Reference", theDocumentPath);
            return new XAttribute("NewsCuttingReference", theDocumentPath);
        }

        private void LoadData()
        {
            try
            {
                myData = XElement.Load(myDataFilePath);
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Load News Cuttings data file '{0}' failed.", new FileInfo(myDataFilePath)), e);
            }
        }

        private ObservableCollection<string> GetNewsCuttingsTitles(string theType)
        {
            var aTitles = new ObservableCollection<string>();
            // Collects the text of the Item children, sorted by that text, into a collection that
            // raises change notifications for bound views.
            foreach (var aTitle in myData.Elements("Item").OrderBy(aItem => aItem.Value).Select(aItem => aItem.Value))
            {
                aTitles.Add(aTitle);
            }
            return aTitles;
        }

        private XAttribute GetNewsCuttingsReference(XAttribute theReference)
        {
            if (theReference == null)
                return null;
            // Example: Reference "a.xhtml" becomes "<root>\Data\NewsCuttings\Text\a.xhtml"; if
            // that file is absent, null is returned and the attribute is dropped.
            var aReference = string.Format("{0}\\{1}", myDataDirectoryPath, theReference.Value);
            return File.Exists(aReference) ? new XAttribute("Reference", aReference) : null;
        }

        private XAttribute GetNewsCuttingsSource(XAttribute theSource)
        {
            if (theSource == null)
                return null;
            return new XAttribute(theSource);
        }

        private XElement AddCopyRight(XElement theNewsCutting)
        {
            // The document must have a body in the XHTML namespace; otherwise Add is called on
            // null and GetDocument reports the load as failed.
            var aBodyElement = theNewsCutting.Element(XhtmlDocumentProvider.XhtmlNamespace + "body");
            aBodyElement.Add(
                new XElement(XhtmlDocumentProvider.XhtmlNamespace + "div",
                    new XElement(XhtmlDocumentProvider.BreakParagraph),
                    new XElement(XhtmlDocumentProvider.XhtmlNamespace + "p",
                        new XElement(XhtmlDocumentProvider.XhtmlNamespace + "span",
                            new XAttribute("style", "color: red;"),
                            "Alle Teile der verwendeten Medienberichte sind urheberrechtlich geschützt. Jede Verwertung ist ohne schriftliche Zustimmung des veröffentlichenden Verlages unzulässig. Dies gilt insbesondere für Vervielfältigungen, Übersetzungen, Mikroverfilmungen und die Einspeicherung und Verarbeitung in elektronischen Systemen."
                        )
                    )
                )
            );
            return theNewsCutting;
        }
    }
}
