/*
 * Keeps an in-memory index of image identifiers loaded from ImageIdentifiers.xml under the
 * application root, where each child element ties together a FileName, a Title and a
 * UniformArtefactIdentifier. The shared instance loads on first use, and Load can be called again
 * to reread the file and rebuild the FileName-to-identifier dictionary. Lookup methods scan every
 * child of the root, whatever its name, and expect exactly one match: the Get methods throw
 * otherwise, while the Contains and Is methods return false. CreateUniformArtefactIdentifier makes
 * a new identifier without adding it to the data.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;

#endregion

namespace TorneNex.SymeLix
{
    public class ImageIdentifierProvider
    {
        #region Constructors

        private ImageIdentifierProvider()
        {
            // myDataFilePath is initialised before this body runs, so Load can already use it.
            Load();
        }

        #endregion


        #region Properties

        public static ImageIdentifierProvider Instance
        {
            get
            {
                // Created on the first read; a failing load leaves it null for the next attempt.
                if (myInstance == null) myInstance = new ImageIdentifierProvider();
                return myInstance;
            }
        }

        public Dictionary<string, XElement> Dictionary
        {
            get 
            {
                // Built anew from the current tree on each read. When two elements share a
                // FileName, the later one wins because the indexer overwrites.
                Dictionary<string, XElement> lDictionary = new Dictionary<string,XElement>();
                foreach(XElement lIdentifier in myData.Elements("ImageIdentifier"))
                {
                    lDictionary[lIdentifier.Attribute("FileName").Value] = lIdentifier;
                }
                return lDictionary;
            }
        }

        public IList<XElement> Identifiers
        {
            get
            {
                // Unlike the lookups below, this takes only elements named ImageIdentifier and
                // returns them as a snapshot list.
                return myData.Elements("ImageIdentifier").ToList();
            }
        }

        public IList<string> UniformArtefactIdentifiers
        {
            get
            {
                // Elements without the attribute are skipped, and the values are sorted with the
                // default string comparison, which depends on the current culture.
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


        #region Methods

        public void Load()
        {
            // The file is read first because FillDictionary builds from the freshly loaded tree.
            LoadData();
            FillDictionary();
        }

        public bool IsUniformImageIdentifier(string theIdentifier)
        {
            // The test is Count equal to 1, so an identifier that appears twice gives false; an
            // element without the attribute makes the comparison throw.
            return myData.Elements().Where(aElement => aElement.Attribute("UniformArtefactIdentifier").Value == theIdentifier).Count() == 1;
        }

        public XElement GetIdentifierByUniformArtefactIdentifier(string theUniformArtefactIdentifier)
        {
            // Single throws when no element or more than one matches, and the same holds for the
            // other Get methods.
            return myData.Elements().Where(aElement => aElement.Attribute("UniformArtefactIdentifier").Value == theUniformArtefactIdentifier).Single();
        }

         public XElement GetIdentifierByTitle(string theTitle)
        {
            return myData.Elements().Where(aElement => aElement.Attribute("Title").Value == theTitle).Single();
        }

        public string GetTitleByUniformArtefactIdentifier(string theUniformArtefactIdentifier)
        {
            return myData.Elements().Where(aElement => aElement.Attribute("UniformArtefactIdentifier").Value == theUniformArtefactIdentifier).Single().Attribute("Title").Value;
        }

        public XElement GetIdentifierByFileName(string theFileName)
        {
            return myData.Elements().Where(aElement => aElement.Attribute("FileName").Value == theFileName).Single();
        }

        public string GetFileNameByUniformArtefactIdentifier(string theUniformArtefactIdentifier)
        {
            return myData.Elements().Where(aElement => aElement.Attribute("UniformArtefactIdentifier").Value == theUniformArtefactIdentifier).Single().Attribute("FileName").Value;
        }

        public string GetUniformArtefactIdentifierByFileName(string theFileName)
        {
            return myData.Elements().Where(aElement => aElement.Attribute("FileName").Value == theFileName).Single().Attribute("UniformArtefactIdentifier").Value;
        }

        public string GetFileNameByTitle(string theTitle)
        {
            return myData.Elements().Where(aElement => aElement.Attribute("Title").Value == theTitle).Single().Attribute("FileName").Value;
        }

        public bool ContainsFileName(string theFileName)
        {
            return myData.Elements().Where(aElement => aElement.Attribute("FileName").Value == theFileName).Count() == 1;
        }

        public bool ContainsTitle(string theTitle)
        {
            return myData.Elements().Where(aElement => aElement.Attribute("Title").Value == theTitle).Count() == 1;
        }

        public string CreateUniformArtefactIdentifier()
        {
            // Format N gives 32 hexadecimal digits without hyphens, so the result is the prefix
            // followed by those digits, 37 characters in all.
            return String.Format("{0}{1}", myUniformArtefactIdentifierPrefix, Guid.NewGuid().ToString("N"));
        }

        #endregion


        #region Helpers

        private void LoadData()
        {
            try
            {
                myData = XElement.Load(myDataFilePath);
            }
            catch (Exception lException)
            {
                throw new GarbeLor(String.Format("Load image tdentifer data file '{0}' failed.", myDataFilePath), lException);
            }
        }

        private void FillDictionary()
        {
            // Cleared first so that a repeated Load does not collide with keys from the previous
            // read.
            myDictionary.Clear();
            foreach(XElement lIdentifierElement in myData.Elements("ImageIdentifier"))
            {
                try
                {
                    // Add rejects a FileName that is already present, so duplicate file names in
                    // the data make Load fail, with both values in the message.
                    myDictionary.Add(lIdentifierElement.Attribute("FileName").Value, lIdentifierElement.Attribute("UniformArtefactIdentifier").Value);
                }
                catch(Exception lException)
                {
                    throw new GarbeLor(String.Format("Load image identifer '{0} - {1}' to dictionary failed.", lIdentifierElement.Attribute("UniformArtefactIdentifier").Value, lIdentifierElement.Attribute("FileName").Value), lException);
                }
            }
        }

        #endregion


        #region Fields

        private static ImageIdentifierProvider myInstance;
        private XElement myData = null;
        /// <summary>
        /// An instance field, evaluated when the singleton is constructed, so PathProvider must be
        /// ready by then.
        /// </summary>
        private readonly string myDataFilePath = String.Format(@"{0}\Data\InformationManager\ImageIdentifiers.xml", PathProvider.Instance.ApplicationRootDirectoryPath);
        private const string myUniformArtefactIdentifierPrefix = "Image";

        private Dictionary<string, string> myDictionary = new Dictionary<string, string>();

        #endregion
    }
}
