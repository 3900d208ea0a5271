/*
 * Creates application icon files by passing the template family name "Applikation" to the
 * inherited CreateTemplateBasedIconFiles. Any exception is logged with all nested messages and
 * sets the shared Cancel flag, which Create then returns as false.
 */
using System;

namespace TorneNex.SymeLix
  {
  public class ApplicationIconsCreator : IconCreator
    {
    public ApplicationIconsCreator(DataCreationController theController) : base(theController)
      {
      }

    public bool Create()
      {
      ProtocolTaskStart("Create Application Icons");
      CreateTaskArtefacts();
      ProtocolTaskStop("Create Application Icons");
      return (Controller.WorkerEventArguments.Cancel == false);
      }

    private void CreateTaskArtefacts()
      {
      try
        {
        CreateTemplateBasedIconFiles("Applikation");
        }
      catch(Exception ex)
        {
        ProtocolNormalAction(string.Format("- create application icon files failed:{0}", ConcatenateExceptionMessages(ex)));
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    }
  }
