/*
 * Serves illustration metadata from one XML file, which is read once, when the lazily created
 * shared instance is first requested. The loaded tree is exposed directly and queried by Title:
 * the lookup returns the single Illustration element with that title, and other members project
 * titles into attributes, elements or a sorted collection. Load and lookup failures are wrapped in
 * GarbeLor.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

using System.IO;

using TorneNex.SymeLix;

#endregion

namespace TorneNex.SymeLix
{
    public class IllustrationsProvider
    {
        #region Constructors

        private IllustrationsProvider()
        {
            // A load failure escapes the constructor, so myInstance stays null and the next
            // Instance read tries again.
            LoadData();
        }

        #endregion


        #region Properties

        public static IllustrationsProvider Instance
        {
            get
            {
                if (myInstance == null) myInstance = new IllustrationsProvider();
                return myInstance;
            }
        }

        public XElement IllustrationsData
        {
            // Returns the loaded tree itself, so a change made by one caller is seen by every
            // other user of the instance.
            get { return myData; }
        }

        public IEnumerable<XAttribute> ReferenceTitles
        {
            get
            {
                // Descendants also reaches Illustration elements nested below the root level, and
                // an element without Title yields a null entry. The query runs again each time it
                // is enumerated.
                return myData.Descendants("Illustration").Select(aReference => aReference.Attribute("Title"));
            }
        }

        public string IllustrationsDataFilePath
        {
            get { return myDataFilePath; }
        }

        public XElement IllustrationsTitlesData
        {
            get
            {
                // Builds one Illustration element per source entry. Only the Title attribute
                // carries over, not any other content.
                XElement lElement = new XElement("Illustrations");
                foreach (XElement lIllustration in myData.Elements("Illustration"))
                {
                    // An attribute that already belongs to an element is cloned when added, so the
                    // source tree is untouched. A missing Title adds nothing and leaves an empty
                    // Illustration.
                    lElement.Add(new XElement("Illustration", lIllustration.Attribute("Title")));
                }
                return lElement;
            }
        }

        #endregion


        #region Methods
        public string[] GetImagesRootDirectoryNames()
        {
            // Returns the full paths of the subfolders of the Data folder below the images root; a
            // missing folder throws without being wrapped.
            return Directory.GetDirectories(String.Format("{0}\\Data", PathProvider.Instance.ImagesRootDirectoryPath));
        }

        public XElement GetIllustration(string theTitle)
        {
            XElement lIllustration = null;

            try
            {
                // Single needs exactly one match, so an unknown title and a title used twice both
                // end in GarbeLor.
                lIllustration = myData.Elements("Illustration").Where(aItem => aItem.Attribute("Title").Value == theTitle).Single();
            }
            catch (Exception lException)
            {
                throw new GarbeLor(String.Format("Get illustration data from title '{0}' failed.", theTitle), lException);
            }

            return lIllustration;
        }

        #endregion


        #region Helpers Methods

        private void LoadData()
        {
            try
            {
                myData = XElement.Load(myDataFilePath);
            }
            catch (Exception lException)
            {
                // FileInfo formats as the path it was built from, so the message shows the
                // relative file path.
                throw new GarbeLor(String.Format("Load illustrations data file '{0}' failed.", new FileInfo(myDataFilePath)), lException);
            }
        }

        private ObservableCollection<string> GetIllustrationsTitles()
        {
            ObservableCollection<string> lTitles = new ObservableCollection<string>();
            // Sorts and returns each element's text content, not its Title attribute.
            foreach (string lTitle in myData.Elements("Illustration").OrderBy(aTitle => aTitle.Value).Select(aTitle => aTitle.Value))
            {
                lTitles.Add(lTitle);
            }
            return lTitles;
        }

        #endregion


        #region Fields

        /// <summary>
        /// Stays null until a first read of Instance succeeds.
        /// </summary>
        private static IllustrationsProvider myInstance = null;

        private XElement myData = null;
        private static readonly String myDataFilePath = "Data\\Images\\Illustrations.xml";

        #endregion
    }
}
