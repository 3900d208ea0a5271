/*
 * Creates the qualification icon files by handing the template name 'Qualifikation' to the
 * base-class template icon creation, wrapped in task start and stop protocol lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public  class QualificationIconsCreator : IconCreator
    {
        #region Constructur

        public QualificationIconsCreator(DataCreationController theController)
            :base(theController)
        {
        }

        #endregion Constructur

        #region Create...

        public bool Create()
        {
            ProtocolTaskStart("Create Qualification Icons");

            CreateTaskArtefacts();

            ProtocolTaskStop("Create Qualification Icons");

            return Controller.WorkerEventArguments.Cancel == false;
        }

        private void CreateTaskArtefacts()
        {
            try
            {
                CreateTemplateBasedIconFiles("Qualifikation");
            }
            catch (Exception exception)
            {
                // All nested exception messages are joined into one line. Setting Cancel then
                // marks the whole run as failed, which Create reports as false.
                ProtocolNormalAction($"- create qualification icon files failed:{ConcatenateExceptionMessages(exception)}");
                Controller.WorkerEventArguments.Cancel = true;
            }
        }

        #endregion Create...
    }
}
