using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Xml.Schema;

namespace TorneNex.SymeLix
{
  /// <summary>
  /// This class provides the trainings data for whole application.
  /// </summary>
  internal class TrainingsProvider
  {
    #region members

    /// <summary>
    /// Created lazily on first access with no locking, so first use is expected from a single
    /// thread.
    /// </summary>
    private static TrainingsProvider myInstance = null;
    private XElement myTrainings = new XElement("Trainings");

    /// <summary>
    /// All three sources are included by default; LoadData reads these flags, so they take effect
    /// only on the next full load.
    /// </summary>
    private bool myWithArchiveDataFlag = true;
    private bool myWithPoolDataFlag = true;
    private bool myWithUserDataFlag = true;

    #endregion


    #region construction/destruction

    private TrainingsProvider()
    {
      // Loading runs inside the constructor, so a load failure surfaces from the first Instance
      // access and leaves myInstance null.
      LoadData();
    }

    #endregion


    #region public properties

    public static TrainingsProvider Instance
    {
      get
      {
        if (myInstance == null)
        {
          myInstance = new TrainingsProvider();
        }
        return myInstance;
      }
    }

    public string UserTrainingsDataRootDirectoryPath
    {
      get
      {
        // Built from the application root, unlike the relative "Data-User" paths used when
        // loading.
        var myUserTrainingsDataDirectoryInfo = new DirectoryInfo(string.Format("{0}\\Data-User\\Trainings", PathProvider.Instance.ApplicationRootDirectoryPath));

        return myUserTrainingsDataDirectoryInfo.FullName;
      }
    }

    public bool WithArchiveData
    {
      get { return myWithArchiveDataFlag; }
      set { myWithArchiveDataFlag = value; }
    }

    public bool WithPoolData
    {
      get { return myWithPoolDataFlag; }
      set { myWithPoolDataFlag = value; }
    }

    public bool WithUserData
    {
      get { return myWithUserDataFlag; }
      set { myWithUserDataFlag = value; }
    }

    public IEnumerable<XElement> Trainings
    {
      // Live query over the element; callers that remove trainings while enumerating must
      // materialise it first.
      get { return myTrainings.Elements("Training"); }
    }

    #endregion


    #region public methods

    /// <summary>
    /// Reloads whole training data.
    /// </summary>
    public void ReloadData()
    {
      try
      {
        LoadData();
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Reload trainings failed.", ex);
      }
    }

    /// <summary>
    /// Reloads training archive specification data.
    /// </summary>
    public void ReloadArchiveData()
    {
      try
      {
        // Removing first keeps archive trainings from being duplicated; if adding then throws, the
        // archive entries stay removed.
        RemoveArchiveData();
        AddArchiveData();
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Reload archive trainings failed.", ex);
      }
    }

    /// <summary>
    /// Reloads user training specification data.
    /// </summary>
    public void ReloadUserData()
    {
      try
      {
        RemoveUserData();
        AddUserData();
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Reload user trainings failed.", ex);
      }
    }

    /// <summary>
    /// Reloads pool training specification data.
    /// </summary>
    public void ReloadPoolData()
    {
      try
      {
        RemovePoolData();
        AddPoolData();
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Reload pool trainings failed.", ex);
      }
    }

    /// <summary>
    /// Adds training specification data loaded from specified file path with origin 'File'.
    /// </summary>
    /// <param name="theFilePath"></param>
    public void LoadTrainingFileData(string theFilePath)
    {
      // Added without a duplicate check, so loading the same file twice gives two entries and
      // loads its case studies twice.
      Instance.AddTraining(theFilePath, "File");
    }

    #endregion


    #region implementation

    /// <summary>
    /// Loads whole training specification data.
    /// </summary>
    private void LoadData()
    {
      try
      {
        // reset application trainings data
        LoadApplicationData();

        // optionally load archive trainings data
        if (WithArchiveData && Directory.Exists(@"Data-Archive\Trainings")) AddArchiveData();

        // optionally load pool trainings data
        if (WithPoolData && Directory.Exists(@"Data-Pool\Trainings")) AddPoolData();

        // optionally load user trainings data
        if (WithUserData && Directory.Exists(@"Data-User\Trainings")) AddUserData();
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Load trainings failed.", ex);
      }
    }

    /// <summary>
    /// Resets application specification data.
    /// </summary>
    private void LoadApplicationData()
    {
      try
      {
        // remove all trainings
        myTrainings.RemoveAll();
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Load application data files failed.", ex);
      }
    }

    /// <summary>
    /// Adds and loads training archive data.
    /// </summary>
    private void AddArchiveData()
    {
      try
      {
        // load all training files in a loop
        string[] myTrainingDirectoryPaths = Directory.GetDirectories(@"Data-Archive\Trainings");
        foreach (string myTrainingDirectoryPath in myTrainingDirectoryPaths)
        {
          string[] myTrainingFilePaths = Directory.GetFiles(myTrainingDirectoryPath, "Fallsammlung--*.xml");
          foreach (string myTrainingFilePath in myTrainingFilePaths)
          {
            // add training specification and studys to trainings list
            AddTraining(myTrainingFilePath, "Archive");
          }
        }
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Add archive trainings from directory 'Data-Archive\\Trainings' to trainings failed.", ex);
      }
    }

    /// <summary>
    /// Removes archive training specification data.
    /// </summary>
    private void RemoveArchiveData()
    {
      try
      {
        // Materialised with ToList because RemoveTraining detaches elements from the sequence
        // being filtered.
        var myTrainings = this.myTrainings.Elements("Training").Where(aTraining => aTraining.Attribute("Origin").Value == "Archive").ToList();
        foreach (XElement myTraining in myTrainings)
        {
          // remove training studys and specification
          RemoveTraining(myTraining);
        }
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Removes archive trainings from trainings failed.", ex);
      }
    }

    /// <summary>
    /// Adds and loads training *pool* data.
    /// </summary>
    private void AddPoolData()
    {
      try
      {
        // load all training files in a loop
        string[] myTrainingFilePaths = Directory.GetFiles(@"Data-Pool\Trainings", "Fallsammlung--*.xml", SearchOption.AllDirectories);
        foreach (string myTrainingFilePath in myTrainingFilePaths)
        {
          // add training specification and studys to trainings list
          AddTraining(myTrainingFilePath, "Pool");
        }
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Add pool trainings from directory 'Data-Pool\\Trainings' to trainings failed.", ex);
      }
    }

    /// <summary>
    /// Removes pool training specification data.
    /// </summary>
    private void RemovePoolData()
    {
      try
      {
        var myTrainings = this.myTrainings.Elements("Training").Where(aTraining => aTraining.Attribute("Origin").Value == "Pool").ToList();
        foreach (XElement myTraining in myTrainings)
        {
          // remove training studys and specification
          RemoveTraining(myTraining);
        }
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Removes pool trainings from trainings failed.", ex);
      }
    }

    /// <summary>
    /// Adds and loads user data.
    /// </summary>
    private void AddUserData()
    {
      try
      {
        // load all training files in a loop
        string[] myTrainingFilePaths = Directory.GetFiles(@"Data-User\Trainings", "Fallsammlung--*.xml", SearchOption.AllDirectories);
        foreach (string myTrainingFilePath in myTrainingFilePaths)
        {
          // add training specification and studys to trainings list
          AddTraining(myTrainingFilePath, "User");
        }
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Add user trainings from directory 'Data-User\\Trainings' to trainings failed.", ex);
      }
    }

    /// <summary>
    /// Removes user training specification data.
    /// </summary>
    private void RemoveUserData()
    {
      try
      {
        var myTrainings = this.myTrainings.Elements("Training").Where(aTraining => aTraining.Attribute("Origin").Value == "User").ToList();
        foreach (XElement myTraining in myTrainings)
        {
          // remove training studys and specification
          RemoveTraining(myTraining);
        }
      }
      catch (Exception ex)
      {
        throw new GarbeLor("Removes user trainings from trainings failed.", ex);
      }
    }

    /// <summary>
    /// Adds a training specification and training studys to data.
    /// </summary>
    /// <param name="theFilePath"></param>
    /// <param name="theOrigin"></param>
    private void AddTraining(string theFilePath, string theOrigin)
    {
      myTrainings.Add(GetTrainingSpecification(theFilePath, theOrigin));
      // Case studies are taken from the collection file's own folder only, and are tied to this
      // collection by its file path.
      AddTrainingStudys(new FileInfo(theFilePath).Directory, theOrigin, theFilePath);
    }

    /// <summary>
    /// Returns training specification for file path and origin type.
    /// </summary>
    /// <param name="theFilePath"></param>
    /// <param name="theOrigin"></param>
    /// <returns></returns>
    private XElement GetTrainingSpecification(string theFilePath, string theOrigin)
    {
      // A file that fails to load or validate still yields an entry, with its file name as Title
      // and the exception message under Errors, so one bad file never aborts a whole source.
      XDocument myTraining = null;
      try
      {
        // Create training xml document from file path.
        myTraining = XDocument.Load(theFilePath);
        // Validation errors throw here because no handler is passed, which routes them into the
        // error placeholder.
        myTraining.Validate(Training.GetSchemaSet(), null);
      }
      catch (Exception ex)
      {
        // Create invalid training document specification.
        myTraining = new XDocument
        (
          new XElement("Training",
            new XElement("Title", new FileInfo(theFilePath).Name),
            new XElement("Errors",
              new XElement("Error", ex.Message))
          )
        );
      }

      // add data to training root element
      myTraining.Root.Add
      (
        new XAttribute("Origin", theOrigin),
        new XAttribute("DataFilePath", theFilePath)
      );

      return myTraining.Root;
    }

    /// <summary>
    /// Adds/loads for a training specification the belonging studys specification.
    /// </summary>
    /// <param name="theTrainingDirectoryInfo"></param>
    /// <param name="theOrigin"></param>
    /// <param name="theTrainingFilePath"></param>
    private void AddTrainingStudys(DirectoryInfo theTrainingDirectoryInfo, string theOrigin, string theTrainingFilePath)
    {
      FileInfo[] myMedicalRecordFilesInfos = theTrainingDirectoryInfo.GetFiles("Fallbeispiel--*.xml", SearchOption.TopDirectoryOnly);
      foreach (FileInfo myMedicalRecordFilesInfo in myMedicalRecordFilesInfos)
      {
        MedicalRecordProvider.Instance.LoadStudyFileData(myMedicalRecordFilesInfo.FullName, theOrigin, theTrainingFilePath);
      }
    }

    /// <summary>
    /// Removes a training specification and training studys from data.
    /// </summary>
    /// <param name="theTraining"></param>
    private void RemoveTraining(XElement theTraining)
    {
      // Case studies are matched by the exact DataFilePath string stored at load time, so they
      // must be removed before the training element is gone.
      RemoveTrainingStudys(theTraining.Attribute("DataFilePath").Value);
      RemoveTrainingSpecification(theTraining);
    }

    /// <summary>
    /// Removes training studys specification from data.
    /// </summary>
    /// <param name="theTrainingFilePath"></param>
    private void RemoveTrainingStudys(string theTrainingFilePath)
    {
      // Studies without a ContainerFilePath attribute are skipped rather than failing.
      var myTrainingsStudys = MedicalRecordProvider.Instance.StudysData.Elements("Fallbeispiel").Where(aStudy => aStudy.Attribute("ContainerFilePath") != null && aStudy.Attribute("ContainerFilePath").Value == theTrainingFilePath).ToList();
      foreach (XElement myStudy in myTrainingsStudys)
      {
        myStudy.Remove();
      }
    }

    /// <summary>
    /// Removes a training specification from data.
    /// </summary>
    /// <param name="theTraining"></param>
    private void RemoveTrainingSpecification(XElement theTraining)
    {
      theTraining.Remove();
    }

    /// <summary>
    /// Checks if training file exists.
    /// </summary>
    /// <param name="theFilePath"></param>
    /// <returns></returns>
    private bool TrainingExists(string theFilePath)
    {
      // Returns false both when the path is absent and when it occurs more than once.
      if (myTrainings.Elements("Training").Where(aTraining=>aTraining.Attribute("DataFilePath").Value == theFilePath).Count() == 1) return true;
      return false;
    }
    #endregion
  }
}
