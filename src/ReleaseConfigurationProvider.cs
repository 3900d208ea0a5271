/*
 * Loads one release's Configuration.xml in the constructor and exposes values from it as read-only
 * properties, which query the loaded tree again on every access. The Release properties and
 * ReleaseImagesRootDirectoryPath walk fixed element paths and throw when a step is missing.
 * IsImagesReleased checks the same images path one step at a time and returns false instead, so
 * callers can test it before reading the path.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
    public class ReleaseConfigurationProvider
    {
        /// <summary>
        /// Root element of Configuration.xml; "Release" and "PathProvider" are looked up as its
        /// direct children.
        /// </summary>
        XElement myReleaseInfo           = null;


        public string ReleaseEdition 
        { 
            get 
            { 
                // Element returns null for a missing child, so a missing Release or ProductName
                // element ends in a NullReferenceException here.
                return myReleaseInfo.Element("Release").Element("ProductName").Value; 
            } 
        }


        public string ReleaseDate 
        {
            get 
            { 
                return myReleaseInfo.Element("Release").Element("Date").Value; 
            } 
        }


        public string ReleaseTime 
        {
            get 
            { 
                return myReleaseInfo.Element("Release").Element("Time").Value; 
            } 
        }


        public string ReleaseImagesRootDirectoryPath 
        {
            get 
            { 
                // Result elements without an Id attribute are skipped; Single throws unless
                // exactly one Result has Id "Images".
                return myReleaseInfo.Element("PathProvider").Elements("Result").Where(aResult => aResult.Attribute("Id") != null && aResult.Attribute("Id").Value == "Images").Single().Attribute("RootDirectoryPath").Value; 
            } 
        }


        public bool IsImagesReleased
        {
            get 
            { 
                if(myReleaseInfo.Element("PathProvider") == null)
                    return false;

                // A count other than one covers both a missing and a duplicated "Images" entry,
                // either of which would make Single throw below.
                if(myReleaseInfo.Element("PathProvider").Elements("Result").Where(aResult => aResult.Attribute("Id") != null && aResult.Attribute("Id").Value == "Images").Count() != 1)
                    return false;

                if(myReleaseInfo.Element("PathProvider").Elements("Result").Where(aResult => aResult.Attribute("Id") != null && aResult.Attribute("Id").Value == "Images").Single().Attribute("RootDirectoryPath") == null)
                    return false;

                return true;
            } 
        }


        ReleaseConfigurationProvider()
        {
        }
        public ReleaseConfigurationProvider(DirectoryInfo theReleaseRootDirectoryInfo)
        {
            // The file is expected directly inside the given directory; XElement.Load throws if it
            // is absent or not well-formed XML.
            myReleaseInfo = XElement.Load(string.Format(@"{0}\Configuration.xml", theReleaseRootDirectoryInfo.FullName));
        }
    }
}
