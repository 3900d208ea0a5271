/*
 * Creates the laterality icon files from the "Seitigkeit" templates using the base icon creator. A
 * failure is logged and sets the controller's shared Cancel flag, which Create then reports as
 * false.
 */
namespace TorneNex.SymeLix
{
    using System;


    public class LateralityIconsCreator : IconCreator
    {
        public LateralityIconsCreator(DataCreationController theController) : base(theController)
        {
        }

        public Boolean Create()
        {
            this.ProtocolTaskStart("Create Laterality Icons");
            this.CreateTaskArtefacts();
            this.ProtocolTaskStop("Create Laterality Icons");

            return !this.Controller.WorkerEventArguments.Cancel;
        }

        private void CreateTaskArtefacts()
        {
            try
            {
                this.CreateTemplateBasedIconFiles("Seitigkeit");
            }
            catch (Exception exception)
            {
                this.ProtocolNormalAction(String.Format("- create laterality icon files failed:{0}", this.ConcatenateExceptionMessages(exception)));
                this.Controller.WorkerEventArguments.Cancel = true;
            }
        }
    }
}
