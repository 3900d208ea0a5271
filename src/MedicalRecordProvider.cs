/*
 * Keeps an in-memory catalogue of case studies ("Fallbeispiel"), emergency types ("Notfallart"),
 * emergency locations ("Notfallort") and case extensions, all as LINQ to XML trees. LoadData fills
 * the four trees from the application data directory and, outside an ASP.NET host, merges archive,
 * pool and user files into them. The public lookups then search these shared trees by title or by
 * id, most of them through GetStudy, GetEmergency or GetLocationByTitle. Most failures are
 * rethrown as GarbeLor with a message naming the title. Every query needs LoadData to have run
 * first, because all four trees start out null.
 */
using System;
using System.Web.Hosting;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Xml.Linq;
using System.Text.RegularExpressions; // z. B. Regex()
using System.Windows;
using System.Windows.Xps;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Printing;
using System.Windows.Xps.Packaging;

namespace TorneNex.SymeLix
  {
   /// <summary>
   /// Lazily created singleton. Every method reads or changes the same four XML trees, so a change
   /// made through one caller is seen by all others.
   /// </summary>
   internal class MedicalRecordProvider
    {
     private MedicalRecordProvider() { }           // always singleton (static var, get(), MedicalRecordProvider())
     private static MedicalRecordProvider myInstance = null;// always singleton ...
     /// <summary>
     /// The first read creates the instance. No locking is shown, so the creation is not guarded
     /// against concurrent first calls.
     /// </summary>
     public static MedicalRecordProvider Instance { get { if (myInstance == null) myInstance = new MedicalRecordProvider(); return myInstance; } }
     
     /// <summary>
     /// Root of the study list. It holds the studies from Fallbeispiele.xml and the studies added
     /// later, each marked with an Origin attribute.
     /// </summary>
     private XElement myStudys = null;
     /// <summary>
     /// Root of the emergency types. Each child "Notfallart" carries a "Titel" used for display and
     /// a "Name" used as its id.
     /// </summary>
     private XElement myEmergencys = null;
     /// <summary>
     /// Root of the locations, loaded from Notfallorte.xml. The loader adds an IconsDirectoryPath
     /// attribute and may merge scene image data into it.
     /// </summary>
     private XElement myLocations = null;
     private XElement myExpressions = null;  // Erweiterungen zum Fall: Einflssse Umfeldbedingungen, Einflsse Ressourcen, Einflsse Qualifikation
     /// <summary>
     /// These three switches decide which customer sources LoadCustomerApplicationData merges. They
     /// only take effect when they are set before LoadData or ReloadData runs.
     /// </summary>
     private bool myWithArchiveDataFlag = true;
     private bool myWithPoolDataFlag = true;
     private bool myWithUserDataFlag = true;
     
     public XElement StudysData { get { return myStudys; } }
     /// <summary>
     /// Builds a new root that keeps only studies without an Origin attribute. Every study added
     /// through AddStudy or AddEmergency gets an Origin, so only entries from the base
     /// Fallbeispiele.xml remain. LINQ to XML clones elements that already have a parent, so the
     /// result is detached from myStudys. The root must carry a "Version" attribute, because the
     /// XAttribute copy constructor rejects null.
     /// </summary>
     public XElement DataStudysData { get { return new XElement("Fallbeispiele", new XAttribute(myStudys.Attribute("Version")), myStudys.Elements("Fallbeispiel").Where(aStudy => aStudy.Attribute("Origin") == null)); } }
     public XElement EmergencysData { get { return myEmergencys; } }
     public XElement LocationsData { get { return myLocations; } }
     public Boolean WithArchiveData { get { return myWithArchiveDataFlag; } set { myWithArchiveDataFlag = value; } }
     public Boolean WithPoolData { get { return myWithPoolDataFlag; } set { myWithPoolDataFlag = value; } }
     public Boolean WithUserData { get { return myWithUserDataFlag; } set { myWithUserDataFlag = value; } }

     public IEnumerable<XElement> Studys { get { return myStudys.Elements("Fallbeispiel"); } }
     public IEnumerable<XElement> Emergencys { get { return myEmergencys.Elements("Notfallart"); } }
     /// <summary>
     /// Collects the "Massnahme" elements at any depth under the emergency types, not only the
     /// direct children.
     /// </summary>
     public IEnumerable<XElement> Treatments { get { return myEmergencys.Descendants("Massnahme"); } }
     public IEnumerable<XAttribute> StudyTitles { get { return myStudys.Elements("Fallbeispiel").Select(aStudy => aStudy.Attribute("Titel")); } }
     public IEnumerable<XAttribute> EmergencyTitles { get { return myEmergencys.Elements("Notfallart").Select(aEmergency => aEmergency.Attribute("Titel")); } }
     public IEnumerable<XAttribute> LocationTitles { get { return myLocations.Elements("Notfallort").Select(aLocation => aLocation.Attribute("Titel")); } }
     /// <summary>
     /// Returns a new list on every read. The attributes are named "Title" (not "Titel") and hold
     /// the two laterality words that GetLateralityCode accepts.
     /// </summary>
     public IEnumerable<XAttribute> LateralityTitles { get { IList<XAttribute> iTitles = new List<XAttribute>(); iTitles.Add(new XAttribute("Title", "links")); iTitles.Add(new XAttribute("Title", "rechts")); return iTitles; } }
     public String DefaultLaterality { get { return "rechts"; } }

     /// <summary>
     /// Resolves a title to the one stored study element; the returned element is live, not a copy.
     /// Single throws when no study or more than one study has the title, and a study without
     /// "Titel" throws inside the lambda. All of these are rethrown as GarbeLor. Most study queries
     /// below call this, often several times in one method, and each call scans the list again.
     /// </summary>
     public XElement GetStudy(String theStudyTitle)
      { 
       XElement iStudy;
       try
        {
         iStudy = myStudys.Elements("Fallbeispiel").Where(aStudy => aStudy.Attribute("Titel").Value == theStudyTitle).Single();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Story Book '{0}' failed.", theStudyTitle), anError); }
       return iStudy;
      }

     public String GetStudyName(String theStudyTitle)
      { 
       String iName;
       try
        {
         // Returns the "Name" id of the study whose "Titel" matches exactly. It fails the same way
         // GetStudy does.
         iName = myStudys.Elements("Fallbeispiel").Where(aStudy => aStudy.Attribute("Titel").Value == theStudyTitle).Single().Attribute("Name").Value;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get identifier (Name) of Story Book '{0}' failed.", theStudyTitle), anError); }
       return iName;
      }

     /// <summary>
     /// Reads the study's XML file again from its recorded DataFilePath. The result is a fresh
     /// element that is not in myStudys, tagged with the given Origin and the same path.
     /// </summary>
     public XElement GetStudyFromFile(String theStudyTitle, String theOrigin)
      { 
       try
        {
         XElement iStudy = XElement.Load(GetStudy(theStudyTitle).Attribute("DataFilePath").Value);
         iStudy.Add(new XAttribute("Origin", theOrigin), new XAttribute("DataFilePath", GetStudy(theStudyTitle).Attribute("DataFilePath").Value));
         return iStudy;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Story Book from File '{0}' failed.", theStudyTitle), anError); }
      }

     /// <summary>
     /// Returns false when no study has the title and true when one or more do. Unlike GetStudy, it
     /// does not fail on duplicate titles.
     /// </summary>
     public Boolean IsStudyTitle(String theStudyTitle)
      { 
       Boolean iValue;
       try
        {
         iValue = myStudys.Elements("Fallbeispiel").Where(aStudy => aStudy.Attribute("Titel").Value == theStudyTitle).Count() == 0 ? false : true;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Is Story Book Title of title '{0}' failed.", theStudyTitle), anError); }
       return iValue;
      }

     /// <summary>
     /// Each of these origin checks returns false when the study has no Origin attribute, and
     /// otherwise compares the attribute with one fixed word. An unknown title still throws from
     /// GetStudy.
     /// </summary>
     public Boolean IsStudyArchiveDefined(String theStudyTitle)
      { 
       if(GetStudy(theStudyTitle).Attribute("Origin") != null) return (GetStudy(theStudyTitle).Attribute("Origin").Value == "Archive" ) ? true : false;
       return false;
      }

     public Boolean IsStudyFileDefined(String theStudyTitle)
      { 
       if(GetStudy(theStudyTitle).Attribute("Origin") != null) return (GetStudy(theStudyTitle).Attribute("Origin").Value == "File" ) ? true : false;
       return false;
      }

     public Boolean IsStudyPoolDefined(String theStudyTitle)
      { 
       if(GetStudy(theStudyTitle).Attribute("Origin") != null) return (GetStudy(theStudyTitle).Attribute("Origin").Value == "Pool" ) ? true : false;
       return false;
      }

     public Boolean IsStudyUserDefined(String theStudyTitle)
      { 
       if(GetStudy(theStudyTitle).Attribute("Origin") != null) return (GetStudy(theStudyTitle).Attribute("Origin").Value == "User" ) ? true : false;
       return false;
      }

     public Boolean IsStudyEmergencyWrapper(String theStudyTitle)
      { 
       // Studies that AddEmergency builds for a loaded emergency file keep that file's path. The
       // file name prefix "Notfallart--" therefore marks the studies that wrap a single emergency
       // type.
       if(GetStudy(theStudyTitle).Attribute("DataFilePath") != null) return (new FileInfo(GetStudy(theStudyTitle).Attribute("DataFilePath").Value).Name.StartsWith("Notfallart--")) ? true : false;
       return false;
      }

     public Boolean IsStudyFaulty(String theStudyTitle)
      { 
       if(GetStudy(theStudyTitle).Attribute("Origin") != null) return (GetStudy(theStudyTitle).Attribute("Origin").Value == "Error" ) ? true : false;
       return false;
      }

     public Boolean IsStudyDubletteDefault(String theStudyTitle)
      { 
       if(GetStudy(theStudyTitle).Attribute("Origin") != null) return (GetStudy(theStudyTitle).Attribute("Origin").Value == "Dublette" ) ? true : false;
       return false;
      }

     public String GetStudyOrigin(String theStudyTitle)
      { 
       try
        {
         // Returns the fixed string "ValleVan" for studies without an Origin, which are the
         // entries from the base study file.
         if(GetStudy(theStudyTitle).Attribute("Origin") == null) return "ValleVan";
         return GetStudy(theStudyTitle).Attribute("Origin").Value;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get origin of Story Book '{0}' failed.", theStudyTitle), anError); }
      }

     public Boolean IsCombined(String theStudyTitle)
      { 
       // True when the study lists two or more emergency types. A study without a "Notfallarten"
       // element throws a NullReferenceException here, and it is not wrapped.
       return GetStudy(theStudyTitle).Element("Notfallarten").Elements("Notfallart").Count() > 1 ? true : false;
      }

     public Boolean IsTitleUnique(String theStudyTitle)
      { 
       // Looks for the numbering suffix that GetUniqueStudyTitle appends. For example, "Sturz
       // [02]" ends in a space plus two bracketed digits, so it is reported as not unique, while
       // "Sturz" and "Sturz [2]" are reported as unique.
       return !Regex.IsMatch(theStudyTitle, " [[][0-9][0-9][]]$") ? true : false;
      }

     public Boolean HasStudyErrors(String theStudyTitle)
      { 
       // An "Errors" child is added by AddStudy or AddEmergency when loading or checking a file
       // failed.
       return GetStudy(theStudyTitle).Element("Errors") == null ? false : true;
      }

     public String GetStudySpecificationFilePath(String theStudyTitle)
      { 
       if(GetStudy(theStudyTitle).Attribute("DataFilePath") != null) return GetStudy(theStudyTitle).Attribute("DataFilePath").Value;
       return null;
      }

     /// <summary>
     /// Maps each emergency id ("Name") listed in the study to the title attribute of the stored
     /// emergency type. The Select is deferred, so a failing GetEmergencyTitle throws only when the
     /// caller enumerates the result, outside this try block.
     /// </summary>
     public IEnumerable<XAttribute> GetEmergencyTitles(String theStudyTitle)
      { 
       IEnumerable<XAttribute> iTitles;
       try
        {
         iTitles = GetStudy(theStudyTitle).Element("Notfallarten").Elements("Notfallart").Select(aEmergency => GetEmergencyTitle(aEmergency.Attribute("Name")));
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Emergency Titles to '{0}' failed.", theStudyTitle), anError); }
       return iTitles;
      }

     public String[] GetEmergencyDisplayTitles(String theStudyTitle)
      { 
       String[] iTitles;
       try
        {
         // ToArray runs the query inside the try. For example, an id whose emergency title is
         // "Fraktur" and whose entry has Seitigkeit="links" gives "Fraktur (links)". Without
         // Seitigkeit it gives just "Fraktur".
         iTitles = GetStudy(theStudyTitle).Element("Notfallarten").Elements("Notfallart").Select(aEmergency => String.Format("{0}{1}", GetEmergencyTitle(aEmergency.Attribute("Name")).Value, aEmergency.Attribute("Seitigkeit") == null ? "" : String.Format(" ({0})", aEmergency.Attribute("Seitigkeit").Value))).ToArray();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Emergency Display Titles to '{0}' failed.", theStudyTitle), anError); }
       return iTitles;
      }

     public IEnumerable<XElement> GetEmergencys(String theStudyTitle)
      {
       return GetEmergencys(theStudyTitle, null);
      }

     /// <summary>
     /// Puts the study's own emergency types first, then one entry per stress factor title, in the
     /// given order. Duplicates are not removed. A null array adds nothing.
     /// </summary>
     public IEnumerable<XElement> GetEmergencys(String theStudyTitle, String[] theMultipleEmergencyStressFactorTitles)
      { 
       try
        {
         List<XElement> iEmergencys = new List<XElement>();
         iEmergencys.AddRange(GetStudyEmergencys(theStudyTitle));
         if(theMultipleEmergencyStressFactorTitles != null) iEmergencys.AddRange(AddStressFactorEmergencys(theMultipleEmergencyStressFactorTitles));
         return iEmergencys;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Emergencys to '{0}' failed.", theStudyTitle), anError); }
      }

     /// <summary>
     /// Returns copies of the stored emergency types, so the added "Laterality" attribute never
     /// reaches the shared myEmergencys tree.
     /// </summary>
     private List<XElement> GetStudyEmergencys(String theStudyTitle)
      { 
       XElement[] iEmergencys;
       XElement[] iAttributes;
       List<XElement> iEmergencysList;
       try
        {
         iEmergencys = GetEmergencyTitles(theStudyTitle).Select(aEmergencyTitle => new XElement(GetEmergency(aEmergencyTitle.Value))).ToArray();
         // The study entries are paired with the copies by position. The copies come from
         // GetEmergencyTitles over the same list, so index t in both arrays refers to the same
         // study entry.
         iAttributes = GetStudy(theStudyTitle).Element("Notfallarten").Elements("Notfallart").ToArray();
         if(!(iEmergencys.Count() == iAttributes.Count())) throw new ArithmeticException(String.Format("Number of Emergency missmatch: {0}'D != {1}'D).", iEmergencys.Count(), iAttributes.Count()));
         for(Int32 t=0; t<iEmergencys.Count(); t++)
          { 
           // For example, when the second study entry has Seitigkeit="rechts", the second copy
           // gets Laterality="rechts". Entries without Seitigkeit add no attribute.
           if(iAttributes[t].Attribute("Seitigkeit") != null) iEmergencys[t].Add(new XAttribute("Laterality", iAttributes[t].Attribute("Seitigkeit").Value));
          }
         iEmergencysList = iEmergencys.ToList();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Emergencys from Study '{0}' failed.", theStudyTitle), anError); }
       return iEmergencysList;
      }

     /// <summary>
     /// Unlike GetStudyEmergencys, this adds the stored emergency elements themselves and not
     /// copies, so a caller that changes them changes the shared catalogue. An unknown title fails
     /// through GetEmergency.
     /// </summary>
     private List<XElement> AddStressFactorEmergencys(String[] theMultipleEmergencyStressFactorTitles)
      { 
       try
        {
         List<XElement> iEmergencys = new List<XElement>();
         foreach(String aTitle in theMultipleEmergencyStressFactorTitles)
          {
           iEmergencys.Add(GetEmergency(aTitle));
          }
         return iEmergencys;
        }
       catch(Exception anError) { throw new GarbeLor("Add emergencys required by stress factors failed.", anError); }
      }

     public Boolean HasLocations(String theStudyTitle)
      { 
       return GetStudy(theStudyTitle).Element("Notfallorte") == null ? false : true;
      }

     /// <summary>
     /// The pseudo location "allgemein" belongs to every study. Otherwise the title must be among
     /// the study's location titles, and a study without a "Notfallorte" element gives false.
     /// </summary>
     public Boolean IsLocationOfStudy(String theLocationTitle, String theStudyTitle)
      { 
       IEnumerable<XAttribute> iTitles;
       try
        {
         if(theLocationTitle == "allgemein") return true;
         iTitles = GetLocationTitles(theStudyTitle);
         return  iTitles == null ? false : iTitles.Where(aTitle => aTitle.Value == theLocationTitle).Count() == 0 ? false : true ;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Is Location of Story Book ('{0} / {1}') failed.", theStudyTitle, theLocationTitle), anError); }
      }

     public IEnumerable<XAttribute> GetLocationTitles(String theStudyTitle)
      { 
       IEnumerable<XAttribute> iTitles;
       try
        {
         // Returns null rather than an empty sequence when the study has no "Notfallorte" element.
         // Callers have to check for null.
         if(GetStudy(theStudyTitle).Element("Notfallorte") == null) return null;
         // The id-to-title lookup is deferred, so an unknown location id throws only while the
         // result is being enumerated.
         iTitles = GetStudy(theStudyTitle).Descendants("Notfallort").Select(aLocation => GetLocationTitle(aLocation.Attribute("Name")));
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Location Titles to '{0}' failed.", theStudyTitle), anError); }
       return iTitles;
      }

     public Boolean IsLocationTitle(String theLocationTitle)
      { 
       Boolean iValue;
       try
        {
         iValue = myLocations.Elements("Notfallort").Where(aLocation => aLocation.Attribute("Titel").Value == theLocationTitle).Count() == 0 ? false : true;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Is Location Title of title '{0}' failed.", theLocationTitle), anError); }
       return iValue;
      }

     public Boolean IsLocationId(String theLocationId)
      { 
       Boolean iValue;
       try
        {
         iValue = myLocations.Elements("Notfallort").Where(aLocation => aLocation.Attribute("Name").Value == theLocationId).Count() == 0 ? false : true;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Is Location ID of ID '{0}' failed.", theLocationId), anError); }
       return iValue;
      }

     /// <summary>
     /// The pseudo title "allgemein" is looked up as the location titled "-". Any other title must
     /// match exactly one location.
     /// </summary>
     public XElement GetLocationByTitle(String theLocationTitle)
      { 
       XElement iLocation;
       try
        {
         String iLocationTitle = theLocationTitle == "allgemein" ? "-" : theLocationTitle;
         iLocation = myLocations.Elements("Notfallort").Where(aLocation => aLocation.Attribute("Titel").Value == iLocationTitle).Single();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Location of title '{0}' failed.", theLocationTitle), anError); }
       return iLocation;
      }

     /// <summary>
     /// Searches every location's "SceneImage" for the given file name, which must match exactly
     /// once. X and Y are parsed with the invariant culture, so "12.5" reads as 12.5 whatever the
     /// system locale. A missing Place, X or Y element or attribute ends up as a GarbeLor.
     /// </summary>
     public Point GetLocationPicturePosition(String theLocationPictureFileName)
      { 
       XElement iTag;
       Double iX;
       Double iY;
       Point iLocationPosition;
       try
        {
         iTag = myLocations.Descendants("SceneImage").Where(aTag => aTag.Element("FileName").Value == theLocationPictureFileName).Single();
         iX = Double.Parse(iTag.Element("Place").Attribute("X").Value, CultureInfo.InvariantCulture);
         iY = Double.Parse(iTag.Element("Place").Attribute("Y").Value, CultureInfo.InvariantCulture);
         iLocationPosition = new Point(iX, iY);
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Location picture position related to picture file name '{0}' failed.", theLocationPictureFileName), anError); }
       return iLocationPosition;
      }

     /// <summary>
     /// Works on a deep copy, so the icon path and the script list are added only to the returned
     /// element and never to the shared location data.
     /// </summary>
     public XElement GetExtendedLocationByTitle(String theLocationTitle)
      { 
       try
        {
         XElement iLocation = new XElement(GetLocationByTitle(theLocationTitle));
         AddIconsRootDirectoryPath(iLocation);
         AddLocationScriptReferences(iLocation);
         return iLocation;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get extended Location of title '{0}' failed.", theLocationTitle), anError); }
      }

     public IEnumerable<XAttribute> GetStudyTitles(String theLocationTitle)
      { 
       IEnumerable<XElement> iStudys;
       IEnumerable<XAttribute> iTitles;
       try
        {
         String iLocationName = GetLocationByTitle(theLocationTitle).Attribute("Name").Value;
         // Matches studies that name the location id exactly once among their "Notfallort"
         // descendants. A study that lists it twice is not matched.
         iStudys = myStudys.Elements("Fallbeispiel").Where(aStudy => aStudy.Descendants("Notfallort").Where(aLocation => aLocation.Attribute("Name").Value == iLocationName).Count() == 1);
         // Returns null instead of an empty sequence when no study uses the location. The returned
         // attributes are still a deferred query over myStudys.
         iTitles = iStudys.Count() > 0 ? iStudys.Attributes("Titel") : null;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Study Titles to '{0}' failed.", theLocationTitle), anError); }
       return iTitles;
      }

     /// <summary>
     /// The lookup is by display title ("Titel"), and exactly one emergency type must match. The
     /// returned element is the stored one, not a copy.
     /// </summary>
     public XElement GetEmergency(String theEmergencyTitle)
      { 
       XElement iEmergency;
       try
        {
         iEmergency = myEmergencys.Elements("Notfallart").Where(aEmergency => aEmergency.Attribute("Titel").Value == theEmergencyTitle).Single();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Emergency '{0}' failed.", theEmergencyTitle), anError); }
       return iEmergency;
      }

     public XElement GetEmergencyFromFile(String theEmergencyTitle, String theOrigin)
      { 
       try
        {
         XElement iEmergency = XElement.Load(GetStudy(theEmergencyTitle).Attribute("DataFilePath").Value);
         iEmergency.Add(new XAttribute("Origin", theOrigin), new XAttribute("DataFilePath", GetStudy(theEmergencyTitle).Attribute("DataFilePath").Value));
         return iEmergency;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Emergency from File '{0}' failed.", theEmergencyTitle), anError); }
      }

     public Boolean IsEmergencyTitle(String theEmergencyTitle)
      { 
       Boolean iValue;
       try
        {
         iValue = myEmergencys.Elements("Notfallart").Where(aEmergency => aEmergency.Attribute("Titel").Value == theEmergencyTitle).Count() == 0 ? false : true;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Is Emergency Title of title '{0}' failed.", theEmergencyTitle), anError); }
       return iValue;
      }

     public Boolean IsEmergencyId(String theEmergencyId)
      { 
       Boolean iValue;
       try
        {
         iValue = myEmergencys.Elements("Notfallart").Where(aEmergency => aEmergency.Attribute("Name").Value == theEmergencyId).Count() == 0 ? false : true;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Is Emergency ID of ID '{0}' failed.", theEmergencyId), anError); }
       return iValue;
      }

     /// <summary>
     /// These emergency origin checks work like the study ones. A missing Origin gives false, and
     /// an unknown title throws from GetEmergency.
     /// </summary>
     public Boolean IsEmergencyFileDefined(String theEmergencyTitle)
      { 
       if(GetEmergency(theEmergencyTitle).Attribute("Origin") != null) return (GetEmergency(theEmergencyTitle).Attribute("Origin").Value == "File" ) ? true : false;
       return false;
      }

     public Boolean IsEmergencyUserDefined(String theEmergencyTitle)
      { 
       if(GetEmergency(theEmergencyTitle).Attribute("Origin") != null) return (GetEmergency(theEmergencyTitle).Attribute("Origin").Value == "User" ) ? true : false;
       return false;
      }

     public Boolean IsEmergencyDublette(String theEmergencyTitle)
      { 
       if(GetEmergency(theEmergencyTitle).Attribute("Origin") != null) return (GetEmergency(theEmergencyTitle).Attribute("Origin").Value == "Dublette" ) ? true : false;
       return false;
      }

     public Boolean IsEmergencyFaulty(String theEmergencyTitle)
      { 
       if(GetEmergency(theEmergencyTitle).Attribute("Origin") != null) return (GetEmergency(theEmergencyTitle).Attribute("Origin").Value == "Error" ) ? true : false;
       return false;
      }

     public String GetEmergencyOrigin(String theEmergencyTitle)
      { 
       try
        {
         // Emergency types from Notfallarten.xml have no Origin, so the fixed string "ValleVan" is
         // returned for them.
         if(GetEmergency(theEmergencyTitle).Attribute("Origin") == null) return "ValleVan";
         return GetEmergency(theEmergencyTitle).Attribute("Origin").Value;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get origin of Emergency '{0}' failed.", theEmergencyTitle), anError); }
      }

     /// <summary>
     /// Each of these three getters returns the "Expression" children of one group. The group
     /// element must exist, which UnloadExtensionData guarantees by creating all three groups
     /// empty.
     /// </summary>
     public IEnumerable<XElement> GetLocationExpressions() 
      { 
       return myExpressions.Element("LocationExtensions").Elements("Expression");
      }

     public IEnumerable<XElement> GetQualificationExpressions() 
      { 
       return myExpressions.Element("QualificationExtensions").Elements("Expression");
      }

     public IEnumerable<XElement> GetAdjustmentExpressions() 
      { 
       return myExpressions.Element("AdjustmentExtensions").Elements("Expression");
      }

     public IEnumerable<XElement> ExtensionsTreatments 
      { 
       // Keeps the expressions whose "OperantT" text contains "/Treatment/MedicalAid/" and returns
       // the "Statement" elements under their "OperantS". An expression without "OperantT" makes
       // the enumeration throw.
       get { return myExpressions.Descendants("Expression").Where(aExpression => aExpression.Element("OperantT").Value.Contains("/Treatment/MedicalAid/")).Elements("OperantS").Elements("Statement");}
      }

     public XAttribute GetStudyTitle(XAttribute theMedicalRecordType)
      { 
       try
        {
         // Maps the medical record type to a display word. Any other value raises
         // ArgumentOutOfRangeException, which is rethrown as GarbeLor.
         if(theMedicalRecordType.Value == "Study") return new XAttribute("Title", "Fall");
         else if(theMedicalRecordType.Value == "Training") return new XAttribute("Title", "Training");
         else if(theMedicalRecordType.Value == "Disaster") return new XAttribute("Title", "Übung");
         else throw new System.ArgumentOutOfRangeException();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Story Book Title from Medical Record Type '{0}' failed.", theMedicalRecordType), anError); }
      }

     public XAttribute GetEmergencyTitle(XAttribute theEmergencyId)
      { 
       XAttribute iEmergencyTitle;
       try
        {
         // Converts an emergency id to the stored "Titel" attribute, and GetEmergencyId below
         // converts the other way. Both need exactly one match.
         iEmergencyTitle = myEmergencys.Elements("Notfallart").Where(aEmergency => aEmergency.Attribute("Name").Value == theEmergencyId.Value).Single().Attribute("Titel");
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Emergency Title from ID '{0}' failed.", theEmergencyId), anError); }
       return iEmergencyTitle;
      }

     public XAttribute GetEmergencyId(XAttribute theEmergencyTitle)
      { 
       XAttribute iEmergencyId;
       try
        {
         iEmergencyId = myEmergencys.Elements("Notfallart").Where(aEmergency => aEmergency.Attribute("Titel").Value == theEmergencyTitle.Value).Single().Attribute("Name");
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Emergency ID from Title '{0}' failed.", theEmergencyTitle), anError); }
       return iEmergencyId;
      }

     public XAttribute GetLocationTitle(XAttribute theLocationId)
      { 
       XAttribute iLocationTitle;
       try
        {
         iLocationTitle = myLocations.Elements("Notfallort").Where(aLocation => aLocation.Attribute("Name").Value == theLocationId.Value).Single().Attribute("Titel");
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Location Title from ID '{0}' failed.", theLocationId), anError); }
       return iLocationTitle;
      }

     public XAttribute GetLocationId(XAttribute theLocationTitle)
      { 
       XAttribute iLocationId;
       try
        {
         iLocationId = myLocations.Elements("Notfallort").Where(aLocation => aLocation.Attribute("Titel").Value == theLocationTitle.Value).Single().Attribute("Name");
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Location ID from Title '{0}' failed.", theLocationTitle), anError); }
       return iLocationId;
      }

     /// <summary>
     /// String form of GetLocationId. It returns the "Name" value of the one location whose "Titel"
     /// matches.
     /// </summary>
     public String GetLocationId(String theLocationTitle)
      { 
       String iLocationId;
       try
        {
         iLocationId = myLocations.Elements("Notfallort").Where(aLocation => aLocation.Attribute("Titel").Value == theLocationTitle).Single().Attribute("Name").Value;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get identifier (Name) of display text (Titel) '{0}' failed.", theLocationTitle), anError); }
       return iLocationId;
      }

     public String GetPartDisplayName(String thePartId)
      { 
       try
        {
         // Only the two part ids shown are known. Any other id fails with a GarbeLor wrapping
         // ArgumentOutOfRangeException.
         if(thePartId == "Patient") return "Patient";
         else if(thePartId == "Bystander") return "Statist";
         else throw new System.ArgumentOutOfRangeException();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Part Display Name from Id '{0}' failed.", thePartId), anError); }
      }

     public String GetLateralityCode(String theLateralityTitle)
      { 
       try
        {
         // For example, "links" gives "link" and "rechts" gives "recht".
         // IsLateralityTitleApplicable below tells which inputs this accepts.
         if(theLateralityTitle == "links") return "link";
         else if(theLateralityTitle == "rechts") return "recht";
         else throw new System.ArgumentOutOfRangeException();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Get Laterality Code from Title '{0}' failed.", theLateralityTitle), anError); }
      }

     public Boolean IsLateralityTitleApplicable(String theLateralityTitle)
      { 
       if(theLateralityTitle == "links") return true;
       else if(theLateralityTitle == "rechts") return true;
       return false;
      }

     /// <summary>
     /// The base files are always reloaded, which replaces all four trees and drops anything added
     /// at run time. Customer data is merged only when the code does not run inside an ASP.NET host
     /// (HostingEnvironment.IsHosted is false).
     /// </summary>
     public void LoadData()
      { 
       try
        {
         LoadApplicationData();
         // This must come after LoadApplicationData, because the customer loaders add to myStudys
         // and myEmergencys, which are null until then.
         if(!HostingEnvironment.IsHosted) LoadCustomerApplicationData();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Load Studys data failed. {0}", anError.Message), anError); }
      }

     public void ReloadData()
      { 
       try
        {
         LoadData();
        }
       catch(Exception anError) { throw new GarbeLor("Reload Studys data failed.", anError); }
      }

     /// <summary>
     /// The title is read from the file first. An existing study with that title is removed, so the
     /// file replaces it instead of being added under a numbered title.
     /// </summary>
     public void LoadStudyFileData(String theFilePath, String theOrigin, String theContainerFilePath = null)
      { 
       try
        {
         String iTitle = GetStudyFileStudyTitle(theFilePath);
         if(Instance.IsStudyTitle(iTitle)) Instance.RemoveStudy(iTitle);
         Instance.AddStudy(theFilePath, theOrigin, theContainerFilePath);
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Load XML specification file '{0}' to studies failed.", theFilePath), anError); }
      }

     /// <summary>
     /// Never throws for a bad file. Load and check failures are recorded in the study list, either
     /// as the loaded study with Origin "Error" or, on an exception, as a placeholder named after
     /// the file. HasStudyErrors and IsStudyFaulty then report them.
     /// </summary>
     public void AddStudy(String theFilePath, String theOrigin, String theContainerFilePath = null)
      { 
       XDocument iStudy = null;
       try
        {
         iStudy = XDocument.Load(theFilePath);
         if(iStudy.Root.Name.ToString() != "Fallbeispiel") throw new GarbeLor(String.Format("Study root tag is '{0}', but 'Fallbeispiel' expected.", iStudy.Root.Name.ToString()));
         if(iStudy.Root.Attribute("Titel") == null || iStudy.Root.Attribute("Titel").Value.Trim() == "") throw new GarbeLor("Study title (tag 'Titel') missing or empty.");
         // When the title is already taken, the study is renamed, for example "Sturz" to "Sturz
         // [01]", so that GetStudy keeps finding exactly one match for each title.
         if(IsStudyTitle(iStudy.Root.Attribute("Titel").Value)) iStudy.Root.Attribute("Titel").Value = GetUniqueStudyTitle(iStudy.Root.Attribute("Titel").Value);
         if(theContainerFilePath != null) iStudy.Root.Add(new XAttribute("ContainerFilePath", theContainerFilePath));
         // The study counts as faulty when Study.IsValid or Study.IsGood returns false, or when
         // any emergency id it names fails Emergency.AreAllEmergencyIdsApplicable.
         if(!Study.IsValid(iStudy.Root) || !Study.IsGood(iStudy.Root) || !Emergency.AreAllEmergencyIdsApplicable(iStudy.Descendants("Notfallart").Select(aEmergency => aEmergency.Attribute("Name"))))
          {
           iStudy.Root.Add(new XAttribute("Origin", "Error"), new XAttribute("DataFilePath", new FileInfo(theFilePath).FullName), new XElement("Errors", new XElement("Error", "Check (validation or inspection) study definition failed.")));
          }
         else
          {
           iStudy.Root.Add(new XAttribute("Origin", theOrigin), new XAttribute("DataFilePath", new FileInfo(theFilePath).FullName));
          }
        }
       catch(Exception anError)
        {
         // The placeholder uses the file name as both Name and Titel and keeps the exception
         // message as its single error.
         iStudy = new XDocument(new XElement("Fallbeispiel", new XAttribute("Name", new FileInfo(theFilePath).Name), new XAttribute("Titel", new FileInfo(theFilePath).Name), new XElement("Errors", new XElement("Error", anError.Message))));
         iStudy.Root.Add(new XAttribute("Origin", "Error"), new XAttribute("DataFilePath", new FileInfo(theFilePath).FullName));
        }
       myStudys.Add(iStudy.Root);
      }

     /// <summary>
     /// Unlike the file-based overload, this throws for an unknown emergency id, does not rename
     /// duplicate titles and does not copy the element. The caller's element itself joins the list.
     /// </summary>
     public void AddStudy(XElement theStudy, String theOrigin)
      { 
       try
        {
         if(!Emergency.AreAllEmergencyIdsApplicable(theStudy.Descendants("Notfallart").Select(aEmergency => aEmergency.Attribute("Name")))) throw new GarbeLor(String.Format("Die im Fallbeispiel verwendete Notfallart-Identifikation (Name) '{0}' ist falsch geschrieben, konnte nicht geladen werden oder steht nicht zur Verfügung.", Emergency.GetNotApplicableEmergencyId(theStudy.Descendants("Notfallart").Select(aEmergency => aEmergency.Attribute("Name")))));
         theStudy.Add(new XAttribute("Origin", theOrigin));
         myStudys.Add(theStudy);
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Add Study '{0}' failed.", theStudy.Attribute("Titel").Value), anError); }
      }

     public void RemoveStudy(String theStudyTitle)
      { 
       try
        {
         // Exactly one study must have the title. The element is taken out of myStudys.
         myStudys.Elements("Fallbeispiel").Where(aStudy => aStudy.Attribute("Titel").Value == theStudyTitle).Single().Remove();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Remove Study '{0}' failed.", theStudyTitle), anError); }
      }

     public void AddEmergency(XElement theEmergency, String theOrigin)
      { 
       try
        {
         theEmergency.Add(new XAttribute("Origin", theOrigin));
         myEmergencys.Add(theEmergency);
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Add Emergency '{0}' failed.", theEmergency.Attribute("Titel").Value), anError); }
      }

     public void RemoveEmergency(String theEmergencyTitle)
      { 
       try
        {
         myEmergencys.Elements("Notfallart").Where(aEmergency => aEmergency.Attribute("Titel").Value == theEmergencyTitle).Single().Remove();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Remove Emergency '{0}' failed.", theEmergencyTitle), anError); }
      }

     /// <summary>
     /// Replaces the extensions with three empty groups, so the expression getters return empty
     /// sequences instead of throwing.
     /// </summary>
     public void UnloadExtensionData() 
      {
       try
        {
         myExpressions = new XElement("MedicalCaseExtensions", new XElement("LocationExtensions"), new XElement("QualificationExtensions"), new XElement("AdjustmentExtensions"));
        }
       catch(Exception anError) { throw new GarbeLor("Unload Extension Data (Medical Case Extensions and Stress Factors) failed.", anError); }
      }


     #region private behaviour
     private void LoadApplicationData()
      { 
       try
        {
         // The four base files load in this order. A failure stops the sequence, so fields set
         // before the failure hold new data and the rest keep their old values.
         myStudys = LoadStudysData();
         myEmergencys = LoadEmergencysData();
         myLocations = LoadLocationsData();
         myExpressions = LoadExpressionsData();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Load application data files failed using application root directory '{0}'. {1}", PathProvider.Instance.ApplicationRootDirectoryPath, anError.Message), anError); }
      }

     private XElement LoadStudysData()
      { 
       try
        {
         return XElement.Load(String.Format("{0}\\Data\\MedicalCases\\Fallbeispiele.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Load study data 'Fallbeispiele.xml' failed. {0}", anError.Message), anError); }
      }

     private XElement LoadEmergencysData()
      { 
       try
        {
         return XElement.Load(String.Format("{0}\\Data\\MedicalCases\\Notfallarten.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Load emergencys data 'Notfallarten.xml' failed. {0}", anError.Message), anError); }
      }

     private XElement LoadLocationsData() 
      { 
       try
        {
         XElement iLocationsData = XElement.Load(String.Format("{0}\\Data\\MedicalCases\\Notfallorte.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
         // Every location root carries the icons directory as an attribute, whether or not scene
         // images are merged.
         iLocationsData.Add(new XAttribute("IconsDirectoryPath", PathProvider.Instance.IconsDirectoryPath));
         if(!HostingEnvironment.IsHosted)
          {
           if(File.Exists(LocationSceneImagesSpecificationFilePath)) AddSceneImagesData(iLocationsData, XElement.Load(LocationSceneImagesSpecificationFilePath));
          }
         return iLocationsData;
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Load locations data failed. {0}", anError.Message), anError); }
      }

     String LocationSceneImagesSpecificationFilePath
      { 
       get { return String.Format("{0}\\Notfallorte\\LocationSceneImages.xml", PathProvider.Instance.ImagesRootDirectoryPath);}
      }

     /// <summary>
     /// For each scene image entry, merges its "Address" attribute and "SceneImages" element into
     /// the location with the same "Name". Exactly one location must match each entry. Attributes
     /// and elements that already have a parent are cloned by LINQ to XML when added, so the source
     /// tree stays unchanged.
     /// </summary>
     private void AddSceneImagesData(XElement theLocationsData, XElement theSceneImagesData)
      { 
       theLocationsData.Add(new XAttribute(theSceneImagesData.Attribute("Address")));
       foreach(XElement aSceneImagesData in theSceneImagesData.Elements("Notfallort"))
        {
         XElement iLocation = theLocationsData.Elements("Notfallort").Where(aItem => aItem.Attribute("Name").Value == aSceneImagesData.Attribute("Name").Value).Single();
         iLocation.Add(theSceneImagesData.Attribute("Address"));
         iLocation.Add(aSceneImagesData.Element("SceneImages"));
        }
      }

     private XElement LoadExpressionsData() 
      { 
       try
        {
         return XElement.Load(String.Format("{0}\\Data\\MedicalCases\\MedicalCaseExtensions.xml", PathProvider.Instance.ApplicationRootDirectoryPath));
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Load expressions 'MedicalCaseExtensions.xml' data failed. {0}", anError.Message), anError); }
      }

     private void LoadCustomerApplicationData()
      {   
       try
        {
         // Sources are merged in the order archive, pool, user, and each is skipped when its flag
         // is off or its directory is missing. Because titles are renamed on collision, a later
         // source gets the numbered title when a title is already taken.
         if(WithArchiveData && Directory.Exists(String.Format("{0}\\Data-Archive", PathProvider.Instance.ApplicationRootDirectoryPath))) AddArchiveData();
         if(WithPoolData && Directory.Exists(String.Format("{0}\\Data-Pool\\Fallbeispiele", PathProvider.Instance.ApplicationRootDirectoryPath))) AddPoolData();
         if(WithUserData && Directory.Exists(String.Format("{0}\\Data-User\\Fallbeispiele", PathProvider.Instance.ApplicationRootDirectoryPath))) AddUserData();
        }
       catch(Exception anError) { throw new GarbeLor(String.Format("Load customer data files failed using application root directory '{0}'. {1}", PathProvider.Instance.ApplicationRootDirectoryPath, anError.Message), anError); }
      }

     private void AddArchiveData()
      { 
       try
        {
         String[] iDirectories = Directory.GetDirectories(String.Format("{0}\\Data-Archive", PathProvider.Instance.ApplicationRootDirectoryPath));
         // Each archive subdirectory is processed on its own, emergency files before study files.
         // The archive search also looks into nested folders, while pool and user look only at the
         // top folder.
         foreach(String aDirectory in iDirectories)
          {
           AddArchiveEmergencys(aDirectory);
           AddArchiveStudys(aDirectory);
          }
        }
       catch(Exception anError) { throw new GarbeLor("Add archive data to application data failed.", anError); }
      }

     private void AddArchiveEmergencys(String theDirectoryPath)
      { 
       try
        {
         String[] iFiles = Directory.GetFiles(theDirectoryPath, "Notfallart--*.xml", SearchOption.AllDirectories);
         foreach(String aFile in iFiles)
          {
           AddEmergency(aFile, "Archive");
          }
        }
       catch(Exception anError) { throw new GarbeLor("Add archive data emergencys to emergencys application data failed.", anError); }
      }

     private void AddArchiveStudys(String theDirectoryPath)
      { 
       try
        {
         String[] iFiles = Directory.GetFiles(theDirectoryPath, "Fallbeispiel--*.xml", SearchOption.AllDirectories);
         foreach(String aFile in iFiles)
          {
           AddStudy(aFile, "Archive");
          }
        }
       catch(Exception anError) { throw new GarbeLor("Add archive data study story books to studys application data failed.", anError); }
      }

     private void AddPoolData()
      { 
       try
        {
         AddPoolEmergencys();
         AddPoolStudys();
        }
       catch(Exception anError) { throw new GarbeLor("Add pool data to application data failed.", anError); }
      }

     private void AddPoolEmergencys()
      { 
       try
        {
         String[] iFiles = Directory.GetFiles(String.Format("{0}\\Data-Pool\\Fallbeispiele", PathProvider.Instance.ApplicationRootDirectoryPath), "Notfallart--*.xml");
         foreach(String aFile in iFiles)
          {
           AddEmergency(aFile, "Pool");
          }
        }
       catch(Exception anError) { throw new GarbeLor("Add pool data emergencys to emergencys application data failed.", anError); }
      }

     private void AddPoolStudys()
      { 
       try
        {
         String[] iFiles = Directory.GetFiles(String.Format("{0}\\Data-Pool\\Fallbeispiele", PathProvider.Instance.ApplicationRootDirectoryPath), "Fallbeispiel--*.xml");
         foreach(String aFile in iFiles)
          {
           AddStudy(aFile, "Pool");
          }
        }
       catch(Exception anError) { throw new GarbeLor("Add pool data study story books to studys application data failed.", anError); }
      }

     private void AddUserData()
      { 
       try
        {
         AddUserEmergencys();
         AddUserStudys();
        }
       catch(Exception anError) { throw new GarbeLor("Add user data to application data failed.", anError); }
      }

     private void AddUserEmergencys()
      { 
       try
        {
         String[] iFiles = Directory.GetFiles(String.Format("{0}\\Data-User\\Fallbeispiele", PathProvider.Instance.ApplicationRootDirectoryPath), "Notfallart--*.xml");
         foreach(String aFile in iFiles)
          {
           AddEmergency(aFile, "User");
          }
        }
       catch(Exception anError) { throw new GarbeLor("Add user data emergencys to emergencys application data failed.", anError); }
      }

     private void AddUserStudys()
      { 
       try
        {
         String[] iFiles = Directory.GetFiles(String.Format("{0}\\Data-User\\Fallbeispiele", PathProvider.Instance.ApplicationRootDirectoryPath), "Fallbeispiel--*.xml");
         foreach(String aFile in iFiles)
          {
           AddStudy(aFile, "User");
          }
        }
       catch(Exception anError) { throw new GarbeLor("Add user data study story books to studys application data failed.", anError); }
      }

     private void AddEmergency(String theFilePath, String theOrigin)
      { 
       XDocument iEmergency = null;
       try
        {
         iEmergency = XDocument.Load(theFilePath);
         if(iEmergency.Root.Name.ToString() != "Notfallart") throw new GarbeLor(String.Format("Emergency root tag is '{0}', but 'Notfallart' expected.", iEmergency.Root.Name.ToString()));
         if(iEmergency.Root.Attribute("Titel") == null || iEmergency.Root.Attribute("Titel").Value.Trim() == "") throw new GarbeLor("Emergency title (tag 'Titel') missing or empty.");
         if(iEmergency.Root.Attribute("Name") == null || iEmergency.Root.Attribute("Name").Value.Trim() == "") throw new GarbeLor("Emergency identifier (tag 'Name') missing or empty.");
         // A duplicate emergency title leads to renaming plus a default study marked "Dublette".
         // Otherwise a default study with the given origin is built. Either way the study records
         // this file's full path.
         XElement iStudy = IsEmergencyTitle(iEmergency.Root.Attribute("Titel").Value) ? UnifyEmergencyAndGetRelatedDefaultStudy(iEmergency.Root, theFilePath) : GetDefaultStudy(iEmergency.Root, theFilePath, theOrigin);
         if(!Emergency.IsValid(iEmergency.Root) || !Emergency.IsGood(iEmergency.Root))
          {
           iEmergency.Root.Add(new XAttribute("Origin", "Error"), new XAttribute("DataFilePath", new FileInfo(theFilePath).FullName));
           // Both study builders add an Origin attribute, so this assignment always finds one.
           // Marking the study faulty lets the user interface report an emergency that fails its
           // checks.
           iStudy.Attribute("Origin").Value = "Error";
           iStudy.Add(new XElement("Errors", new XElement("Error", "Check (validation or inspection) emergency definition failed.")));
          }
         else
          {
           iEmergency.Root.Add(new XAttribute("Origin", theOrigin), new XAttribute("DataFilePath", new FileInfo(theFilePath).FullName));
          }
         // The emergency is added even when it was marked "Error". Only an exception keeps it out
         // of myEmergencys.
         myEmergencys.Add(iEmergency.Root);
         myStudys.Add(iStudy);
        }
       catch(Exception anError)
        {
         // On any exception, only a placeholder study named after the file is recorded. The
         // emergency itself is not added.
         XElement iStudy = new XElement("Fallbeispiel", new XAttribute("Name", new FileInfo(theFilePath).Name), new XAttribute("Titel", new FileInfo(theFilePath).Name), new XElement("Errors", new XElement("Error", anError.Message)));
         iStudy.Add(new XAttribute("Origin", "Error"), new XAttribute("DataFilePath", new FileInfo(theFilePath).FullName));
         myStudys.Add(iStudy);
        }
      }

     /// <summary>
     /// Strips an existing two-digit suffix, then tries the suffixes " [01]", " [02]" and so on.
     /// For example, "Sturz [01]" with "Sturz [01]" and "Sturz [02]" taken gives "Sturz [03]".
     /// </summary>
     private String GetUniqueStudyTitle(String theStudyTitle)
      {   
       Int32 iNo = 1;
       String iUniqueTitle;
       String iTitle;
       while(true)
        {
         iTitle = String.Format("{0} [{1}]", Regex.Replace(theStudyTitle, " [[][0-9][0-9][]]$", ""), iNo.ToString("00"));
         if(!IsStudyTitle(iTitle))
          {
           iUniqueTitle = iTitle;
           break;
          }
         iNo += 1;
        }
       return iUniqueTitle;
      }

     /// <summary>
     /// Tries "&lt;title&gt; (Dublette 1)", then "&lt;title&gt; (Dublette 2)" and so on, until no
     /// emergency type has that title.
     /// </summary>
     private String GetUniqueEmergencyTitle(String theEmergencyTitle)
      {   
       Int32 iNo = 1;
       String iUniqueTitle;
       String iTitle;
       while(true)
        {
         iTitle = String.Format("{0} (Dublette {1})", theEmergencyTitle, iNo.ToString());
         if(!IsEmergencyTitle(iTitle))
          {
           iUniqueTitle = iTitle;
           break;
          }
         iNo += 1;
        }
       return iUniqueTitle;
      }

     /// <summary>
     /// Works like the title version, with the id form "&lt;id&gt;--Dublette01",
     /// "&lt;id&gt;--Dublette02" and so on, checked against the existing "Name" ids.
     /// </summary>
     private String GetUniqueEmergencyId(String theEmergencyId)
      {   
       Int32 iNo = 1;
       String iUniqueId;
       String iId;
       while(true)
        {
         iId = String.Format("{0}--Dublette{1}", theEmergencyId, iNo.ToString("00"));
         if(!IsEmergencyId(iId))
          {
           iUniqueId = iId;
           break;
          }
         iNo += 1;
        }
       return iUniqueId;
      }

     /// <summary>
     /// The original title is read before the rename and stored on the study as "EmergencyTitle",
     /// so the duplicate can be traced back to the title it clashed with.
     /// </summary>
     private XElement UnifyEmergencyAndGetRelatedDefaultStudy(XElement theEmergency, String theFilePath)
      {
       String iEmergencyTitleBase = theEmergency.Attribute("Titel").Value;
       theEmergency.Attribute("Titel").Value = GetUniqueEmergencyTitle(iEmergencyTitleBase);
       theEmergency.Attribute("Name").Value = GetUniqueEmergencyId(theEmergency.Attribute("Name").Value);
       XElement iStudy = Study.CreateDefaultStudy(theEmergency);
       iStudy.Add(new XAttribute("Origin", "Dublette"), new XAttribute("EmergencyTitle", iEmergencyTitleBase), new XAttribute("DataFilePath", new FileInfo(theFilePath).FullName));
       return iStudy;
      }

     private XElement GetDefaultStudy(XElement theEmergency, String theFilePath, String theOrigin)
      {   
       XElement iStudy = Study.CreateDefaultStudy(theEmergency);
       iStudy.Add(new XAttribute("Origin", theOrigin), new XAttribute("DataFilePath", new FileInfo(theFilePath).FullName));
       return iStudy;
      }

     private void AddIconsRootDirectoryPath(XElement theLocation)
      { 
       // AddFirst puts the icon path before all existing children of the location copy.
       theLocation.AddFirst(new XElement("IconsRootDirectoryPath", PathProvider.Instance.IconsDirectoryPath));
      }

     private void AddLocationScriptReferences(XElement theLocation)
      { 
       if(Instance.GetStudyTitles(theLocation.Attribute("Titel").Value) != null)
        {
         XElement iScripts = new XElement("Scripts");
         foreach(XAttribute aTitle in Instance.GetStudyTitles(theLocation.Attribute("Titel").Value).OrderBy(aTitle => aTitle.Value))
          {
           // For example, study "Sturz" at location "Halle" gives the identifier
           // "StudyScriptByTitleChain::Sturz.Halle.Sanitätsdienst (San).rechts". The scripts are
           // ordered by study title.
           iScripts.Add(new XElement("Script", new XAttribute("Title", aTitle.Value), new XAttribute("UniformDocumentIdentifier", String.Format("StudyScriptByTitleChain::{0}.{1}.Sanitätsdienst (San).rechts", aTitle.Value, theLocation.Attribute("Titel").Value))));
          }
         theLocation.Add(iScripts); 
        }
      }

     private string GetStudyFileStudyTitle(String theFilePath)
      {
       // Only the root "Titel" is read. A missing attribute throws here, and LoadStudyFileData
       // rethrows it.
       XElement iStudy = XElement.Load(theFilePath); 
       return iStudy.Attribute("Titel").Value;
      }
     #endregion

    }
  }
