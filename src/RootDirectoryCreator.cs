/*
 * Creates the product root directory as a single task between protocol start and stop lines.
 * Create reports false when creation fails or Cancel was already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class RootDirectoryCreator:DocumentsDataCreator
    {
        #region Constructur

        public RootDirectoryCreator(DataCreationController theController)
        : base(theController)
        {
        }

        #endregion Constructur

        #region Create...

        public bool Create(string theRootDirectoryPath)
        {
            ProtocolTaskStart("Create Root Directory");

            CreateTaskArtefacts(theRootDirectoryPath);

            ProtocolTaskStop("Create Root Directory");

            return Controller.WorkerEventArguments.Cancel == false;
        }

        /// <summary>
        /// Being public, it can also be called directly, which skips the task start and stop lines.
        /// </summary>
        public void CreateTaskArtefacts(string theRootDirectoryPath)
        {
            try
            {
                // Creates every missing level at once and does nothing if the directory already
                // exists, so the success line is written for an existing directory too.
                System.IO.Directory.CreateDirectory(theRootDirectoryPath);
                ProtocolMajorAction($"- create product root directory '{theRootDirectoryPath}'");
            }
            catch (Exception exception)
            {
                // Setting Cancel here is what makes Create return false.
                Controller.WorkerEventArguments.Cancel = true;
                ProtocolNormalAction($"- create product root directory '{theRootDirectoryPath}' failed ({exception.Message})");
            }
        }
        #endregion Create...
    }
}
