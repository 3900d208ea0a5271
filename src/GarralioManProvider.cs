/*
 * Loads the GarralioMan XML file once, when Instance is first read, and answers queries on it. The
 * list properties build a new ObservableCollection on every get, either from the file's Regions,
 * Parts and Organs sections or from PositionProvider and SupplementProvider. Lookups by class and
 * title pass the given title through BodyItemTitleConverter.ConvertBack before comparing it with
 * the stored Titel attribute, so they take the converted titles that BodyParts and BodyOrgans
 * return. The color methods map a defect category to fixed hex strings.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Xml.Schema;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Lazy singleton over GarralioMan.xml. The lazy creation is not guarded by a lock.
    /// </summary>
    internal class GarralioManProvider
    {
        #region Singleton-Attributes
        private static GarralioManProvider myInstance;
        private XElement myData = null;
        /// <summary>
        /// Field initializers run before the constructor body, so the path is already built when
        /// LoadData reads it.
        /// </summary>
        private readonly string myDataFilePath = String.Format(@"{0}\Data\GarralioMan\GarralioMan.xml", PathProvider.Instance.ApplicationRootDirectoryPath);
        #endregion

        #region singleton
        private GarralioManProvider()
        {
            // If loading throws, the constructor fails before myInstance is assigned, so the next
            // Instance access tries to load again.
            LoadData();
        }

        public static GarralioManProvider Instance
        {
            get
            {
                if (myInstance == null) myInstance = new GarralioManProvider();
                return myInstance;
            }
        }
        #endregion

        #region Read-Only Property
        public ObservableCollection<string> BodyRegions
        {
            get
            {
                ObservableCollection<string> aCollection = new ObservableCollection<string>();
                // Regions are sorted and returned by their raw Titel, without the conversion that
                // parts and organs go through.
                IEnumerable<string> aList = myData.Element("Regions").Descendants("Region").OrderBy(aRegion => aRegion.Attribute("Titel").Value).Select(aRegion => aRegion.Attribute("Titel").Value);

                foreach (string aItem in aList)
                {
                    aCollection.Add(aItem);
                }
                return aCollection;
            }
        } 

        public ObservableCollection<string> BodyParts
        {
            get
            {
                ObservableCollection<string> aCollection = new ObservableCollection<string>();
                // Sorting uses the converted title, so the order matches what is displayed, not
                // the stored value.
                IEnumerable<string> aList = myData.Element("Parts").Descendants("Part").OrderBy(aPart => BodyItemTitleConverter.Convert(aPart.Attribute("Titel").Value)).Select(aPart => BodyItemTitleConverter.Convert(aPart.Attribute("Titel").Value));

                foreach (string aItem in aList)
                {
                    aCollection.Add(aItem);
                }
                return aCollection;
            }
        }

        public ObservableCollection<string> BodyOrgans
        {
            get
            {
                ObservableCollection<string> aCollection = new ObservableCollection<string>();
                IEnumerable<string> aList = myData.Element("Organs").Descendants("Organ").OrderBy(aOrgan => BodyItemTitleConverter.Convert(aOrgan.Attribute("Titel").Value)).Select(aPart => BodyItemTitleConverter.Convert(aPart.Attribute("Titel").Value));

                foreach (string aItem in aList)
                {
                    aCollection.Add(aItem);
                }
                return aCollection;
            }
        }

        public ObservableCollection<string> Fractures
        {
            get
            {
                ObservableCollection<string> aCollection = new ObservableCollection<string>();

                // Fracture titles come from SupplementProvider and are sorted by value here.
                foreach (XAttribute aItem in SupplementProvider.Instance.FractureTitles.OrderBy(aItem => aItem.Value))
                {
                    aCollection.Add(aItem.Value);
                }
                return aCollection;
            }
        }

        public ObservableCollection<XElement> Positions
        {
            get
            {
                ObservableCollection<XElement> aCollection = new ObservableCollection<XElement>();

                // Each title is wrapped in a new, detached Position element, in the order
                // PositionTitles yields them.
                foreach (XAttribute aTitle in PositionProvider.Instance.PositionTitles)
                {
                    XElement aPosition = new XElement("Position");

                    aPosition.Add(new XAttribute("DisplayTitle", aTitle.Value));
                    aCollection.Add(aPosition);
                }
                return aCollection;
            }
        }

        public ObservableCollection<XElement> PositionDiagnoses
        {
            get
            {
                ObservableCollection<XElement> aCollection = new ObservableCollection<XElement>();

                foreach (XAttribute aDiagnose in PositionProvider.Instance.PositionDiagnoses)
                {
                    XElement aPosition = new XElement("Position");

                    aPosition.Add(new XAttribute("DisplayTitle", aDiagnose.Value));
                    // BodyRegion and SortId are read from the element that owns the diagnosis
                    // attribute; that element needs both attributes, or reading Value throws.
                    aPosition.Add(new XAttribute("BodyRegion", aDiagnose.Parent.Attribute("BodyRegion").Value));
                    aPosition.Add(new XAttribute("SortId", aDiagnose.Parent.Attribute("SortId").Value));
                    aCollection.Add(aPosition);
                }
                return aCollection;
            }
        }
        #endregion

        #region public methods
        public XElement GetBody()
        {
            // The literal goes through ConvertBack like any other title before it is matched
            // against Titel.
            return GetArtefact("Region", "allgemein");
        }

        public XElement GetArtefact(string theClass, string theTitle) {
            // Every descendant named theClass is searched, not only one section; First throws
            // InvalidOperationException when no title matches.
            return myData.Descendants(theClass).Where(aElement => ((string)aElement.Attribute("Titel")).Equals(BodyItemTitleConverter.ConvertBack(theTitle))).First();
        }

        public XElement[] GetArtefacts(string theClass, IList theTitles)
        {
            XElement[] anArtefacts = new XElement[theTitles.Count];

            for (short ii= 0; ii < theTitles.Count; ii++) {
                // The lambda captures ii, but First runs it within the same iteration, so each
                // lookup sees its own index. Any unmatched title throws, so no partly filled array
                // is returned.
                anArtefacts[ii] = myData.Descendants(theClass).Where(aElement => ((string)aElement.Attribute("Titel")).Equals(BodyItemTitleConverter.ConvertBack((string)theTitles[ii]))).First();
            }
            return anArtefacts;
        }
          
        public IList GetMarkers(XElement theArtefact)
        {
            // System.Drawing.Point is spelled out because System.Windows also defines a Point
            // type.
            IList aList = new List<System.Drawing.Point>();

            // Point and Center markers are collected together in document order.
            IEnumerable<XElement> aEnumerable = theArtefact.Descendants().Where(aElement => aElement.Name.ToString() == "Point" || aElement.Name.ToString() == "Center");

            foreach (XElement aElement in aEnumerable)
            {
                // Coordinates are parsed as double under the invariant culture and truncated toward
                // zero, so 3.9 becomes 3.
                aList.Add(new System.Drawing.Point((int)double.Parse(aElement.Attribute("X").Value, System.Globalization.CultureInfo.InvariantCulture), (int)double.Parse(aElement.Attribute("Y").Value, System.Globalization.CultureInfo.InvariantCulture)));
            }
            return aList;
        }

        public string GetDefectColor(string theDefect)
        {
            // Any other value, including null, falls to the default color.
            switch (theDefect)
            {
                case "Verletzung": return "#FF0000";
                case "Erkrankung": return "#9ACD32";
                case "Vergiftung": return "#87CEEB";
                default: return "#FFA500";
            }
        }

        public string GetDefectAreaColor(string theDefect)
        {
            switch (theDefect)
            {
                // These lighter shades pair with the categories in GetDefectColor.
                case "Verletzung": return "#FFA0A0";
                case "Erkrankung": return "#35FF75";
                case "Vergiftung": return "#B0E0E6";
                default: return "#FFE4C4";
            }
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
                // Any load or parse failure is rethrown as GarbeLor with the file path, keeping
                // the original as inner exception.
                throw new GarbeLor(String.Format("Load GarraLio-Man data file '{0}' failed.", myDataFilePath), aException);
            }
        }
        #endregion
    }
}
