/*
 * Lists the trainings archive: the constructor scans each subdirectory of the archive root once,
 * sorted by path, and records it as a Directory element with File children for its matching files.
 * PoolItems hands out every scanned directory and UsedItems only those that also exist under the
 * data archive, checked against the disk on each read. A missing or unreadable root makes the
 * constructor throw GarbeLor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
  internal class TrainingsArchiveListProvider
  {
    #region properties...
    private IList<XElement> myArchiveItems = null;
    #endregion


    #region construction and destruction...
    public TrainingsArchiveListProvider() : base()
    {
      // The return value is not used; the call fills myArchiveItems, which both properties need to
      // be non-null.
      GetArchiveItems();
    }
    #endregion


    #region attributes...
    #region public...
    public static string TrainingsArchiveRootDirectoryPath
    {
      // Resolved against the application root, unlike the relative data-archive path checked in
      // UsedItems.
      get { return PathProvider.Instance.ApplicationRootDirectoryPath + "\\Archive\\Trainings"; }
    }


    public IList<XElement> PoolItems
    {
      get 
      {
        List<XElement> myPoolItems = new List<XElement>();
        // A new list on each read, holding the same XElement objects, so callers may change the
        // list but an edit to an element is seen by every caller.
        foreach (XElement anArchiveItem in myArchiveItems)
        {
          myPoolItems.Add(anArchiveItem);
        }
        return myPoolItems;
      }
    }

    /// <summary>
    /// A directory counts as used when a folder of the same name exists under Data-Archive\Trainings,
    /// resolved against the current working directory.
    /// </summary>
    public IList<XElement> UsedItems
    {
      get 
      {
        List<XElement> myUsedItems = new List<XElement>();
        foreach (XElement anArchiveItem in myArchiveItems)
        {
          if (Directory.Exists(String.Format("Data-Archive\\Trainings\\{0}", anArchiveItem.Attribute("Name").Value)))
            myUsedItems.Add(anArchiveItem);
        }
        return myUsedItems;
      }
    }
    #endregion
    #endregion


    #region methods...
    #region private...
    private IList<XElement> GetArchiveItems()
    {
      try
      {
        // Reset first so each scan starts from an empty list.
        myArchiveItems = new List<XElement>();
        var myDirectoryPaths = from aPath in
                                 Directory.GetDirectories(TrainingsArchiveRootDirectoryPath)
                               orderby aPath
                               select aPath;
        
        foreach (string myDirectoryPath in myDirectoryPaths)
        {
          DirectoryInfo myDirectoryInfo = new DirectoryInfo(myDirectoryPath);
          XElement myArchiveItem = new XElement("Directory", new XAttribute("Name", myDirectoryInfo.Name));
          // Matches names containing "--" with an extension starting with "x" and ending with
          // "ml", such as "a--b.xml" or "a--b.xaml"; subfolders are not searched.
          var myArchiveFilePaths = from aPath in
                                     Directory.GetFiles(myDirectoryPath, "*--*.x*ml", SearchOption.TopDirectoryOnly)
                                   orderby aPath
                                   select aPath;
          foreach (string myArchiveFilePath in myArchiveFilePaths)
          {
            FileInfo myArchiveFileInfo = new FileInfo(myArchiveFilePath);
            myArchiveItem.Add(new XElement("File", new XAttribute("Name", myArchiveFileInfo.Name)));
          }
          myArchiveItems.Add(myArchiveItem);
        }
        return myArchiveItems;
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Get trainings archive items failed.", ex);
      }
    }
    #endregion
    #endregion
  }
}
