/*
 * Holds the stress factor catalogue loaded from Data\StressFactors\StressFactors.xml under the
 * application root, and creates the single instance on first access to Instance. After each load,
 * the root gets an IconsDirectoryPath attribute. Lookups by title, position or class run over the
 * loaded tree, and most wrap any failure in a GarbeLor whose message names the searched value. The
 * data page path copies a factor, prepends ImagesRootDirectoryPath, turns the copy into XAML text
 * through DocumentTransformer and parses that text back into an element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Supplies stress factors.
    /// </summary>
    class StressFactorsProvider
    {
        public static StressFactorsProvider Instance
        {
            get
            {
                if (myInstance == null)
                    myInstance = new StressFactorsProvider();

                return myInstance;
            }
        }

        public XElement StressFactorsData
        {
            get
            {
                return myData;
            }
        }

        /// <summary>
        /// The query is lazy and reads myData only when enumerated, so enumerating after ReloadData
        /// sees the new file; a StressFactor without a Title yields a null entry.
        /// </summary>
        public IEnumerable<XAttribute> StressFactorTitles
        {
            get
            {
                return myData.Elements("StressFactor").Select(aStressFactor => aStressFactor.Attribute("Title"));
            }
        }

        /// <summary>
        /// Replaces myData with a new tree; elements handed out earlier still belong to the old
        /// one.
        /// </summary>
        public void ReloadData()
        {
            LoadData();
        }

        /// <summary>
        /// Returns the element inside the loaded tree itself, so changes made by callers alter the
        /// catalogue. Single makes both a missing and a duplicated title fail, and every
        /// StressFactor needs a Title attribute.
        /// </summary>
        public XElement GetStressFactor(string theStressFactorTitle)
        {
            XElement aStressFactorElement;

            try
            {
                aStressFactorElement = myData.Elements("StressFactor").Where(aStressFactor => aStressFactor.Attribute("Title").Value == theStressFactorTitle).Single();
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get stress factor by title '{0}' failed.", theStressFactorTitle), e);
            }

            return aStressFactorElement;
        }

        /// <summary>
        /// Returns null for null input and also when none of the given titles belongs to a
        /// MultipleEmergency factor. Otherwise it returns the matching titles in input order, with
        /// duplicates kept; for example, ["A","B","A"] with only "A" of class MultipleEmergency
        /// gives ["A","A"].
        /// </summary>
        public string[] FilterMultipleEmergencyStressFactorsFromStressFactorList(string[] theStressFactorTitles)
        {
            try
            {
                if (theStressFactorTitles == null)
                    return null;

                return GetRequiredMultipleEmergencyStressFactorTitles(theStressFactorTitles);
            }
            catch (Exception e)
            {
                throw new GarbeLor("Get multiple emergency stress factor from stress factor title list failed.", e);
            }
        }

        public bool IsStressFactorTitleApplicable(string theStressFactorTitle)
        {
            bool aIsApplicable;

            try
            {
                // True when at least one StressFactor has the title, so a duplicated title still
                // counts here, unlike in GetStressFactor.
                aIsApplicable = myData.Elements("StressFactor").Where(aStressFactor => aStressFactor.Attribute("Title").Value == theStressFactorTitle).Count() == 0 ? false : true;
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Is Stress Factor Title of title '{0}' failed.", theStressFactorTitle), e);
            }

            return aIsApplicable;
        }

        public XElement GetStressFactorDataPageXamlElement(string theStressFactorTitle)
        {
            return GetStressFactorXamlElement(GetExtendedStressFactor(theStressFactorTitle));
        }

        public string GetStressFactorGroupDisplayText(string theClassId)
        {
            // Maps the seven class ids to display text; the match is exact and case-sensitive.
            switch (theClassId)
            {
                case "Announcement": return "Meldung";
                case "Bystander": return "Mimen";
                case "Equipment": return "Ausrüstung";
                case "Location": return "Notfallort";
                case "MultipleEmergency": return "Verletzung/Erkrankung/Vergiftung";
                case "Patient": return "Patient";
                case "Weather": return "Wetter";
            }

            throw new ArgumentOutOfRangeException(string.Format("Get stress factor group display text from stress factor class id '{0}' failed.", theClassId));
        }

        public bool IsStressFactorPosition(string thePositionTitle)
        {
            bool aIsPosition;

            try
            {
                // Position elements are searched at any depth, and each needs a Title child.
                aIsPosition = myData.Descendants("Position").Where(aPosition => aPosition.Element("Title").Value == thePositionTitle).Count() > 0;
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get stress factor position id by title '{0}' failed.", thePositionTitle), e);
            }

            return aIsPosition;
        }

        public string GetPositionIdByTitle(string thePositionTitle)
        {
            string aPositionId;

            try
            {
                // Needs exactly one Position with the title, and that Position needs an Id child.
                aPositionId = myData.Descendants("Position").Where(aPosition => aPosition.Element("Title").Value == thePositionTitle).Single().Element("Id").Value;
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get stress factor position id by title '{0}' failed.", thePositionTitle), e);
            }

            return aPositionId;
        }

        /// <summary>
        /// myDataFilePath is already set here because field initializers run before the constructor
        /// body.
        /// </summary>
        private StressFactorsProvider()
        {
            LoadData();
        }

        /// <summary>
        /// Loads the StressFactors.xml.
        /// </summary>
        private void LoadData()
        {
            try
            {
                myData = XElement.Load(myDataFilePath);
                // The attribute is added after every load, including reloads, since each load
                // builds a fresh tree from the file.
                myData.Add(new XAttribute("IconsDirectoryPath", PathProvider.Instance.IconsDirectoryPath));
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Load Stress Factors data file '{0}' failed.", myDataFilePath), e);
            }
        }

        /// <summary>
        /// Returns the new XAML stress factor node for the given stress factor data.
        /// </summary>
        private XElement GetStressFactorXamlElement(XElement theStressFactorData)
        {
            return XElement.Parse(DocumentTransformer.GetStressFactorXamlStringWriter(theStressFactorData).ToString());
        }

        private XElement GetExtendedStressFactor(string theStressFactorTitle)
        {
            try
            {
                // The XElement copy constructor keeps the added ImagesRootDirectoryPath out of the
                // loaded catalogue; AddFirst places it before the factor's other children.
                var anExtendedStressFactor = new XElement(GetStressFactor(theStressFactorTitle));
                AddImagesRootDirectoryPath(anExtendedStressFactor);
                return anExtendedStressFactor;
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get extended stress factor by title '{0}' failed.", theStressFactorTitle), e);
            }
        }

        private void AddImagesRootDirectoryPath(XElement theStressFactor)
        {
            theStressFactor.AddFirst(new XElement("ImagesRootDirectoryPath", PathProvider.Instance.ImagesRootDirectoryPath));
        }

        private string[] GetRequiredMultipleEmergencyStressFactorTitles(string[] theStressFactorTitles)
        {
            IList<string> aRequiredStressFactors = new List<string>();

            // Every StressFactor needs a Class child, and each MultipleEmergency factor needs
            // Priority and Title attributes, or the query throws.
            IList<string> aPriorityOrderedMultipleEmergencyStressFactorTitles = myData.Elements("StressFactor")
                .Where(aStressFactor => aStressFactor.Element("Class").Value == "MultipleEmergency")
                .OrderBy(aStressFactor => aStressFactor.Attribute("Priority").Value)
                .Select(aStressFactor => aStressFactor.Attribute("Title").Value).ToList();

            foreach (string aStressFactorTitle in theStressFactorTitles)
            {
                if (aPriorityOrderedMultipleEmergencyStressFactorTitles.Contains(aStressFactorTitle))
                    aRequiredStressFactors.Add(aStressFactorTitle);
            }

            return aRequiredStressFactors.Count > 0 ? aRequiredStressFactors.ToArray() : null;
        }

        /// <summary>
        /// Created by the Instance getter on first access.
        /// </summary>
        private static StressFactorsProvider myInstance;
        private XElement myData = null;

        private readonly string myDataFilePath = string.Format(@"{0}\Data\StressFactors\StressFactors.xml", PathProvider.Instance.ApplicationRootDirectoryPath);
    }
}
