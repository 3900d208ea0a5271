/*
 * Holds the state shared by every creator in one background run. This is the BackgroundWorker, its
 * DoWorkEventArgs (whose Cancel flag creators set on failure and read for success), a log book,
 * and debug and full-log switches. The stopwatch starts in the constructor, and MachiningTime
 * reports the time elapsed since then.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;

namespace TorneNex.SymeLix
  {
  public class DataCreationController
    {
    public string CreatorDisplayTitle { get; private set; } = null;
    public BackgroundWorker Worker { get; private set; } = null;
    public DoWorkEventArgs WorkerEventArguments { get; private set; } = null;
    public DataCreationLogBook LogBook { get; private set; } = new DataCreationLogBook();

    public bool IsDebug { get; private set; } = false;
    public bool IsFullLog { get; private set; } = false;

    private Stopwatch Stopwatch { get; set; } = new Stopwatch();

    public DataCreationController(BackgroundWorker theWorker, DoWorkEventArgs theWorkerEventArguments)
      {
      Worker = theWorker;
      WorkerEventArguments = theWorkerEventArguments;
      Stopwatch.Start();
      }

    public DataCreationController(BackgroundWorker theWorker, DoWorkEventArgs theWorkerEventArguments, string theCreatorDisplayTitle) : this(theWorker, theWorkerEventArguments)
      {
      this.CreatorDisplayTitle = theCreatorDisplayTitle;
      }

    public string MachiningTime
      {
      // For example, 90500 elapsed milliseconds formats as "00:01:30.5000000 h (90500 ms)".
      get { return String.Format("{0} h ({1} ms)", TimeSpan.FromMilliseconds(Stopwatch.ElapsedMilliseconds).ToString(), Stopwatch.ElapsedMilliseconds.ToString()); }
      }

    /// <summary>
    /// Both switches can only be turned on and have no way back to false.
    /// </summary>
    public void SetDebug()
      {
      IsDebug = true;
      }

    public void SetFullLog()
      {
      IsFullLog = true;
      }
    }
  }
