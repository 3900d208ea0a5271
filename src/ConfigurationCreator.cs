/*
 * Builds a Configuration XML document with Release, Edition and PathProvider sections, each
 * preceded by two blank comments, and saves it as Configuration.xml in a target directory. Only
 * Release receives content here. ProductName, Edition and PathProvider are left empty.
 * CreateDocument returns null and sets Cancel on failure, and SaveDocument is a separate call that
 * does not catch its own errors. The release date and time come from a timestamp in the target
 * path when one is present.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

namespace TorneNex.SymeLix
  {
  public class ConfigurationCreator : ProgramDataCreator
    {
    /// <summary>
    /// Each CreateDocument call replaces this with a new document and also returns it.
    /// </summary>
    private XDocument Configuration { get; set; }

    public ConfigurationCreator(DataCreationController theController) : base(theController)
      {
      }

    internal XDocument CreateDocument(string theTargetRootDirectoryPath)
      {
      ProtocolNormalAction("- create configuration document");
      return CreateTaskArtefacts(theTargetRootDirectoryPath);
      }

    internal void SaveDocument(XDocument theConfiguration, string theTargetRootDirectoryPath)
      {
      // The path is joined by string concatenation with a backslash, so a relative target resolves
      // against the working directory.
      var filePath = new System.IO.FileInfo(theTargetRootDirectoryPath + @"\Configuration.xml").FullName;

      ProtocolNormalAction("- save configuration document to file '" + filePath + "'");
      // Nothing is caught here, so I/O errors propagate to the caller, as does a null document
      // left by a failed create.
      theConfiguration.Save(filePath);
      }

    private XDocument CreateTaskArtefacts(string theTargetRootDirectoryPath)
      {
      try
        {
        Configuration = new XDocument(new XDeclaration("1.0", "utf-8", null));
        Configuration.Add(new XElement("Configuration"));
        CreateReleasePart(Configuration.Root, GetTargetRootDirectoryCreationDateTime(theTargetRootDirectoryPath));
        CreateEditionPart(Configuration.Root);
        CreatePathProviderPart(Configuration.Root);
        return Configuration;
        }
      catch(Exception ex)
        {
        ProtocolNormalAction("- create configuration failed (" + ex.Message + ")");
        Controller.WorkerEventArguments.Cancel = true;
        return null;
        }
      }

    private void CreateReleasePart(XElement theConfiguration, DateTime theTargetRootDirectoryCreationDateTime)
      {
      ProtocolNormalAction("- create configuration part Release");
      theConfiguration.Add(new XComment(" "));
      theConfiguration.Add(new XComment(" "));

      var release = new XElement("Release");
      release.Add(new XElement("ProductName"));
      // Date and time are written as separate elements, using yyyy-MM-dd and the 24-hour HH:mm:ss
      // form.
      release.Add(new XElement("Date", theTargetRootDirectoryCreationDateTime.ToString("yyyy-MM-dd")));
      release.Add(new XElement("Time", theTargetRootDirectoryCreationDateTime.ToString("HH:mm:ss")));

      theConfiguration.Add(release);
      }

    private void CreateEditionPart(XElement theConfiguration)
      {
      ProtocolNormalAction("- create configuration part Edition");
      theConfiguration.Add(new XComment(" "));
      theConfiguration.Add(new XComment(" "));

      var edition = new XElement("Edition");
      theConfiguration.Add(edition);
      }

    private void CreatePathProviderPart(XElement theConfiguration)
      {
      ProtocolNormalAction("- create configuration part Path Provider");
      theConfiguration.Add(new XComment(" "));
      theConfiguration.Add(new XComment(" "));

      var pathProvider = new XElement("PathProvider");
      theConfiguration.Add(pathProvider);
      }

    private DateTime GetTargetRootDirectoryCreationDateTime(string theTargetRootDirectoryPath)
      {
      // The whole path is tested, so a "--" in any parent directory name also triggers parsing.
      // Without one, the current local time is used.
      if(theTargetRootDirectoryPath.Contains("--") == false) return DateTime.Now;

      // Only the text between the first and second "--" is parsed. It must match yyyy-MM-dd-HHmmss
      // exactly in the invariant culture, otherwise ParseExact throws and CreateTaskArtefacts
      // returns null with Cancel set.
      var time = theTargetRootDirectoryPath.Split(new string[] { "--" }, StringSplitOptions.None)[1];
      return DateTime.ParseExact(time, "yyyy-MM-dd-HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None);
      }
    }
  }
