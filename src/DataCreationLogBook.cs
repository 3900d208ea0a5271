/*
 * Collects log messages in memory in arrival order and can write them to a text file, one per
 * line. The error and warning lists are rebuilt on every access by case-sensitive substring search
 * for "failed" and "warning". A message containing both words therefore counts in each list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorneNex.SymeLix
  {
  public class DataCreationLogBook
    {
    private IList<string> myLogs = new List<string>();

    public IList<string> Logs { get { return myLogs; } }

    public IList<string> ErrorLogs { get { return (from aItem in Logs where aItem.Contains("failed") select aItem).ToList<string>(); } }
    public IList<string> WarningLogs { get { return (from aItem in Logs where aItem.Contains("warning") select aItem).ToList<string>(); } }

    public long NumberOfLogs { get { return Logs.LongCount(); } }
    public long NumberOfErrorLogs { get { return ErrorLogs.LongCount(); } }
    public long NumberOfWarningLogs { get { return WarningLogs.LongCount(); } }

    public void Clear()
      {
      Logs.Clear();
      }

    public void Log(string theMessage)
      {
      Logs.Add(theMessage);
      }

    public void Save(string theFilePath)
      {
      // StreamWriter overwrites any existing file at this path and writes with its default UTF-8
      // encoding.
      using(var writer = new StreamWriter(theFilePath))
        {
        foreach(var item in Logs)
          {
          writer.WriteLine(item);
          }
        }
      }
    }
  }
