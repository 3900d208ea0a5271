/*
 * Creates age group icon files by passing the template family name "Altersgruppe" to the inherited
 * CreateTemplateBasedIconFiles. Any exception is logged with all nested messages and sets the
 * shared Cancel flag, which Create then returns as false.
 */
using System;

namespace TorneNex.SymeLix
  {
  public class AgeGroupIconsCreator : IconCreator
    {
    public AgeGroupIconsCreator(DataCreationController theController) : base(theController)
      {
      }

    public bool Create()
      {
      ProtocolTaskStart("Create Age Group Icons");
      CreateTaskArtefacts();
      ProtocolTaskStop("Create Age Group Icons");
      return (Controller.WorkerEventArguments.Cancel == false);
      }

    private void CreateTaskArtefacts()
      {
      try
        {
        CreateTemplateBasedIconFiles("Altersgruppe");
        }
      catch(Exception ex)
        {
        ProtocolNormalAction(string.Format("- create age group icon files failed:{0}", ConcatenateExceptionMessages(ex)));
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    }
  }
