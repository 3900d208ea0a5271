/*
 * Gives product data creators shared file helpers: CreateDirectory builds a directory with its
 * missing parents, CopyFile copies one file and creates the target directory first, and
 * GetSearchOption reads a search depth from an XML item's Option attribute. The directory and copy
 * helpers catch their own exceptions and write one protocol line per action. On failure they set
 * the controller's shared Cancel flag instead of throwing, so callers must check that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class ProgramDataCreator: ProductDataCreator
    {
        #region Constructur

        /// <summary>
        /// Being private, it leaves the controller constructor as the only way to build one.
        /// </summary>
        private ProgramDataCreator()
        {
        }

        public ProgramDataCreator(DataCreationController theController)
            : base(theController)
        {
        }

        #endregion Constructur

        #region Methods

        /// <summary>
        /// Recurses up to the first existing ancestor, so each missing level is created and
        /// reported on its own line; e.g. for C:\A\B with only C:\ present, 'C:\A' gets its 'done'
        /// line before 'C:\A\B' does.
        /// </summary>
        protected void CreateDirectory(string theDirectoryPath)
        {
            String resultText = null;

            System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(theDirectoryPath);

            try
            {
                if (directoryInfo.Exists)
                {
                    // An existing directory returns here without writing a protocol line.
                    return;
                }

                // Does the parent exists?
                if (!directoryInfo.Parent.Exists) 
                    CreateDirectory(directoryInfo.Parent.FullName);

                System.IO.Directory.CreateDirectory(theDirectoryPath);
                resultText = "done";
            }
            catch (Exception exception)
            {
                resultText = $"failed ({exception.Message})";
                Controller.WorkerEventArguments.Cancel = true;
            }

            ProtocolNormalAction($"- create directory '{theDirectoryPath}': {resultText}");
        }
        protected void CopyFile(string theSourceFilePath, string theTargetFilePath)
        {
            String resultText = null;
            String overwriteText = null;

            try
            {
                System.IO.FileInfo sourceFileInfo = new System.IO.FileInfo(theSourceFilePath);
                System.IO.FileInfo targetFileInfo = new System.IO.FileInfo(theTargetFilePath);

                // A missing source lands in the catch before overwriteText is set, so its line
                // carries no 'to' and ends with 'failed (...)'.
                if (!sourceFileInfo.Exists)
                    throw new ArgumentOutOfRangeException($"Source file '{theSourceFilePath}' does not exists.");

                if (!targetFileInfo.Directory.Exists)
                    CreateDirectory(targetFileInfo.Directory.FullName);

                // Decided before copying, because after CopyTo the target always exists.
                overwriteText = targetFileInfo.Exists ? "by overwriting" : "to";
                sourceFileInfo.CopyTo(theTargetFilePath, true);
                resultText = "";
            }
            catch (Exception exception)
            {
                resultText = $" failed ({exception.Message})";
                Controller.WorkerEventArguments.Cancel = true;
            }

            ProtocolNormalAction($"- copy file '{theSourceFilePath}' {overwriteText} '{theTargetFilePath}'{resultText}");
        }

        protected System.IO.SearchOption GetSearchOption(XElement theItem)
        {
            // A missing Option, or any value other than exactly 'TopDirectoryOnly' (case matters),
            // yields AllDirectories.
            if (theItem.Attribute("Option") == null)
            {
                return System.IO.SearchOption.AllDirectories;
            }

            if (theItem.Attribute("Option").Value == "TopDirectoryOnly")
            {
                return System.IO.SearchOption.TopDirectoryOnly;
            }

            return System.IO.SearchOption.AllDirectories;
        }

        #endregion Methods
    }
}
