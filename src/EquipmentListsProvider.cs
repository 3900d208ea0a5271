/*
 * Lazily creates one shared instance that loads an XML file of equipment lists, wrapping any load
 * failure in GarbeLor. Callers read the List elements sorted by their IndexTitle attribute and
 * turn a list file name into the relative path of its text file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class EquipmentListsProvider
    {
        #region SINGLETON

        private static EquipmentListsProvider myInstance;

        private EquipmentListsProvider()
        {
            LoadData();
        }

        /// <summary>
        /// Instanz der Klasse
        /// </summary>
        public static EquipmentListsProvider Instance
        {
            get
            {
                // If the constructor throws, myInstance stays null, so the next access tries
                // loading again.
                if (myInstance == null)
                {
                    myInstance = new EquipmentListsProvider();
                }
                return myInstance;
            }
        }

        #endregion

        #region ATTRIBUTE

        private XElement myListsData = null;

        #endregion

        /// <summary>
        /// Return structur to equipment lists
        /// </summary>
        public IEnumerable<XElement> EquipmentLists
        {
            get
            {
                // The sort runs lazily when the result is enumerated, so a List element without
                // IndexTitle throws at that point, not here.
                return myListsData.Elements("List").OrderBy(aList => aList.Attribute("IndexTitle").Value);
            }
        }

        /// <summary>
        /// Gibt den Dateipfad der Ausrüstungsliste zurück
        /// </summary>
        /// <param name="theListFile">Name der Listendatei</param>
        public string GetEquipmentListFilePath(string theListFile)
        {
            // The name gets ".xhtml" appended without any check that the file exists, e.g. "Kit"
            // gives Data\Equipment\Text\Kit.xhtml.
            return string.Format(@"Data\Equipment\Text\{0}.xhtml", theListFile);
        }

        #region LOAD METHOD

        private void LoadData()
        {
            try
            {
                // The relative path resolves against the process's current working directory.
                myListsData = XElement.Load(@"Data\Equipment\EquipmentLists.xml");
            }
            catch (Exception anException)
            {
                throw new GarbeLor("Load Equipment Lists data file failed.", anException);
            }
        }

        #endregion

    }
}
