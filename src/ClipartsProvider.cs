/*
 * Loads one XML catalogue of cliparts and answers lookups by identifier against its Clipart
 * elements. The first read of Instance creates the single object, and its constructor parses the
 * file at once, so a missing or malformed file surfaces as a GarbeLor on that first access. Both
 * lookups first complete an identifier ending in "::" with a default suffix, then compare it with
 * each element's UniformClipartIdentifier attribute.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace TorneNex.SymeLix
{
    public class ClipartsProvider
    {
        private static ClipartsProvider myInstance = null;
        /// <summary>
        /// Relative path, so it is resolved against the process's current directory.
        /// </summary>
        private static readonly string myDataFilePath = "Data\\Images\\Cliparts.xml";
        private XElement myData = null;


        private ClipartsProvider()
        {
            LoadData();
        }


        public static ClipartsProvider Instance
        {
            get
            {
                if (myInstance == null)
                    myInstance = new ClipartsProvider();

                return myInstance;
            }
        }


        public XElement ClipartsData
        {
            get { return myData; }
        }


        public string ClipartsDataFilePath
        {
            get { return myDataFilePath; }
        }


        public bool IsUniformClipartIdentifier(string theIdentifier)
        {
            // True only when exactly one element matches, so zero or duplicate matches both give
            // false. A Clipart element without the attribute throws NullReferenceException.
            return myData.Descendants("Clipart").Where((XElement aClipart) => (aClipart.Attribute("UniformClipartIdentifier").Value == UpdateUniformClipartIdentifierToDefault(theIdentifier))).Count() == 1;
        }


        public string GetFileNameByUniformClipartIdentifier(string theUniformClipartIdentifier)
        {
            try
            {
                // Single throws on zero or several matches, and the catch wraps that into a
                // GarbeLor that names the identifier as passed in, before completion.
                return myData.Descendants("Clipart").Where((XElement aClipart) => (aClipart.Attribute("UniformClipartIdentifier").Value == UpdateUniformClipartIdentifierToDefault(theUniformClipartIdentifier))).Single().Attribute("FileName").Value;
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get file name by Uniform Clipart Identifier '{0}' failed.", theUniformClipartIdentifier), e);
            }
        }


        private void LoadData()
        {
            try
            {
                myData = XElement.Load(myDataFilePath);
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Load cliparts data file '{0}' failed.", new FileInfo(myDataFilePath)), e);
            }
        }


        /// <summary>
        /// Example: "Patient::" becomes "Patient::rechts". "PositionXYZ::" matches the unanchored
        /// pattern of any three characters before "::" and gets the other suffix. An identifier
        /// ending in "::" that fits neither pattern, or one not ending in "::", is returned
        /// unchanged. A null identifier throws.
        /// </summary>
        private string UpdateUniformClipartIdentifierToDefault(string theUniformClipartIdentifier)
        {
            if (theUniformClipartIdentifier.EndsWith("::"))
            {
                if (theUniformClipartIdentifier.StartsWith("Patient::"))
                    return string.Format("{0}rechts", theUniformClipartIdentifier);
                else if (Regex.IsMatch(theUniformClipartIdentifier, "Position.{3}::"))
                    return string.Format("{0}Sanitätsdienst (San)", theUniformClipartIdentifier);
            }

            return theUniformClipartIdentifier;
        }
    }
}
