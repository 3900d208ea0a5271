using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class ImageSelectorProvider
    {        
        #region Singleton

        /// <summary>
        /// Stays null until Instance is first read. If the constructor throws, the field is never
        /// assigned, so the next read of Instance tries the full load again.
        /// </summary>
        private static ImageSelectorProvider myInstance;

        private ImageSelectorProvider()
        {
            // Loading happens in the constructor, so the first read of Instance pays for parsing
            // every source file.
            Refresh();
        }

        public static ImageSelectorProvider Instance
        {
            get
            {
                // The instance is created lazily on the first read.
                if (myInstance == null) myInstance = new ImageSelectorProvider();
                return myInstance;
            }
        }

        #endregion Singleton

        #region Properties

        /// <summary>
        /// Holds the finished lookup. It is replaced as a whole and never changed in place after it
        /// is built.
        /// </summary>
        private Dictionary<string, XElement> myDictionary = null;

        /// <summary>
        /// Returns the live dictionary reference. A caller that keeps this reference across a
        /// Refresh still sees the old contents, because Refresh swaps in a new object rather than
        /// clearing this one.
        /// </summary>
        public Dictionary<string, XElement> Dictionary => myDictionary;

        #endregion Properties

        public void Refresh()
        {
            // The new dictionary is fully built before the assignment. If any source file fails to
            // load or parse, the exception leaves the previous lookup in place.
            myDictionary = GetImageSelectorDictionary();
        }

        private Dictionary<string, XElement> GetImageSelectorDictionary()
        {
            // Keys use the default case-sensitive string comparer, so "A.png" and "a.png" are
            // separate entries.
            var aResult = new Dictionary<string, XElement>();
            AddBibliographyImageSelectors(aResult);
            AddClipartSelectors(aResult);
            AddFractureImageSelectors(aResult);
            AddGlossaryImageSelectors(aResult);
            AddIconSelectors(aResult);
            AddIllustrationSelectors(aResult);
            AddLocationImageSelectors(aResult);
            AddMedicalRecordImageSelectors(aResult);
            AddNoteImageSelectors(aResult);
            AddPositionImageSelectors(aResult);
            AddSanTrainingTestImageSelectors(aResult);
            return aResult;
        }

        private void AddBibliographyImageSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            // Paths are relative, so they resolve against the process's current working directory,
            // not the assembly location.
            var aDocument = XElement.Load("Data\\Bibliography\\Bibliography.xml");
            foreach (var aReference in aDocument.Elements("Reference"))
            {
                // Only references that have a cover image produce an entry. The Titel child is
                // still required, and a missing one throws a NullReferenceException.
                if (aReference.Attribute("CoverImageName") != null)
                {
                    var aContent = new XElement("ImageIdentifier");
                    aContent.Add(new XAttribute("Title", aReference.Element("Titel").Value));
                    aContent.Add(new XAttribute("CopyRight", "CC-BY-SA"));
                    // The attribute holds a bare name. For example, CoverImageName "Handbuch"
                    // becomes the key "Handbuch.png".
                    aContent.Add(new XAttribute("FileName", string.Format("{0}.png", aReference.Attribute("CoverImageName").Value)));
                    theSelectorDictionary[aContent.Attribute("FileName").Value] = aContent;
                }
            }
        }

        private void AddClipartSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            var aDocument = XElement.Load("Data\\Images\\Cliparts.xml");
            // Descendants finds Clipart elements at any depth. By contrast, the Elements calls
            // used for bibliography, fractures and locations see only direct children of the root.
            foreach (var aClipart in aDocument.Descendants("Clipart"))
            {
                var aContent = new XElement("ImageIdentifier");
                aContent.Add(new XAttribute("Title", aClipart.Attribute("Title").Value));
                aContent.Add(new XAttribute("CopyRight", "CC-BY-SA"));
                aContent.Add(new XAttribute("FileName", aClipart.Attribute("FileName").Value));
                theSelectorDictionary[aContent.Attribute("FileName").Value] = aContent;
            }
        }

        private void AddFractureImageSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            var aDocument = XElement.Load("Data\\Supplements\\Fractures.xml");
            foreach (var aFracture in aDocument.Elements("Fracture"))
            {
                var aFractureImageSelector = new XElement("ImageIdentifier");
                aFractureImageSelector.Add(new XAttribute("Title", $"Fraktur: {aFracture.Attribute("Title").Value}"));
                aFractureImageSelector.Add(new XAttribute("CopyRight", "CC-BY-SA"));
                // The key is built from the fracture Id rather than read from the data. For
                // example, Id "12" gives "Fracture-12.png", with the title prefixed by "Fraktur:
                // ".
                aFractureImageSelector.Add(new XAttribute("FileName", $"Fracture-{aFracture.Attribute("Id").Value}.png"));
                theSelectorDictionary[aFractureImageSelector.Attribute("FileName").Value] = aFractureImageSelector;
            }
        }

        private void AddGlossaryImageSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            var aDocument = XElement.Load("Data\\Supplements\\Glossary.xml");
            foreach (var anImage in aDocument.Descendants("Image"))
            {
                var anImageSelector = new XElement("ImageIdentifier");
                anImageSelector.Add(new XAttribute("Title", anImage.Attribute("DisplayTitle").Value));
                anImageSelector.Add(new XAttribute("CopyRight", anImage.Attribute("License").Value));
                // FileInfo.Name strips the directory part. For example, a Path of
                // "Images\\Glossar\\arm.png" yields "arm.png", so images with the same name in
                // different folders collide on one key.
                anImageSelector.Add(new XAttribute("FileName", new FileInfo(anImage.Attribute("Path").Value).Name));
                theSelectorDictionary[anImageSelector.Attribute("FileName").Value] = anImageSelector;
            }
        }

        private void AddIconSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            var aDocument = XElement.Load("Data\\Images\\Icons.xml");
            foreach (var anIcon in aDocument.Descendants("Icon"))
            {
                var anImageSelector = new XElement("ImageIdentifier");
                anImageSelector.Add(new XAttribute("Title", anIcon.Attribute("Title").Value));
                anImageSelector.Add(new XAttribute("CopyRight", "CC-BY-SA"));
                anImageSelector.Add(new XAttribute("FileName", anIcon.Attribute("FileName").Value));
                theSelectorDictionary[anImageSelector.Attribute("FileName").Value] = anImageSelector;
            }
        }

        private void AddIllustrationSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            var aDocument = XElement.Load("Data\\Images\\Illustrations.xml");
            foreach (var anIllustration in aDocument.Descendants("Illustration"))
            {
                var anImageSelector = new XElement("ImageIdentifier");
                anImageSelector.Add(new XAttribute("Title", anIllustration.Attribute("Title").Value));
                anImageSelector.Add(new XAttribute("CopyRight", anIllustration.Attribute("CopyRight").Value));
                // Only the file name part of FilePath is kept, the same reduction used for
                // glossary and note images.
                anImageSelector.Add(new XAttribute("FileName", new FileInfo(anIllustration.Attribute("FilePath").Value).Name));
                theSelectorDictionary[anImageSelector.Attribute("FileName").Value] = anImageSelector;
            }
        }

        private void AddLocationImageSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            var aDocument = XElement.Load("Data\\Images\\LocationImages.xml");
            foreach (var aLocationImage in aDocument.Elements("LocationImage"))
            {
                var aLocationImageSelector = new XElement("ImageIdentifier");
                aLocationImageSelector.Add(new XAttribute("Title", aLocationImage.Attribute("Title").Value));
                aLocationImageSelector.Add(new XAttribute("CopyRight", "CC-BY-SA"));
                aLocationImageSelector.Add(new XAttribute("FileName", aLocationImage.Attribute("FileName").Value));
                theSelectorDictionary[aLocationImageSelector.Attribute("FileName").Value] = aLocationImageSelector;
            }
        }

        private void AddMedicalRecordImageSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            var aDocument = XElement.Load("Data\\MedicalCases\\Fallbeispiele.xml");
            // Only statements that carry a BildDateiName attribute are images. The attribute
            // supplies the key, and the element's text supplies the title and license.
            foreach (var anImageStatement in aDocument.Descendants("Aussage").Where(aStatement => aStatement.Attribute("BildDateiName") != null))
            {
                //Pattern: "<InlineImage FileName=\"{0}\"/> What I see? (Some Copyright)"
                var aValueParts = anImageStatement.Value.Split(new string[] { " (", ")" }, System.StringSplitOptions.RemoveEmptyEntries);

                var aContent = new XElement("ImageIdentifier");
                aContent.Add(new XAttribute("Title", aValueParts[0]));
                aContent.Add(new XAttribute("CopyRight", aValueParts[1]));
                aContent.Add(new XAttribute("FileName", anImageStatement.Attribute("BildDateiName").Value));
                theSelectorDictionary[aContent.Attribute("FileName").Value] = aContent;
            }
        }

        private void AddNoteImageSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            var aDocument = XElement.Load("Data\\Supplements\\Notes.xml");
            foreach (var anImage in aDocument.Descendants("Image"))
            {
                var anImageSelector = new XElement("ImageIdentifier");
                anImageSelector.Add(new XAttribute("Title", anImage.Attribute("DisplayTitle").Value));
                anImageSelector.Add(new XAttribute("CopyRight", anImage.Attribute("License").Value));
                anImageSelector.Add(new XAttribute("FileName", new FileInfo(anImage.Attribute("Path").Value).Name));
                theSelectorDictionary[anImageSelector.Attribute("FileName").Value] = anImageSelector;
            }
        }

        private void AddPositionImageSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            var aDocument = XElement.Load("Data\\Positions\\Positions.xml");
            // Each Drawing yields two entries, one for the procedure title and one for the derived
            // handout title.
            foreach (var aPosition in aDocument.Descendants("Drawing"))
            {
                AddPositionProcedureImageSelector(theSelectorDictionary, aPosition);
                AddPositionHandoutImageSelector(theSelectorDictionary, aPosition);
            }
        }

        private void AddPositionProcedureImageSelector(Dictionary<string, XElement> theSelectorDictionary, XElement thePosition)
        {
            var aImageSelector = new XElement("ImageIdentifier");
            aImageSelector.Add(new XAttribute("Title", thePosition.Element("Procedure").Element("Title").Value));
            aImageSelector.Add(new XAttribute("CopyRight", "CC-BY-SA"));
            // The file name is the title with every character outside A–Z, a–z, ÄÖÜ, äöü and ß
            // removed. For example, "Praxisanleitung: Stabile Seitenlage herstellen" gives
            // "PraxisanleitungStabileSeitenlageherstellen.png". Digits and spaces are dropped as
            // well.
            aImageSelector.Add(new XAttribute("FileName", $"{Regex.Replace(aImageSelector.Attribute("Title").Value, "[^A-ZÄÖÜa-zäöüß]", "")}.png"));
            theSelectorDictionary[aImageSelector.Attribute("FileName").Value] = aImageSelector;
        }

        private void AddPositionHandoutImageSelector(Dictionary<string, XElement> theSelectorDictionary, XElement thePosition)
        {
            var aImageSelector = new XElement("ImageIdentifier");
            // The handout title rewrites the procedure title. For example, "Praxisanleitung:
            // Stabile Seitenlage herstellen" becomes "Lagerung: Stabile Seitenlage", whose key is
            // then "LagerungStabileSeitenlage.png". A title without these substrings stays
            // unchanged and produces the same key as the procedure entry, which overwrites it.
            aImageSelector.Add(new XAttribute("Title", thePosition.Element("Procedure").Element("Title").Value.Replace("Praxisanleitung: ", "Lagerung: ").Replace(" herstellen", "")));
            aImageSelector.Add(new XAttribute("CopyRight", "CC-BY-SA"));
            aImageSelector.Add(new XAttribute("FileName", $"{Regex.Replace(aImageSelector.Attribute("Title").Value, "[^A-ZÄÖÜa-zäöüß]", "")}.png"));
            theSelectorDictionary[aImageSelector.Attribute("FileName").Value] = aImageSelector;
        }

        private void AddSanTrainingTestImageSelectors(Dictionary<string, XElement> theSelectorDictionary)
        {
            // Only files directly in the folder whose names start with "TestItems--" are read. A
            // missing folder makes GetFiles throw.
            var aTestItemFiles = new DirectoryInfo("Data\\SanTraining\\Examination").GetFiles("TestItems--*.xml", System.IO.SearchOption.TopDirectoryOnly);
            foreach (var aTestItemFile in aTestItemFiles)
            {
                var aTestItemList = XElement.Load(aTestItemFile.FullName);
                // Items without any Image descendant are skipped. For items that have one, only
                // the first Image element is used.
                foreach (var aTestItem in aTestItemList.Elements("TestItem").Where(aItem => aItem.Descendants("Image").Count() > 0))
                {
                    // The answer image is always added. The question image is added only when its
                    // file name differs, so an item using one picture for both yields one entry.
                    AddTestItemImageSelector(theSelectorDictionary, aTestItem, aTestItem.Descendants("Image").First().Attribute("Answer").Value);
                    if (aTestItem.Descendants("Image").First().Attribute("Question").Value != aTestItem.Descendants("Image").First().Attribute("Answer").Value)
                        AddTestItemImageSelector(theSelectorDictionary, aTestItem, aTestItem.Descendants("Image").First().Attribute("Question").Value);
                }
            }

        }

        private void AddTestItemImageSelector(Dictionary<string, XElement> theSelectorDictionary, XElement theTestItem, string theFileName)
        {
            var aImageSelector = new XElement("ImageIdentifier");
            // Question and answer entries from the same item share the title, formed as Category
            // and Id. For example, "Atmung - 7".
            aImageSelector.Add(new XAttribute("Title", $"{theTestItem.Attribute("Category").Value} - {theTestItem.Attribute("Id").Value}"));
            aImageSelector.Add(new XAttribute("CopyRight", "CC-BY-SA"));
            // Unlike the other sources, the caller passes the key in as given, with no directory
            // stripping or extension added.
            aImageSelector.Add(new XAttribute("FileName", theFileName));
            theSelectorDictionary[aImageSelector.Attribute("FileName").Value] = aImageSelector;
        }
    }
}
