/*
 * Loads seven supplement XML files from the application's Data\Supplements folder and serves their
 * titles and single entries. A lazily created single instance loads everything in its constructor
 * and then rewrites image paths in the glossary and notes to full paths under the images root.
 * Callers pick a set by name: IsSupplementSetName, GetSupplementSetData and GetTitles map the same
 * eight names, and the "Comment" set is read from MedicalRecordProvider's study data instead of a
 * file. The values returned by the title properties are the same values the Get methods match on,
 * so a listed title can be passed back to fetch its element.
 */
namespace TorneNex.SymeLix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    internal class SupplementProvider
    {
        /// <summary>
        /// This field stays null until the first Instance access creates the object.
        /// </summary>
        static SupplementProvider myInstance;
        /// <summary>
        /// Each field holds the root element of one loaded file, and LoadData replaces the whole
        /// element on each load.
        /// </summary>
        private XElement myAbbreviations = null;
        private XElement myFractures = null;
        private XElement myGlossary = null;
        private XElement myInfections = null;
        private XElement myNotes = null;
        private XElement myParasite = null;
        private XElement myPoisoning = null;

        /// <summary>
        /// Loading in the constructor means the first Instance access reads every file and throws
        /// GarbeLor if any is missing or malformed.
        /// </summary>
        private SupplementProvider()
        {
            LoadData();
        }

        public static SupplementProvider Instance
        {
            get
            {
                // Construction loads all files, so the first access can throw GarbeLor. If
                // construction throws, the assignment never happens, myInstance stays null, and
                // the next access tries again.
                if (myInstance == null) myInstance = new SupplementProvider();
                return myInstance;
            }
        }

        public IEnumerable<XAttribute> AbbreviationTitles
        {
            get
            {
                // The query runs lazily. Elements is called on the tree that is current when the
                // property is read, but Title attributes are read only during enumeration, so an
                // Abbreviation without a Title throws then rather than here.
                return
                    from aAbbreviation in myAbbreviations.Elements(XName.Get("Abbreviation"))
                    select new XAttribute(XName.Get("Title"), aAbbreviation.Attribute(XName.Get("Title")).Value);
            }
        }

        public IEnumerable<XAttribute> CommentTitles
        {
            get
            {
                // Unlike the other title properties, this one builds its list eagerly, so the
                // result is a snapshot of the study data taken at call time.
                IList<XAttribute> aResultList = new List<XAttribute>();

                foreach (var aStoryBook in MedicalRecordProvider.Instance.StudysData.Elements(XName.Get("Fallbeispiel")).Where(aStoryBook => aStoryBook.Elements(XName.Get("Kommentar")).Any()))
                {
                    foreach (var aComment in aStoryBook.Elements(XName.Get("Kommentar")))
                    {
                        // Each title joins the study's Titel and the Titel of the comment's first
                        // Bemerkung with " | ", so study "A" and remark "B" give "A | B";
                        // GetComment takes the two parts separately. First throws if a Kommentar
                        // has no Bemerkung.
                        aResultList.Add(new XAttribute(XName.Get("Title"), string.Format("{0} | {1}", aStoryBook.Attribute(XName.Get("Titel")).Value, aComment.Elements(XName.Get("Bemerkung")).First().Attribute(XName.Get("Titel")).Value)));
                    }
                }

                return aResultList;
            }
        }

        public IEnumerable<XAttribute> FractureTitles
        {
            get
            {
                return
                    from aFracture in myFractures.Elements(XName.Get("Fracture"))
                    select new XAttribute(XName.Get("Title"), aFracture.Attribute(XName.Get("Title")).Value);
            }
        }

        public IEnumerable<XAttribute> EntryTitles
        {
            get
            {
                return
                    from aEntry in myGlossary.Elements(XName.Get("Entry"))
                    select new XAttribute(XName.Get("Title"), aEntry.Attribute(XName.Get("Title")).Value);
            }
        }

        public IEnumerable<XAttribute> InfectionTitles
        {
            get
            {
                // Infections, parasites and intoxications are titled by the text of their Name
                // child rather than a Title attribute, and their Get methods compare against that
                // same text.
                return
                    from aInfection in myInfections.Elements(XName.Get("Infection"))
                    select new XAttribute(XName.Get("Title"), aInfection.Element("Name").Value);
            }
        }

        public IEnumerable<XAttribute> NoteTitles
        {
            get
            {
                return
                    from aNote in myNotes.Elements(XName.Get("Note"))
                    select new XAttribute(XName.Get("Title"), aNote.Attribute(XName.Get("Title")).Value);
            }
        }

        public IEnumerable<XAttribute> ParasiteTitles
        {
            get
            {
                return
                    from aParasite in myParasite.Elements(XName.Get("Parasite"))
                    select new XAttribute(XName.Get("Title"), aParasite.Element(XName.Get("Name")).Value);
            }
        }

        public IEnumerable<XAttribute> IntoxicationTitles
        {
            get
            {
                return
                    from aIntoxication in myPoisoning.Elements(XName.Get("Intoxication"))
                    select new XAttribute(XName.Get("Title"), aIntoxication.Element(XName.Get("Name")).Value);
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. These eight names must stay in step with
        /// GetSupplementSetData and GetTitles, which throw ArgumentOutOfRangeException for any name
        /// not handled.
        /// </summary>
        public Boolean IsSupplementSetName(string theSupplementSetName)
        {
            if (theSupplementSetName == "Abbreviations") return true;
            else if (theSupplementSetName == "Comment") return true;
            else if (theSupplementSetName == "Fractures") return true;
            else if (theSupplementSetName == "Glossary") return true;
            else if (theSupplementSetName == "Infections") return true;
            else if (theSupplementSetName == "Notes") return true;
            else if (theSupplementSetName == "Parasite") return true;
            else if (theSupplementSetName == "Poisoning") return true;
            else return false;
        }

        public XElement GetSupplementSetData(string theSupplementSetName)
        {
            if (theSupplementSetName == "Abbreviations") return myAbbreviations;
            else if (theSupplementSetName == "Comment") return MedicalRecordProvider.Instance.StudysData;
            else if (theSupplementSetName == "Fractures") return myFractures;
            else if (theSupplementSetName == "Glossary") return myGlossary;
            else if (theSupplementSetName == "Infections") return myInfections;
            else if (theSupplementSetName == "Notes") return myNotes;
            else if (theSupplementSetName == "Parasite") return myParasite;
            else if (theSupplementSetName == "Poisoning") return myPoisoning;

            throw new ArgumentOutOfRangeException("theSupplementSetName", string.Format("Get Data by Supplement Set Name '{0}' failed.", theSupplementSetName));
        }

        public IEnumerable<XAttribute> GetTitles(string theSupplemenSetName)
        {
            // Most sets return a lazy query, but Comment returns a list already built at call
            // time.
            if (theSupplemenSetName == "Abbreviations") return AbbreviationTitles;
            else if (theSupplemenSetName == "Comment") return CommentTitles;
            else if (theSupplemenSetName == "Fractures") return FractureTitles;
            else if (theSupplemenSetName == "Glossary") return EntryTitles;
            else if (theSupplemenSetName == "Infections") return InfectionTitles;
            else if (theSupplemenSetName == "Notes") return NoteTitles;
            else if (theSupplemenSetName == "Parasite") return ParasiteTitles;
            else if (theSupplemenSetName == "Poisoning") return IntoxicationTitles;

            throw new ArgumentOutOfRangeException("theSupplementSetName", string.Format("Get Titles by Supplement Set Name '{0}' failed.", theSupplemenSetName));
        }

        /// <summary>
        /// Single throws on no match and on duplicate titles; both are wrapped in
        /// GarbeLor with the title in the message.
        /// </summary>
        public XElement GetAbbreviation(string theTitle)
        {
            XElement aResult;

            try
            {
                aResult =
                    (from aAbbreviation in myAbbreviations.Elements(XName.Get("Abbreviation"))
                     where aAbbreviation.Attribute(XName.Get("Title")).Value == theTitle
                     select aAbbreviation).
                    Single();
            }
            catch (Exception aException)
            {
                throw new GarbeLor(string.Format("Get Supplement Remark - Abbreviation '{0}' failed.", theTitle), aException);
            }

            return aResult;
        }

        public XElement GetComment(string theStudyTitle, string theCommentTitle)
        {
            XElement aResult;

            try
            {
                // The query first filters on the study title, then on the Titel of the first
                // Bemerkung in each Kommentar. Single throws if no comment or more than one
                // comment matches the pair, and a Kommentar without a Bemerkung also throws; each
                // failure surfaces as GarbeLor naming both titles.
                aResult = (from aStudy in MedicalRecordProvider.Instance.StudysData.Elements(XName.Get("Fallbeispiel"))
                           where aStudy.Attribute(XName.Get("Titel")).Value == theStudyTitle
                           from aComment in aStudy.Elements(XName.Get("Kommentar"))
                           where aComment.Elements(XName.Get("Bemerkung")).First().Attribute(XName.Get("Titel")).Value == theCommentTitle
                           select aComment)
                          .Single();
            }
            catch (Exception aException)
            {
                throw new GarbeLor(string.Format("Get Supplement Remark - Comment '{0}' - '{1}' failed.", theStudyTitle, theCommentTitle), aException);
            }

            return aResult;
        }

        public XElement GetFracture(string theTitle)
        {
            XElement aResult;

            try
            {
                // This uses the same Single-based lookup as GetAbbreviation. A Fracture without a
                // Title attribute throws during filtering, and that error is wrapped in GarbeLor
                // as well.
                aResult =
                (from aFracture in myFractures.Elements(XName.Get("Fracture"))
                 where aFracture.Attribute(XName.Get("Title")).Value == theTitle
                 select aFracture).
                 Single();
            }
            catch (Exception aException)
            {
                throw new GarbeLor(string.Format("Get Supplement Remark - Fracture '{0}' failed.", theTitle), aException);
            }

            return aResult;
        }

        public XElement GetEntry(string theTitle)
        {
            XElement aResult;

            try
            {
                // Errors from this lookup are reported with a "Glossary" message rather than
                // "Remark", but are otherwise wrapped the same way.
                aResult =
                (from aEntry in myGlossary.Elements(XName.Get("Entry"))
                 where aEntry.Attribute(XName.Get("Title")).Value == theTitle
                 select aEntry).
                Single();
            }
            catch (Exception aException)
            {
                throw new GarbeLor(string.Format("Get Supplement Glossary - Entry '{0}' failed.", theTitle), aException);
            }

            return aResult;
        }

        public XElement GetInfection(string theTitle)
        {
            XElement aResult;

            try
            {
                // The lookup matches on the Name child's text, the same value InfectionTitles
                // yields. An Infection with no Name child makes Element return null, so .Value
                // throws, and that error is wrapped too.
                aResult =
                (from aInfection in myInfections.Elements(XName.Get("Infection"))
                 where aInfection.Element("Name").Value == theTitle
                 select aInfection).
                 Single();
            }
            catch (Exception aException)
            {
                throw new GarbeLor(string.Format("Get Supplement Remark - Infection '{0}' failed.", theTitle), aException);
            }

            return aResult;
        }

        public XElement GetNote(string theTitle)
        {
            XElement aResult;

            try
            {
                // A Note matches on its Title attribute, the same value NoteTitles lists.
                aResult =
                (from aNote in myNotes.Elements(XName.Get("Note"))
                 where aNote.Attribute(XName.Get("Title")).Value == theTitle
                 select aNote).
                 Single();
            }
            catch (Exception aException)
            {
                throw new GarbeLor(string.Format("Get Supplement Remark - Note '{0}' failed.", theTitle), aException);
            }

            return aResult;
        }

        public XElement GetParasite(string theTitle)
        {
            XElement aResult;

            try
            {
                // As with infections, the match uses the Name child's text, and a missing Name
                // throws inside the try.
                aResult =
                (from aParasite in myParasite.Elements(XName.Get("Parasite"))
                 where aParasite.Element("Name").Value == theTitle
                 select aParasite).
                 Single();
            }
            catch (Exception aException)
            {
                throw new GarbeLor(string.Format("Get Supplement Remark - Parasite '{0}' failed.", theTitle), aException);
            }

            return aResult;
        }

        public XElement GetIntoxication(string theTitle)
        {
            XElement aResult;

            try
            {
                // The lookup searches Intoxication elements inside the Poisoning file, matching
                // the value IntoxicationTitles yields.
                aResult =
                (from aIntoxication in myPoisoning.Elements(XName.Get("Intoxication"))
                 where aIntoxication.Element("Name").Value == theTitle
                 select aIntoxication).
                 Single();
            }
            catch (Exception aException)
            {
                throw new GarbeLor(string.Format("Get Supplement Remark - Intoxication '{0}' failed.", theTitle), aException);
            }

            return aResult;
        }

        /// <summary>
        /// This rereads all files into the existing instance. A failure arrives as a GarbeLor that
        /// wraps the GarbeLor thrown by LoadData.
        /// </summary>
        public void ReloadData()
        {
            try
            {
                LoadData();
            }
            catch (Exception aException)
            {
                throw new GarbeLor("Reload supplement data failed.", aException);
            }
        }

        private void LoadData()
        {
            try
            {
                // Paths are completed only after loading, so the rewrite runs on the freshly
                // loaded glossary and notes trees.
                LoadSupplementData();
                CompleteImageFilePaths();
            }
            catch (Exception aException)
            {
                throw new GarbeLor("Load Supplements data failed.", aException);
            }
        }

        private void LoadSupplementData()
        {
            // Each path is built as root\Data\Supplements\name.xml with backslash separators.
            // XElement.Load throws if a file is missing or is not well-formed XML, and that error
            // becomes GarbeLor in LoadData.
            myAbbreviations = XElement.Load(string.Format("{0}\\Data\\Supplements\\Abbreviations.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
            myFractures = XElement.Load(string.Format("{0}\\Data\\Supplements\\Fractures.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
            myGlossary = XElement.Load(string.Format("{0}\\Data\\Supplements\\Glossary.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
            myInfections = XElement.Load(string.Format("{0}\\Data\\Supplements\\Infections.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
            myNotes = XElement.Load(string.Format("{0}\\Data\\Supplements\\Notes.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
            myParasite = XElement.Load(string.Format("{0}\\Data\\Supplements\\Parasite.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
            myPoisoning = XElement.Load(string.Format("{0}\\Data\\Supplements\\Poisoning.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
        }

        private void CompleteImageFilePaths()
        {
            // Only glossary and notes have their Image paths rewritten; the other sets are kept as
            // loaded.
            CompleteImageFilePath(myGlossary);
            CompleteImageFilePath(myNotes);
        }

        private void CompleteImageFilePath(XElement theSupplement)
        {
            foreach (var aImage in theSupplement.Descendants(XName.Get("Image")))
            {
                // This prefixes the images root to the stored relative path, so root R and Path
                // "x.png" become "R\x.png". It runs once per freshly loaded tree, which keeps the
                // prefix from being applied twice. An Image without a Path attribute throws and
                // fails the load.
                aImage.Attribute(XName.Get("Path")).Value = string.Format("{0}\\{1}", PathProvider.Instance.ImagesRootDirectoryPath, aImage.Attribute(XName.Get("Path")).Value);
            }
        }
    }
}
