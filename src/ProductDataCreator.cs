/*
 * Shared base for data creators such as ProcedureTitlesDataFileCreator. It holds the
 * DataCreationController and sends each protocol message both to the controller's log book and,
 * through the background worker's ReportProgress, to the progress display. Cancellation lives in
 * Controller.WorkerEventArguments.Cancel, which creators set on failure and read to produce their
 * bool results. CreateStatusReport sums up errors, warnings and machining time from the log book
 * at the end of a run.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;



namespace TorneNex.SymeLix
  {
  public class ProductDataCreator
    {
    protected DataCreationController Controller { get; private set; } = null;

    /// <summary>
    /// Leaves Controller null, and its setter is private, so an instance built this way throws from
    /// any member that reads Controller.
    /// </summary>
    protected ProductDataCreator()
      {
      }

    public ProductDataCreator( DataCreationController theController )
      {
      Controller = theController;
      }

    protected bool IsWorkerCancelled
      {
      get
        {
        // Makes a pending worker cancellation sticky by copying it into the Cancel flag, so later
        // Create calls also report failure.
        if ( ( Controller.Worker.CancellationPending ) || ( Controller.WorkerEventArguments.Cancel ) )
          {
          Controller.WorkerEventArguments.Cancel = true;
          return true;
          }
        else
          return false;
        }
      }

    protected string MessagePrefix
      {
      get
        {
        // Example: a display title "Images" gives the prefix "[Images] "; a null title gives no
        // prefix.
        if ( Controller.CreatorDisplayTitle == null )
          return "";
        else
          return "[" + Controller.CreatorDisplayTitle + "] ";
        }
      }

    protected void ProtocolTaskStart(string theMessage)
      {
      Controller.LogBook.Log( theMessage );

      // The progress percentage is always 1; the payload carries the message.
      Controller.Worker.ReportProgress( 1, CreatorProgressData.GetTaskStartProgressData( MessagePrefix + theMessage ));
      }

    protected void ProtocolTaskStop(string theMessage)
      {
      Controller.LogBook.Log( theMessage );

      Controller.Worker.ReportProgress( 1, CreatorProgressData.GetTaskStopProgressData( MessagePrefix + theMessage, Controller.WorkerEventArguments.Cancel ) );
      }

    protected void ProtocolMajorAction(string theMessage)
      {
      Controller.LogBook.Log( theMessage );

      Controller.Worker.ReportProgress( 1, CreatorProgressData.GetActionProgressData( MessagePrefix + theMessage ) );
      }

    protected void ProtocolNormalAction(string theMessage)
      {
      Controller.LogBook.Log( theMessage );

      // Normal actions always reach the log book, but reach the progress display only when the
      // text contains "failed" or "debug" (case-sensitive) or full logging is on. This is why the
      // catch blocks phrase their messages with "failed".
      if ( ( theMessage.Contains( "failed" ) || ( theMessage.Contains( "debug" ) ) ) || ( Controller.IsFullLog ) )
        Controller.Worker.ReportProgress( 1, CreatorProgressData.GetActionProgressData( MessagePrefix + theMessage ) );
      }

    protected string ConcatenateExceptionMessages( Exception theException )
      {
      string aMessage = string.Empty;

      Exception anException = theException;
      do
        {
        // Walks the InnerException chain and puts a space before each non-empty message: outer "A"
        // with inner "B" gives " A B", so callers can append it straight after a colon.
        aMessage += string.IsNullOrEmpty( anException.Message ) ? string.Empty : ( " " + anException.Message );
        anException = anException.InnerException;
        } while ( anException != null );

      return aMessage;
      }

    public bool CreateStatusReport( string theTargetDirectoryPath )
      {
      ProtocolTaskStart( "Create Status Report" );

      ProtocolProblematicActions();
      ProtocolDoubtfulActions();
      ProtocolMaschineTime();
      // The log book file is written only in debug mode.
      if ( Controller.IsDebug )
        SaveLogBook( theTargetDirectoryPath );

      ProtocolTaskStop( "Create Status Report" );

      return !Controller.WorkerEventArguments.Cancel;
      }

    private void ProtocolProblematicActions()
      {
      ProtocolMajorAction( "- " + Controller.LogBook.NumberOfErrorLogs.ToString() + "'D problematic actions found" );

      foreach ( string anErrorLog in Controller.LogBook.ErrorLogs )
        {
        ProtocolMajorAction( anErrorLog );
        }
      }

    private void ProtocolDoubtfulActions()
      {
      ProtocolMajorAction( "- " + Controller.LogBook.NumberOfWarningLogs.ToString() + "'D doubtful actions found" );

      foreach ( string aWarningLog in Controller.LogBook.WarningLogs )
        {
        ProtocolMajorAction( aWarningLog );
        }
      }

    private void ProtocolMaschineTime()
      {
      ProtocolMajorAction( "- " + Controller.MachiningTime + " machining time" );
      }

    private void SaveLogBook( string theTargetDirectoryPath )
      {
      // Example: directory "Out" gives the full path of Out\LogBook.txt under the working
      // directory.
      string aLogBookFilePath = new FileInfo( string.Format( "{0}\\LogBook.txt", theTargetDirectoryPath ) ).FullName;

      ProtocolMajorAction( "- write " + Controller.LogBook.NumberOfLogs.ToString() + "'D logs to file '" + aLogBookFilePath + "'" );
      Controller.LogBook.Save( aLogBookFilePath );
      }

    public string GetChapterTitle(string theDisplayNumber, string theDisplayTitle)
      {
      // "Einstieg" and "Anhang" are returned without numbering; any other title with display
      // number "3" becomes "Kapitel 3 - " followed by the title.
      if ( theDisplayTitle == "Einstieg" )
        return theDisplayTitle;
      else if (theDisplayTitle == "Anhang")
        return theDisplayTitle;
      else
        return "Kapitel " + theDisplayNumber + " - " + theDisplayTitle;
      }
    }
  }
