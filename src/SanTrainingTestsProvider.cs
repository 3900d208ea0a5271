/*
 * Collects San-Training test specifications from the "Test--*.xml" files in the Tests data
 * directory under the application root into one in-memory Tests element, held by a lazily created
 * shared instance. Each loaded test gets its file path and name added to its MetaData.
 * GetTestItemUsage searches the combined data for the tests that use a given item id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Provider class for handling San-Training test specification data.
    /// </summary>
    public class SanTrainingTestsProvider
    {
        //
        //  Members
        //

        // Instance member for singleton pattern
        private static SanTrainingTestsProvider myInstance;

        // Test specifications data root directory
        private string myDataRootDirectoryPath = new DirectoryInfo(
            string.Format("{0}\\Data\\SanTraining\\Tests", PathProvider.Instance.ApplicationRootDirectoryPath)).FullName;

        // Test specifications data root element
        private XElement myData = new XElement("Tests");


        //
        //  Construction and destruction
        //

        // Constructor
        SanTrainingTestsProvider()
        {
            LoadData();
        }


        //
        //  Properties
        //

        // Instance member for singleton pattern
        public static SanTrainingTestsProvider Instance
        {
            get
            {
                // If loading fails in the constructor, the instance stays null and the next access
                // retries.
                if (myInstance == null) myInstance = new SanTrainingTestsProvider();
                return myInstance;
            }
        }

        // Test specifications data root directory
        public string TestDataRootDirectoryPath
        {
            get { return myDataRootDirectoryPath; }
        }

        public IList<XElement> Tests
        {
            // Returns a new list on each call; changing the list does not change the loaded data.
            get { return myData.Elements("Test").ToList(); }
        }


        //
        //  Public methods
        //

        public void LoadData()
        {
            try
            {
                // Clearing first makes a reload replace the data rather than append to it. If a
                // file fails partway, only the files read before it stay loaded.
                myData.RemoveAll();
                // Only the top directory is searched, not subdirectories.
                foreach (string aFilePath in Directory.GetFiles(myDataRootDirectoryPath, "Test--*.xml", SearchOption.TopDirectoryOnly))
                {
                    myData.Add(GetTestSpecification(aFilePath));
                }
            }
            catch (Exception e)
            {
                throw new GarbeLor("Load test specifications from XML files failed.", e);
            }
        }

        public XElement GetTestItemUsage(string theTestItemId)
        {
            // The grandparent of each match must have MetaData with DisplayTitle. An id used twice
            // in one test lists that test twice, and no match returns null rather than an empty
            // Usage.
            var aTestIdElements = myData.Descendants("TestItemId").Where(aItem => aItem.Value == theTestItemId);
            if (aTestIdElements.Count() == 0) return null;
            XElement aUsage = new XElement("Usage");
            foreach (var aTestIdElement in aTestIdElements)
            {
                aUsage.Add(new XElement("Test",
                    aTestIdElement.Parent.Parent.Element("MetaData").Element("DisplayTitle").Value));
            }
            return aUsage;
        }


        //
        //  Private methods
        //

        private XElement GetTestSpecification(string theFilePath)
        {
            FileInfo aFileInfo = new FileInfo(theFilePath);
            XElement aTest =  XElement.Load(aFileInfo.FullName);
            // Both elements are inserted at the front, so FilePath ends up first and FileName
            // second. A file without MetaData throws and fails the whole LoadData.
            aTest.Element("MetaData").AddFirst(new XElement("FileName", aFileInfo.Name));
            aTest.Element("MetaData").AddFirst(new XElement("FilePath", aFileInfo.FullName));
            return aTest;
        }
    }
}
