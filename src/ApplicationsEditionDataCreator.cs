/*
 * Loads a release list XML file selected by product id and hands it, together with the source and
 * target root directories, to the inherited ProcessReleaseList. The product id comes from the
 * worker's Argument. Any failure is logged with only its top-level message and sets the shared
 * Cancel flag, which Create returns as false.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Linq;

namespace TorneNex.SymeLix
  {
  public class ApplicationsEditionDataCreator : EditionDataCreator
    {
    public ApplicationsEditionDataCreator(DataCreationController theController) : base(theController)
      {
      }

    public bool Create(string theSourceRootDirectoryPath, string theTargetRootDirectoryPath)
      {
      ProtocolTaskStart("Create Applications Edition Data");
      CreateTaskArtefacts(theSourceRootDirectoryPath, theTargetRootDirectoryPath);
      ProtocolTaskStop("Create Applications Edition Data");
      return (Controller.WorkerEventArguments.Cancel == false);
      }

    private void CreateTaskArtefacts(string theSourceRootDirectoryPath, string theTargetRootDirectoryPath)
      {
      try
        {
        var releaseList = GetReleaseList();
        ProcessReleaseList(theSourceRootDirectoryPath, theTargetRootDirectoryPath, releaseList);
        }
      catch(Exception ex)
        {
        ProtocolNormalAction(string.Format("- create applications edition data failed ({0})", ex.Message));
        Controller.WorkerEventArguments.Cancel = true;
        }
      }

    private XElement GetReleaseList()
      {
      // If Argument is not a string, the as cast yields null and the path becomes
      // ReleaseManager\ReleaseList--.xml. For example, the id "P1" gives
      // ReleaseManager\ReleaseList--P1.xml, resolved against the working directory.
      var file = new FileInfo(ComposeReleaseListFilePath(Controller.WorkerEventArguments.Argument as string));

      ProtocolMajorAction(string.Format("- use release list file '{0}'", file.FullName));
      return XElement.Load(file.FullName);
      }

    private string ComposeReleaseListFilePath(string theProductId)
      {
      var result = new StringBuilder();
      result.Append(@"ReleaseManager\ReleaseList--");
      result.Append(theProductId);
      result.Append(".xml");

      return result.ToString();
      }
    }
  }
