/*
 * Loads the procedures XML files into memory through a lazily built shared instance and answers
 * queries about the Procedure elements of the documents file. Instance builds a new object
 * whenever DataUpToDate is false, and the constructor runs LoadData. LoadData reads the documents
 * file on every call, and reads the development and release files only when they exist. Most query
 * members read ProceduresDocumentsData and match Procedure elements by their Title attribute;
 * lookups that need exactly one match throw a GarbeLor otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class ProcedureProvider
    {
        public static string ProceduresDataFilePath { get; } = PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Procedures\Procedures.xml";
        public static string ProceduresDevelopementDataFilePath { get; } = PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Procedures\ProceduresDevelopement.xml";
        public static string ProceduresReleaseDataFilePath { get; } = PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Procedures\ProceduresRelease.xml";
        public static string ProceduresDocumentsDataFilePath { get; } = PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Procedures\ProceduresDocuments.xml";

        public XElement ProceduresDocumentsData { get; set; } = null;
        /// <summary>
        /// Both this and the release data stay null when their file is absent at load time, so
        /// readers must check for null.
        /// </summary>
        public XElement ProceduresProceduresDevelopementData { get; set; } = null;
        public XElement ProceduresProceduresReleaseData { get; set; } = null;
        /// <summary>
        /// Setting this to false from outside makes the next Instance access build a new object and
        /// reread the files; LoadData sets it to true only after every read has succeeded.
        /// </summary>
        public bool DataUpToDate { get; set; } = false;

        private ProcedureProvider()
        {
            if (DataUpToDate)
                return;

            LoadData();
        }

        /// <summary>
        /// Created lazily on first access to Instance, and again once DataUpToDate is false, with no
        /// locking, so first use from two threads at once can build two instances.
        /// </summary>
        private static ProcedureProvider myInstance = null;

        public static ProcedureProvider Instance
        {
            get
            {
                // If a rebuild throws in the constructor, the assignment never happens, so
                // myInstance keeps the previous object and the next access tries again.
                if (myInstance == null || !myInstance.DataUpToDate)
                    myInstance = new ProcedureProvider();

                return myInstance;
            }
        }

        public IEnumerable<XElement> DocumentProcedures
        {
            get
            {
                return ProceduresDocumentsData.Elements("Procedure");
            }
        }

        public IEnumerable<XAttribute> ProcedureTitles
        {
            get
            {
                // Builds new, parentless Title attributes, so changing them leaves the loaded data
                // alone, unlike DefinedProcedureTitles and ProcedureFiles, which yield the
                // attributes inside the tree itself.
                return ProceduresDocumentsData.Elements("Procedure").Select(aProcedure =>
                    new XAttribute("Title", aProcedure.Attribute("Title").Value)
                );
            }
        }

        public IEnumerable<XAttribute> DefinedProcedureTitles
        {
            get
            {
                // Keeps procedures whose State is exactly released, finished or incomplete,
                // compared case-sensitively; every Procedure element must carry State or
                // enumerating the result throws, and a Procedure without Title yields null.
                return ProceduresDocumentsData.Elements("Procedure").Where(aProcedure =>
                    ((aProcedure.Attribute("State").Value == "released") ||
                    (aProcedure.Attribute("State").Value == "finished")) ||
                    (aProcedure.Attribute("State").Value == "incomplete")
                ).Select(aProcedure =>
                    aProcedure.Attribute("Title")
                );
            }
        }

        public IEnumerable<XAttribute> ProcedureFiles
        {
            get
            {
                // Procedures without a File attribute are skipped, so this can yield fewer items
                // than ProcedureTitles.
                return ProceduresDocumentsData.Elements("Procedure").Where(aProcedure =>
                    (aProcedure.Attribute("File") != null)
                ).Select(aProcedure =>
                    aProcedure.Attribute("File")
                );
            }
        }

        public Boolean IsProcedureTitle(String theProcedureTitle)
        {
            // Counts every match, so a title that appears twice still returns true here while
            // ContainsProcedureFile and GetProcedureFile throw for it.
            return (ProceduresDocumentsData.Elements("Procedure").Where(aProcedure =>
                aProcedure.Attribute("Title").Value == theProcedureTitle
            ).Count() > 0) ? true : false;
        }

        public Boolean ContainsProcedureFile(String theProcedureTitle)
        {
            try
            {
                // Single throws when the title is missing or appears more than once; both cases
                // are reported as a GarbeLor.
                return (ProceduresDocumentsData.Elements("Procedure").Where(aProcedure =>
                    aProcedure.Attribute("Title").Value == theProcedureTitle
                ).Single().Attribute("File") == null) ? false : true;
            }
            catch (Exception theException)
            {
                throw new GarbeLor("Check if list of documents contains procedure file related to title '" + theProcedureTitle + "' failed.", theException);
            }
        }

        public XAttribute GetProcedureFile(String theProcedureTitle)
        {
            XAttribute theProcedureFileId = null;

            try
            {
                // Returns null rather than throwing when the single matching procedure has no File
                // attribute; ContainsProcedureFile tells the two cases apart first.
                theProcedureFileId = ProceduresDocumentsData.Elements("Procedure").Where(aProcedure =>
                    aProcedure.Attribute("Title").Value == theProcedureTitle
                ).Single().Attribute("File");
            }
            catch (Exception theException)
            {
                throw new GarbeLor("Get Procedure File from Title '" + theProcedureTitle + "' failed.", theException);
            }

            return theProcedureFileId;
        }

        public XAttribute GetProcedureDocument(String theProcedureFile)
        {
            XAttribute theProcedureDocumentId = null;

            try
            {
                // The path is relative, not rooted at ApplicationRootDirectoryPath like the data
                // file paths; for the file value Bleeding the result is
                // Reference="Data\Procedures\Text\Bleeding.xhtml".
                theProcedureDocumentId = new XAttribute("Reference", @"Data\Procedures\Text\" + theProcedureFile + ".xhtml");
            }
            catch (Exception theException)
            {
                throw new GarbeLor("Get Procedure Document by File '" + theProcedureFile + "' failed.", theException);
            }

            return theProcedureDocumentId;
        }

        private void LoadData()
        {
            try
            {
                // The documents file is required: a missing or invalid file throws, wrapped once
                // by LoadData(string) and again by the catch below, so the root cause sits two
                // levels down in InnerException.
                ProceduresDocumentsData = LoadData(ProceduresDocumentsDataFilePath);

                if (File.Exists(ProceduresDevelopementDataFilePath))
                    ProceduresProceduresDevelopementData = LoadData(ProceduresDevelopementDataFilePath);

                if (File.Exists(ProceduresReleaseDataFilePath))
                    ProceduresProceduresReleaseData = LoadData(ProceduresReleaseDataFilePath);

                // Set last so that a partial load leaves the flag false.
                DataUpToDate = true;
            }
            catch (Exception theException)
            {
                throw new GarbeLor("Load procedures data files failed.", theException);
            }
        }

        private XElement LoadData(string theFilePath)
        {
            try
            {
                return XElement.Load(theFilePath);
            }
            catch (Exception theException)
            {
                throw new GarbeLor("Load procedures data file '" + theFilePath + "' failed.", theException);
            }
        }
    }
}
