/*
 * Produces the programs configuration document under a target root. A base-class document is
 * created, then filled in with the product name, the 'Trainer' edition and an Images path entry,
 * then saved. Each step after creation runs only while the controller's shared Cancel flag is
 * clear, and any exception sets that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class ProgramsConfigurationCreator : ConfigurationCreator
    {
        #region Constructur

        public ProgramsConfigurationCreator(DataCreationController theController)
            : base(theController)
        {
        }

        #endregion Constructur

        #region Accessor Methods and Properties

        #endregion Accessor Methods and Properties

        #region Methods

        #region Create...

        public bool Create(string theTargetRootDirectoryPath)
        {
            ProtocolTaskStart("Create Programs Configuration");

            CreateTaskArtefacts(theTargetRootDirectoryPath);

            ProtocolTaskStop("Create Programs Configuration");

            // True unless Cancel is set; since the flag is shared, a cancel from an earlier task
            // also yields false.
            return Controller.WorkerEventArguments.Cancel == false;
        }
        #endregion Create...

        #region Create...

        private void CreateTaskArtefacts(string theTargetRootDirectoryPath)
        {
            try
            {
                XDocument configuration = CreateDocument(theTargetRootDirectoryPath);
                if (!Controller.WorkerEventArguments.Cancel)
                {
                    CompleteDocument(configuration);
                }
                if (!Controller.WorkerEventArguments.Cancel)
                {
                    SaveDocument(configuration, theTargetRootDirectoryPath);
                }
            }
            catch (Exception exception)
            {
                ProtocolNormalAction($"- create configuration failed ({exception.Message})");
                Controller.WorkerEventArguments.Cancel = true;
            }
        }
        /// <summary>
        /// Needs Release/ProductName, Edition and PathProvider under the root. A missing one throws
        /// a NullReferenceException, which CreateTaskArtefacts turns into a cancel.
        /// </summary>
        private void CompleteDocument(XDocument theConfiguration)
        {
            ProtocolNormalAction($"- complete configuration parts");

            // The worker argument is read as a string edition id; an argument that is not a string
            // arrives as null.
            theConfiguration.Root.Element("Release").Element("ProductName").Value = EditionIdConverter.GetEditionDisplalyTitle(Controller.WorkerEventArguments.Argument as string);
            theConfiguration.Root.Element("Edition").Value = "Trainer";

            // Appends on every call, with no check for an existing Images entry.
            theConfiguration.Root.Element("PathProvider").Add(new XElement("Result",
                new XAttribute("Id", "Images"),
                new XAttribute("DirectoryName", "Sf-Images")
            ));
        }
        #endregion Create...

        #endregion Methods
    }
}
