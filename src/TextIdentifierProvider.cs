/*
 * Loads the TextIdentifiers XML file once, when Instance is first read, and resolves identifiers
 * between document and artefact form. Load rereads the file and then rebuilds myDictionary, which
 * maps a key from GetKey to the element's UniformArtefactIdentifier. LoadData must run before
 * FillDictionary, because the dictionary is filled from the freshly loaded data. Some lookups go
 * through this dictionary, while the others query the XML elements directly by attribute, throwing
 * or returning null on no match depending on the method.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Xml.Schema;

namespace TorneNex.SymeLix
{
    public class TextIdentifierProvider
    {
        #region Singleton-Attributes
        private static TextIdentifierProvider myInstance;
        private XElement myData = null;
        /// <summary>
        /// Filled only by FillDictionary; a duplicate key makes the whole load fail.
        /// </summary>
        private Dictionary<string, string> myDictionary = new Dictionary<string, string>();
        private readonly string myDataFilePath = String.Format(@"{0}\Data\InformationManager\TextIdentifiers.xml", PathProvider.Instance.ApplicationRootDirectoryPath);
        #endregion

        #region singleton
        private TextIdentifierProvider()
        {
            // If loading throws, myInstance stays null and the next Instance access tries again.
            Load();
        }

        public static TextIdentifierProvider Instance
        {
            get
            {
                if (myInstance == null) myInstance = new TextIdentifierProvider();
                return myInstance;
            }
        }
        #endregion

        #region Read-Only Property
        public Dictionary<string, XElement> Dictionary
        {
            get
            {
                // Built anew on each get and mapping keys to whole elements; unlike
                // FillDictionary, a duplicate key here silently keeps the last element.
                Dictionary<string, XElement> aDictionary = new Dictionary<string, XElement>();

                foreach (XElement aElement in myData.Elements("TextIdentifier"))
                {
                    aDictionary[GetKey(aElement)] = aElement;
                }
                return aDictionary;
            }
        }

        public IList<XElement> Identifiers
        {
            get
            {
                return myData.Elements("TextIdentifier").ToList();
            }
        }

        public IList<string> UniformArtefactIdentifiers
        {
            get
            {
                // Every child element is scanned, not only TextIdentifier ones; elements without
                // the attribute are skipped, not counted as errors.
                return myData.Elements().Attributes("UniformArtefactIdentifier").OrderBy(aItem => aItem.Value).Select(aItem => aItem.Value).ToList();
            }
        }

        public IList<string> Titles
        {
            get
            {
                return myData.Elements().Attributes("Title").OrderBy(aItem => aItem.Value).Select(aItem => aItem.Value).ToList();
            }
        }
        #endregion

        #region public methods
        public void Load()
        {
            LoadData();
            FillDictionary();
        }

        public XElement GetIdentifierByUniformArtefactIdentifier(string theUniformArtefactIdentifier)
        {
            // Single throws when no element or more than one matches; every child element must
            // carry UniformArtefactIdentifier, or reading Value throws.
            return myData.Elements().Where(aElement => aElement.Attribute("UniformArtefactIdentifier").Value == theUniformArtefactIdentifier).Single();
        }

        public XElement GetIdentifierByUniformDocumentIdentifier(string theUniformDocumentIdentifier)
        {
            IList<XElement> aElementList = myData.Elements().Where(aElement => (aElement.Attribute("UniformDocumentIdentifier") != null) && 
                                                                                (aElement.Attribute("UniformDocumentIdentifier").Value == theUniformDocumentIdentifier)).ToList();
            // Zero matches and duplicate matches both give null here instead of throwing.
            if (aElementList.Count == 1) return aElementList[0];
            return null;
        }

        public string GetUniformDocumentIdentifierByDisplayTitle(string theDisplayTitle)
        {
            IList<XElement> aElementList = myData.Elements().Where(aElement => (aElement.Attribute("DisplayTitle") != null) &&
                                                                                (aElement.Attribute("DisplayTitle").Value == theDisplayTitle)).ToList();
            // A unique match must also have UniformDocumentIdentifier, or reading Value throws.
            if (aElementList.Count == 1) return aElementList[0].Attribute("UniformDocumentIdentifier").Value;
            return null;
        }

        public string GetUniformDocumentIdentifierByTitle(string theTitle)
        {
            IList<XElement> aElementList = myData.Elements().Where(aElement => (aElement.Attribute("Title") != null) &&
                                                                                (aElement.Attribute("Title").Value == theTitle)).ToList();
            if (aElementList.Count == 1) return aElementList[0].Attribute("UniformDocumentIdentifier").Value;
            return null;
        }

        public XElement GetIdentifierByTitle(string theTitle)
        {
            XElement aElement;

            try
            {
                // No match, several matches, or a child without Title all end in the GarbeLor
                // below.
                aElement = myData.Elements().Where(aElement1 => aElement1.Attribute("Title").Value == theTitle).Single();
            }
            catch (Exception aException)
            {
                throw new GarbeLor(String.Format("Get identifier by title '{0}' failed.", theTitle), aException);
            }
            return aElement;
        }

        public string GetUniformArtefactIdentifier(string theDocumentLevel, string theUniformDocumentIdentifier)
        {
            string aUniformArtefactIdentifier;
            bool aFound = myDictionary.TryGetValue(theUniformDocumentIdentifier, out aUniformArtefactIdentifier);

            // On a miss a fresh identifier is generated but not stored, so repeated calls with the
            // same unknown identifier return different values.
            if (aFound) return aUniformArtefactIdentifier;
            else return CreateUniformArtefactIdentifier(theDocumentLevel);
        }

        public string GetUniformArtefactIdentifier(string theUniformDocumentIdentifier)
        {
            try
            {
                // "Location::allgemein" has no entry of its own and is looked up under
                // "Location::-"; a missing key is rethrown as GarbeLor.
                if (theUniformDocumentIdentifier == "Location::allgemein") return myDictionary["Location::-"];
                else return myDictionary[theUniformDocumentIdentifier];
            }
            catch (Exception aException)
            {
                throw new GarbeLor(String.Format("Get artefact identifier by document identifier '{0}' failed.", theUniformDocumentIdentifier), aException);
            }
        }

        public string TryGetUniformArtefactIdentifier(string theUniformDocumentIdentifier)
        {
            string aUniformArtefactIdentifier;
            // Returns null on a miss instead of throwing.
            bool aResult = myDictionary.TryGetValue(theUniformDocumentIdentifier, out aUniformArtefactIdentifier);

            if (aResult) return aUniformArtefactIdentifier;
            return null;
        }

        public static string CreateUniformArtefactIdentifier(string theDocumentLevel)
        {
            // The "N" format writes the GUID as 32 hex digits without hyphens, appended directly
            // to the level prefix.
            return string.Format("{0}{1}", theDocumentLevel, Guid.NewGuid().ToString("N"));
        }
        #endregion

        #region private methods
        private void LoadData()
        {
            try
            {
                myData = XElement.Load(myDataFilePath);
            }
            catch (Exception aException)
            {
                throw new GarbeLor(String.Format("Load text tdentifer data file '{0}' failed.", myDataFilePath), aException);
            }
        }

        private void FillDictionary()
        {
            // Clearing first lets Load run again without tripping over keys from the previous
            // load.
            myDictionary.Clear();
            
            foreach (XElement aElement in myData.Elements("TextIdentifier")) {
                    
                try
                {
                    // Add throws on a key that is already present, and the catch reports that
                    // element's artefact identifier and title.
                    myDictionary.Add(GetKey(aElement), aElement.Attribute("UniformArtefactIdentifier").Value);
                }
                catch (Exception aException)
                {
                    throw new GarbeLor(String.Format("Load text identifer '{0} - {1}' to dictionary failed.", aElement.Attribute("UniformArtefactIdentifier").Value, aElement.Attribute("Title").Value), aException);
                }
            }
        }

        private string GetKey(XElement theTextIdentifier)
        {
            try
            {
                // Elements without a UniformDocumentIdentifier are keyed as "DocumentLevel -
                // Title", for example "A - B" for level A and title B; a missing DocumentLevel or
                // Title ends in GarbeLor.
                if (theTextIdentifier.Attribute("UniformDocumentIdentifier") != null) return theTextIdentifier.Attribute("UniformDocumentIdentifier").Value;
                else return String.Format("{0} - {1}", theTextIdentifier.Attribute("DocumentLevel").Value, theTextIdentifier.Attribute("Title").Value);
            }
            catch (Exception aException)
            {
                throw new GarbeLor(String.Format("Get text dictionary key (Uniform Document Identifier) from '{0}' failed (maybe attribute Title is missing).", theTextIdentifier), aException);
            }
        }
        #endregion
    }
}
