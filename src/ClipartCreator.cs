/*
 * Updates one family section of the clipart register Data\Images\Cliparts.xml. The calls must run
 * in order: OpenRegister loads the file, restamps its Version attribute and empties the named
 * family element, AddToRegister appends Clipart entries to it, and CloseRegister saves the whole
 * document back. myRegister carries the family element between calls, and every failure is
 * rethrown as GarbeLor with the original exception as inner exception.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace TorneNex.SymeLix
  {
  public class ClipartCreator : ProductDataCreator
    {
    /// <summary>
    /// Stays null until OpenRegister succeeds, so calling AddToRegister or CloseRegister first
    /// throws, and that error is rewrapped as GarbeLor.
    /// </summary>
    private XElement myRegister = null;

    public ClipartCreator(DataCreationController theController) : base(theController)
      {
      }

    /// <summary>
    /// open a clipart register of a given clipart family (e.g. .d. IGeL-Leistung) to prepare the cliparts register for updates
    /// </summary>
    /// <param name="theClipartFamily"></param>
    public void OpenRegister(string theClipartFamily)
      {
      try
        {
        ProtocolMajorAction(string.Format("- open clipart register to update clipart family '{0}'", theClipartFamily));
        var document = XElement.Load(@"Data\Images\Cliparts.xml");
        document.Attribute("Version").Value = DateTime.Now.ToString("yyyy-MM-dd");
        // Element returns null for an unknown family, which makes RemoveAll throw. RemoveAll also
        // strips the family element's attributes, not only its child entries.
        myRegister = document.Element(theClipartFamily);
        myRegister.RemoveAll();
        }
      catch(Exception ex)
        {
        throw new GarbeLor(string.Format("Open clipart register to update family '{0}' failed.", theClipartFamily), ex);
        }
      }

    public void CloseRegister()
      {
      try
        {
        ProtocolMajorAction(string.Format("- close clipart register '{0}' after update", new FileInfo(@"Data\Images\Cliparts.xml").FullName));
        // Saving through Parent writes the whole loaded root, so the new Version and all untouched
        // families are kept in the file.
        myRegister.Parent.Save(@"Data\Images\Cliparts.xml");
        }
      catch(Exception ex)
        {
        throw new GarbeLor("Close clipart register after update failed.", ex);
        }
      }

    public void AddToRegister(string theTitle, string theIdentifier, string theFileName)
      {
      try
        {
        myRegister.Add(new XElement("Clipart", new XAttribute("Title", theTitle), new XAttribute("UniformClipartIdentifier", theIdentifier), new XAttribute("FileName", theFileName)));
        }
      catch(Exception ex)
        {
        throw new GarbeLor(string.Format("Add clipart with identifier '{0}' to clipart register failed.", theIdentifier), ex);
        }
      }
    }
  }
