/*
 * Prepares the deployment target before product data is created: it logs the request, creates the
 * target root directory and then checks that both the source and the target root exist. Each step
 * reports failure only through Controller.WorkerEventArguments.Cancel, and each later step runs
 * only while that flag is still false. Create returns the inverse of the flag, so a Cancel already
 * set before the call also makes it return false.
 */
using System;
using System.IO;

namespace TorneNex.SymeLix
{
    /*
     * This functional class provides the functionality to create the program environment
     * an application of the ValleVan-Client.
     */
    public class EnvironmentCreator : ProgramDataCreator
    {
        
        /* 
         * Create an instance of EnvironmentCreator.
         */
        public EnvironmentCreator(DataCreationController theController)
            : base (theController) {}


        /*
         * Create environment data. 
         */
        public bool Create(string theSourceRootDirectoryPath, string theTargetRootDirectoryPath)
        {
            ProtocolTaskStart("Create Environment");
            CreateTaskArtefacts(theSourceRootDirectoryPath, theTargetRootDirectoryPath);
            ProtocolTaskStop("Create Environment");

            return ! Controller.WorkerEventArguments.Cancel;
        } 
        
        
        /*
         * Create the artefacts related to the application deployment directory structure.
         */
        private void CreateTaskArtefacts(string theSourceRootDirectoryPath, string theTargetRootDirectoryPath)
        {
            try
            {
                // Dump runs unconditionally, so the request is logged even when a later step
                // fails.
                Dump(theSourceRootDirectoryPath, theTargetRootDirectoryPath);
                if (! Controller.WorkerEventArguments.Cancel)
                    Create(theTargetRootDirectoryPath);
                if (! Controller.WorkerEventArguments.Cancel)
                    Check(theSourceRootDirectoryPath, theTargetRootDirectoryPath);
            }
            catch (Exception anException)
            {
                // Any exception from the three steps ends up here: it is logged and turned into
                // Cancel instead of propagating to the worker.
                ProtocolNormalAction(string.Format("- create environment failed ({0})", anException.Message));
                Controller.WorkerEventArguments.Cancel = true;
            }
        }


        /*
         * Dump the argument of the creation process.
         */
        private void Dump(string theSourceRootDirectoryPath, string theTargetRootDirectoryPath)
        {
            ProtocolNormalAction("- request:");
            // The worker argument is read as the product name; a non-string argument becomes null
            // and prints as an empty value.
            ProtocolNormalAction(string.Format("  - Product: {0}", Controller.WorkerEventArguments.Argument as string));
            ProtocolNormalAction(string.Format("  - Source Root Directory Path: {0}", theSourceRootDirectoryPath));
            ProtocolNormalAction(string.Format("  - Target Root Directory Path: {0}", theTargetRootDirectoryPath));
       }


        /*
         * Create environment directory structure.
         */
        private void Create(string theTargetRootDirectoryPath)
        {
            ProtocolMajorAction("- create environment");
            if (!Controller.WorkerEventArguments.Cancel)
                CreateTargetRootDirectory(theTargetRootDirectoryPath);
        }


        /*
         * Create target root directory (application deployment directory). 
         */
        private void CreateTargetRootDirectory(string theTargetRootDirectoryPath)
        {
            CreateDirectory(theTargetRootDirectoryPath);
        }
                
        
        /*
         * Check application data structure.
         */
        private void Check(string theSourceRootDirectoryPath, string theTargetRootDirectoryPath)
        {
            ProtocolMajorAction("- check environment");
            if (!Controller.WorkerEventArguments.Cancel)
                CheckSourceRootDirectoryPath(theSourceRootDirectoryPath);
            // A failed source check sets Cancel, so the target check is skipped and only the first
            // failure is logged.
            if (!Controller.WorkerEventArguments.Cancel)
                CheckTargetRootDirectoryPath(theTargetRootDirectoryPath);
        }


        /*
         * Check if source root directory path is given and exists. 
         */
        private void CheckSourceRootDirectoryPath(string theSourceRootDirectoryPath)
        {
            // Directory.Exists returns false for a null or empty path as well as for a missing
            // one, so an absent argument also fails here.
            if (!Directory.Exists(theSourceRootDirectoryPath))
            {
                Controller.WorkerEventArguments.Cancel = true;
                ProtocolNormalAction(
                    string.Format("- check environment failed: source root directory '{0}' does not exist",
                    theSourceRootDirectoryPath));
            }
        }


        /*
         * Check if target root directory path is given and exists. 
         */
        private void CheckTargetRootDirectoryPath(string theTargetRootDirectoryPath)
        {
            if (!Directory.Exists(theTargetRootDirectoryPath))
            {
                Controller.WorkerEventArguments.Cancel = true;
                ProtocolNormalAction(
                    string.Format("- check environment failed: target root directory '{0}' does not exist",
                    theTargetRootDirectoryPath));
            }
        }
       
    }
}
