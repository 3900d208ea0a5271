/*
 * Acts as a base for document creators and provides helpers that create xaml and xhtml target
 * directories and recursively delete a working directory. The create helpers let exceptions
 * propagate to the caller. Removal catches its failures, logs them and sets the shared Cancel
 * flag.
 */
using System;
using System.IO;

namespace TorneNex.SymeLix
  {
  public class DocumentsDataCreator : ProductDataCreator
    {
    private DocumentsDataCreator()
      {
      }

    public DocumentsDataCreator(DataCreationController theController) : base(theController)
      {
      }

    /// <summary>
    /// create the given xaml directory
    /// </summary>
    /// <param name="theTargetDirectoryPath"></param>
    protected void CreateXamlDirectory(string theTargetDirectoryPath)
      {
      ProtocolNormalAction("- create document data xaml directory '" + theTargetDirectoryPath + "'");
      // Directory.CreateDirectory also creates any missing parent directories and does nothing
      // when the directory already exists.
      Directory.CreateDirectory(theTargetDirectoryPath);
      }

    protected void CreateXhtmlDirectory(string theTargetDirectoryPath)
      {
      ProtocolNormalAction("- create document data xhtml directory '" + theTargetDirectoryPath + "'");
      Directory.CreateDirectory(theTargetDirectoryPath);
      }

    protected void RemoveWorkingDirectory(string theBookWorkingDirectoryPath)
      {
      try
        {
        ProtocolNormalAction("- remove working directory '" + theBookWorkingDirectoryPath + "'");
        // Deletes recursively, including all files and subdirectories. A missing directory throws
        // and is treated as a failure.
        Directory.Delete(theBookWorkingDirectoryPath, true);
        }
      catch(Exception ex)
        {
        Controller.WorkerEventArguments.Cancel = true;
        ProtocolNormalAction("- remove working directory '" + theBookWorkingDirectoryPath + "' failed (" + ex.Message + ")");
        }
      }
    }
  }
