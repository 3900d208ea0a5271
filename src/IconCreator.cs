/*
 * Generates PNG icons in six square sizes, from template images or from a given bitmap, and
 * records each one in an XML icon register. OpenRegister loads the register file, keeps one family
 * element in myRegister and empties it; each created icon adds an Icon element there, and
 * CloseRegister writes the whole document back. CreateTemplateBasedIconFiles runs this open,
 * create and close sequence itself, while CreatePlaceholderIconFiles relies on its caller to open
 * and close the register. Errors are wrapped in GarbeLor and thrown, so a failing template stops
 * the run before the register is saved.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    /*
     * This functional class provides the functionality to create icon files based on template images.
     */
    public class IconCreator : ProductDataCreator
    {
        /// <summary>
        /// The family element of the loaded register, whose parent is the document root; it stays
        /// null until OpenRegister succeeds, and AddToRegister and CloseRegister need it set.
        /// </summary>
        private XElement myRegister = null;

        /*
         * Create an instance of IconCreator.
         */
        public IconCreator(DataCreationController theController) : base(theController) { }

                
        /* 
         * Create icon files for templates found in source directory.
         */
        public void CreateTemplateBasedIconFiles(string theIconClassName)
        {
            // Only files named after the icon class followed by a hyphen are used, e.g. class
            // Arrow matches Arrow-Left.png; the directory is resolved against the current working
            // directory.
            string[] aTemplateFiles
                = Directory.GetFiles(@"..\..\Sf-Pictures\Icons\Templates", string.Format("{0}-*.png", theIconClassName),
                    SearchOption.TopDirectoryOnly);
            
            ProtocolMajorAction(string.Format("- create '{0}' icon files based on {1}'D template files found in directory '{2}'",
                        theIconClassName,
                        aTemplateFiles.Length.ToString(),
                        new DirectoryInfo(@"..\..\Sf-Pictures\Icons\Templates").FullName));

            // The register must be opened before the loop because every size adds an entry to
            // myRegister; if a template throws, CloseRegister is not reached and the register file
            // is not rewritten.
            OpenRegister(theIconClassName);
            foreach (string aTemplateFile in aTemplateFiles)
                Create(new FileInfo(aTemplateFile));
            CloseRegister();
        }

        
        /// <summary>
        /// Creates the six icon sizes for an existing bitmap under the given id. The register is
        /// not opened here, so OpenRegister must have been called first or adding the entries
        /// fails; the bitmap stays with the caller and is not disposed.
        /// </summary>
        public void CreatePlaceholderIconFiles(Bitmap theSourceBitmap, string theTargetId)
        {
            Create(theSourceBitmap, theTargetId);
        }

        /* 
	    * Open register.
	    */
        public void OpenRegister(string theIconFamily)
        {
            try
            {
                ProtocolMajorAction(string.Format("- open icon register to update icon family '{0}'", theIconFamily));
                XElement aRegister = XElement.Load(@"Data\Images\Icons.xml");
                // The root's Version attribute is set to the current local date; a missing Version
                // attribute throws here and is wrapped below.
                aRegister.Attribute("Version").Value = DateTime.Now.ToString("yyyy-MM-dd");
                myRegister = aRegister.Element(theIconFamily);
                // RemoveAll drops the family's existing entries and attributes, so the family is
                // rebuilt from scratch; a family name with no matching child element leaves
                // myRegister null and fails here.
                myRegister.RemoveAll();
            }
            catch (Exception anException)
            {
                throw new GarbeLor(string.Format("Open icon register to update family '{0}' failed.", theIconFamily), anException);
            }
        }


        /* 
	     * Save register.
	     */
        public void CloseRegister()
        {
            try
            {
                ProtocolMajorAction("- close icon register after update");
                // Saving the parent writes the entire register, including untouched families, back
                // over the file it was loaded from.
                myRegister.Parent.Save(@"Data\Images\Icons.xml");
            }
            catch (Exception anException)
            {
                throw new GarbeLor(@"Close icon register after update failed.", anException);
            }
        }
            

        /* 
         * Get icons of different size from an icon template file and Save the icon files.
         */
        private void Create(FileInfo theTemplateFileInfo)
        {
            Bitmap anIconTemplateBitmap = null;
            string anIconId = null;
            
            try
            {
                ProtocolNormalAction(string.Format("- get icon template bitmap based on template file '{0}'", theTemplateFileInfo.FullName));
                anIconTemplateBitmap = IconFactory.GetBitmap(theTemplateFileInfo.FullName);
                // The template file name without extension becomes the icon id, e.g.
                // Arrow-Left.png gives Arrow-Left.
                anIconId = Path.GetFileNameWithoutExtension(theTemplateFileInfo.FullName);
            
                CreateResizedIcon(anIconTemplateBitmap, 16, anIconId);
                CreateResizedIcon(anIconTemplateBitmap, 32, anIconId);
                CreateResizedIcon(anIconTemplateBitmap, 48, anIconId);
                CreateResizedIcon(anIconTemplateBitmap, 64, anIconId);
                CreateResizedIcon(anIconTemplateBitmap, 96, anIconId);
                CreateResizedIcon(anIconTemplateBitmap, 128, anIconId);
            }
            catch (Exception anException)
            {
                throw new GarbeLor(string.Format("Create ValleVan icon files based on template '{0}' failed.", theTemplateFileInfo.FullName), anException);
            }
            finally
            {
                // The template bitmap is created in this method, so it is disposed here, also when
                // a size fails.
                if (anIconTemplateBitmap != null)
                    anIconTemplateBitmap.Dispose();
            }
        }


        /* 
         * Get icons of different size from a source bitmap and Save the icon files.
         */
        private void Create(Bitmap theSourceBitmap, string theTargetId)
        {
            try
            {
                CreateResizedIcon(theSourceBitmap, 16, theTargetId);
                CreateResizedIcon(theSourceBitmap, 32, theTargetId);
                CreateResizedIcon(theSourceBitmap, 48, theTargetId);
                CreateResizedIcon(theSourceBitmap, 64, theTargetId);
                CreateResizedIcon(theSourceBitmap, 96, theTargetId);
                CreateResizedIcon(theSourceBitmap, 128, theTargetId);
            }
            catch (Exception anException)
            {
                throw new GarbeLor(string.Format("Create ValleVan icon files with id '{0}' based on placeholder bitmap failed.", theTargetId), anException);
            }
        }


        /*
         * Save an icon file that is based on the source bitmap.    
         */
        private void CreateResizedIcon(Bitmap theSourceBitmap, int theTargetIconSize, string theIconId)
        {
            Bitmap aResizedBitmap = null;
            string aResizedIconFilePath = null;

            try
            {
                ProtocolNormalAction(string.Format("- create {0}'D pixel x {1}'D pixel icon", theTargetIconSize, theTargetIconSize));
                aResizedBitmap = IconFactory.ResizeBitmap(theSourceBitmap, theTargetIconSize, theTargetIconSize);
                aResizedIconFilePath = CreateIconFilePath(theTargetIconSize, theIconId);
                // The register entry is added before the file is saved, so a failed save still
                // leaves the entry in the in-memory register.
                AddIconToRegister(theTargetIconSize, theIconId, aResizedIconFilePath);
                ProtocolNormalAction(string.Format("- save icon file '{0}'", aResizedIconFilePath));
                IconFactory.SaveBitmap(aResizedBitmap, aResizedIconFilePath);
            }
            catch (Exception e)
            {
                // A failed size is logged and passed on, so the remaining sizes do not run.
                ProtocolNormalAction(string.Format("- create resized icon files with id '{0}' based on placeholder bitmap failed ({1})", theIconId, e.Message));
                throw;
            }
            finally
            {
                if (aResizedBitmap != null)
                    aResizedBitmap.Dispose();
            }
        }


        /*
         * Add an icon element related to the registered icon to the icon register.
         */
        private void AddIconToRegister(int theTargetIconSize, string theIconId, string theFilePath)
        {
            // Sizes are zero-padded to three digits: id Arrow-Left at 16 pixels gives the title
            // Arrow-Left 016x016 pixel and the identifier Icon::Arrow-Left::016x016.
            string aTitle = string.Format("{0} {1}x{1} pixel", theIconId, theTargetIconSize.ToString("000"));
            string anUif = string.Format("Icon::{0}::{1}x{1}", theIconId, theTargetIconSize.ToString("000"));
            string aFileName = Path.GetFileName(theFilePath);
            AddToRegister(aTitle, anUif, aFileName);
        }


        /* 
         * Add an icon element to the icon register.
         */
        private void AddToRegister(string theTitle, string theIdentifier, string theFileName)
        {
            try
            {
                myRegister.Add(new XElement("Icon",
                     new XAttribute("Title", theTitle),
                     new XAttribute("UniformIconIdentifier", theIdentifier),
                     new XAttribute("FileName", theFileName)));
            }
            catch (Exception anException)
            {
                throw new GarbeLor(String.Format("Add icon with identifier '{0}' to icon register failed.", theIdentifier), anException);
            }
        }
        


        /*
         * Get file path of the icon file.
         */
        private string CreateIconFilePath(int theTargetIconSize, string theIconId)
        {
            // Uses the same padding as the register entry, so size 16 of Arrow-Left is written as
            // Arrow-Left--016x016.png and matches its FileName attribute; GetFullPath resolves the
            // relative directory against the current directory.
            return Path.GetFullPath(string.Format(@"..\..\Sf-Images\Data\Icons\Images\{0}--{1}x{1}.png", theIconId, theTargetIconSize.ToString("000")));
        }
    }
}
