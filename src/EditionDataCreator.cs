/*
 * Carries out a release list of XML Item elements against a source and a target root directory.
 * ProcessReleaseList reads each item's Action attribute and sends Copy items to Copy and Create
 * items to Create, which then pick a directory or file handler from the Type attribute. Every
 * handler joins the root with the item's SourcePath or TargetPath and normalizes the result
 * through DirectoryInfo or FileInfo before acting. Failures and cancellation are reported by
 * setting the Cancel flag in the controller's shared worker arguments, not by throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
    /*
     * This functional class provides the functionality to create an editon of an ExaminationStudio.
     */
    public partial class EditionDataCreator : ProgramDataCreator
    {
        
        /* 
         * Create an instance of EditionDataCreator.
         */
        public EditionDataCreator(DataCreationController theController)
            : base (theController) 
        {
        }


        /*
         * Process the edition data. 
         */
        internal void ProcessReleaseList(string theSourceRootDirectoryPath, string theTargetRootDirectoryPath, XElement aReleaseList)
        {
            ProtocolMajorAction(string.Format("- process {0}'D actions", aReleaseList.Elements("Item").Count().ToString()));
            foreach (XElement item in aReleaseList.Elements("Item"))
            {
                // Checked before each item, so a cancellation stops the list between items, and
                // the items already processed stay done.
                if (IsWorkerCancelled)
                    break;
                // Items whose Action is neither Copy nor Create are skipped without a log entry;
                // an item with no Action attribute throws a NullReferenceException from Value.
                if (item.Attribute("Action").Value == "Copy")
                    Copy(item, theSourceRootDirectoryPath, theTargetRootDirectoryPath);
                if (item.Attribute("Action").Value == "Create")
                    Create(item, theTargetRootDirectoryPath);
            }
        }
        

        /* 
         * Create directory or file.
         */
        private void Create(XElement theItem, string theTargetRootDirectoryPath)
        {
            if (theItem.Attribute("Type").Value == "Directory")
                CreateDirectory(theItem, theTargetRootDirectoryPath);
            if (theItem.Attribute("Type").Value == "File")
                CreateFile(theItem, theTargetRootDirectoryPath);
        }


        /* 
         * Create target directory. 
         */
        private void CreateDirectory(XElement theItem, string theTargetRootDirectoryPath)
        {
            // The item's TargetPath is joined to the root with a backslash and FullName normalizes
            // it, e.g. root C:\Out and TargetPath Data\Img give C:\Out\Data\Img.
            string aTargetDirectoryPath 
                = new DirectoryInfo(string.Format("{0}\\{1}",
                    theTargetRootDirectoryPath, 
                    theItem.Attribute("TargetPath").Value)).FullName;
        
            ProtocolMajorAction(string.Format("- create directory '{0}'", aTargetDirectoryPath));
            CreateDirectory(aTargetDirectoryPath);
        }


        /* 
         * Create empty target file. 
         */
        private void CreateFile(XElement theItem, string theTargetRootDirectoryPath)
        {
            FileInfo aTargetFileInfo 
                = new FileInfo(string.Format("{0}\\{1}",
                    theTargetRootDirectoryPath, 
                    theItem.Attribute("TargetPath").Value));
            String resultText = "done";

            ProtocolMajorAction(string.Format("- create file '{0}'", aTargetFileInfo.FullName));
            try
            {
                // The parent directory is created first because File.WriteAllText does not create
                // missing directories.
                if (!aTargetFileInfo.Directory.Exists)
                    CreateDirectory(aTargetFileInfo.Directory.FullName);
                // Writing an empty string creates the file, or truncates an existing one to zero
                // length.
                File.WriteAllText(aTargetFileInfo.FullName, string.Empty);
            }
            catch (Exception exception)
            {
                resultText = $"failed ({exception.Message})";
                // The error is logged below and not rethrown; setting Cancel marks the whole run
                // as failed for the caller.
                Controller.WorkerEventArguments.Cancel = true;
            }

            ProtocolNormalAction($"- create file '{aTargetFileInfo.FullName}': {resultText}");
        }
    
      
        /* 
         * Copy source to target directory. 
         */
        private void Copy(XElement theItem, string theSourceRootDirectoryPath, string theTargetRootDirectoryPath)
        {
            if (theItem.Attribute("Type").Value == "Directory")
                CopyDirectory(theItem, theSourceRootDirectoryPath, theTargetRootDirectoryPath);
            
            if (theItem.Attribute("Type").Value == "File")
                CopyFile(theItem, theSourceRootDirectoryPath, theTargetRootDirectoryPath);
        }
        
       
        /* 
         * Copy source to target directory. 
         */
        private void CopyDirectory(XElement theItem, string theSourceRootDirectoryPath, string theTargetRootDirectoryPath)
        {
            string aSourceDirectoryPath
                = new DirectoryInfo(string.Format("{0}\\{1}",
                    theSourceRootDirectoryPath,
                    theItem.Attribute("SourcePath").Value)).FullName;

            string aTargetDirectoryPath
                = new DirectoryInfo(string.Format("{0}\\{1}",
                    theTargetRootDirectoryPath,
                    theItem.Attribute("TargetPath").Value)).FullName;

            ProtocolMajorAction(string.Format("- copy directory '{0}' to '{1}'", aSourceDirectoryPath, aTargetDirectoryPath));

            // Sorting the paths gives a fixed copy order; whether subdirectories are searched
            // comes from GetSearchOption for this item.
            foreach (String aSourceFilePath in Directory.GetFiles(aSourceDirectoryPath, "*", GetSearchOption(theItem)).OrderBy((aPath) => aPath))
            {
                // Polls the background worker between files, so a cancel request stops the copy
                // after the current file and also sets Cancel for the caller.
                if (Controller.Worker.CancellationPending)
                {
                    Controller.WorkerEventArguments.Cancel = true;
                    break;
                }
                CopyFile(aSourceFilePath,
                    GetTargetFilePath(aSourceFilePath, aSourceDirectoryPath, aTargetDirectoryPath));
            }
        }


        /* 
         * Get file path of target file that is related to source file path. 
         */
        private string GetTargetFilePath(string theSourceFilePath, string theSourceRootDirectoryPath, string theTargetRootDirectoryPath)
        {
            // Maps a source file into the target tree by swapping the root: source root
            // C:\Src\Docs, target root C:\Out\Docs and file C:\Src\Docs\a\b.txt give
            // C:\Out\Docs\a\b.txt. CopyDirectory normalizes both roots with FullName, so they have
            // the same form as the paths Directory.GetFiles returns.
            return theSourceFilePath.Replace(theSourceRootDirectoryPath, theTargetRootDirectoryPath);
        }


        /* 
         * Copy source to target file. 
         */
        private void CopyFile(XElement theItem, string theSourceRootDirectoryPath, string theTargetRootDirectoryPath)
        {
            // Both paths are resolved the same way as in CopyDirectory, and the actual copy is
            // left to the two-string CopyFile overload.
            string aSourceFilePath
                = new FileInfo(string.Format("{0}\\{1}",
                    theSourceRootDirectoryPath,
                    theItem.Attribute("SourcePath").Value)).FullName;

            string aTargetFilePath
                = new FileInfo(string.Format("{0}\\{1}",
                    theTargetRootDirectoryPath,
                    theItem.Attribute("TargetPath").Value)).FullName;

            CopyFile(aSourceFilePath, aTargetFilePath);
        }
    }
}
