/*
 * Reads topic settings from a DOM XmlElement: whether it names a document directly through a
 * UniformDocumentIdentifier attribute or through a TopicGenerator child, and the
 * TopicDataGenerator fields beneath that child. Each public property calls a private getter that
 * queries the element afresh, so nothing is cached and changes to the element show on the next
 * read. Getters return null when the attribute or TopicGenerator child they depend on is absent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.XPath;


namespace TorneNex.SymeLix
{
  public class TopicGenerator
  {
    #region properties...
    /// <summary>
    /// The constructor stores this unchecked, so a null element makes every property throw on first
    /// read.
    /// </summary>
    private XmlElement myItem = null;
    #endregion


    #region construction and destruction...
    public TopicGenerator(XmlElement theItem)
    {
      myItem = theItem;
    }
    #endregion


    #region attributes...
    #region public...
    public bool HasTopic
    {
      get { return GetHasTopicFlag(); }
    }

    public bool HasTopicDataGenerator
    {
      get { return GetHasTopicDataGeneratorFlag(); }
    }


    public string UniformDocumentIdentifier
    {
      get { return GetUniformDocumentIdentifier(); }
    }

    public string UniformDocumentIdentifierPrefix
    {
      get { return GetUniformDocumentIdentifierPrefix(); }
    }


    public string DataGeneratorTransformerName
    {
      get { return GetDataGeneratorTransformerName(); }
    }

    public string DataGeneratorTransformerItemType
    {
      get { return GetDataGeneratorTransformerItemType(); }
    }

    public string DataGeneratorTransformerItemTitle
    {
      get { return GetDataGeneratorTransformerItemTitle(); }
    }

    public string DataGeneratorTransformerSectionName
    {
      get { return GetDataGeneratorTransformerSectionName(); }
    }

    public string DataGeneratorTransformerXhtmlFilePath
    {
      get { return GetDataGeneratorTransformerXhtmlFilePath(); }
    }
    #endregion
    #endregion


    #region methods...
    #region helper methods...
    /// <summary>
    /// Private, so no instance can exist without a wrapped element.
    /// </summary>
    private TopicGenerator()
    {

    }

    /// <summary>
    /// HasAttribute is checked first because GetAttribute returns an empty string, not null, for a
    /// missing attribute; this keeps an absent identifier distinct from an empty one.
    /// </summary>
    private string GetUniformDocumentIdentifier()
    {
      if (myItem.HasAttribute("UniformDocumentIdentifier"))
        return myItem.GetAttribute("UniformDocumentIdentifier");
      else
        return null;
    }

    /// <summary>
    /// The identifier wins over the generator: "Abc::Def" yields "Abc", and an identifier without
    /// "::" is returned whole. Only without an identifier is the prefix read from the
    /// TopicGenerator attribute, which must then exist, since SelectSingleNode returns null for a
    /// missing node and reading Value would throw.
    /// </summary>
    private string GetUniformDocumentIdentifierPrefix()
    {
      if (UniformDocumentIdentifier != null)
        return UniformDocumentIdentifier.Split(new string[] { "::" }, StringSplitOptions.None)[0];
      else
      if (HasTopicDataGenerator)
        return myItem.SelectSingleNode("TopicGenerator/@UniformDocumentIdentifierPrefix").Value;
      else
        return null;
    }

    /// <summary>
    /// Either source counts, so HasTopic is true wherever HasTopicDataGenerator is.
    /// </summary>
    private bool GetHasTopicFlag()
    {
      if (myItem.HasAttribute("UniformDocumentIdentifier"))
        return true;
      else
      if (myItem.SelectSingleNode("TopicGenerator") != null)
        return true;
      else
        return false;
    }
    private bool GetHasTopicDataGeneratorFlag()
    {
      if (myItem.SelectSingleNode("TopicGenerator") != null)
        return true;
      else
        return false;
    }

    /// <summary>
    /// When TopicGenerator exists, TopicDataGenerator/Transformer must exist too; the same holds
    /// for each getter below, each reading its child's InnerText, which is empty for an empty
    /// element.
    /// </summary>
    private string GetDataGeneratorTransformerName()
    {
      if (HasTopicDataGenerator)
        return myItem.SelectSingleNode("TopicGenerator/TopicDataGenerator/Transformer").InnerText;
      else
        return null;
    }

    private string GetDataGeneratorTransformerItemType()
    {
      if (HasTopicDataGenerator)
        return myItem.SelectSingleNode("TopicGenerator/TopicDataGenerator/ItemType").InnerText;
      else
        return null;
    }

    private string GetDataGeneratorTransformerItemTitle()
    {
      if (HasTopicDataGenerator)
        return myItem.SelectSingleNode("TopicGenerator/TopicDataGenerator/ItemTitle").InnerText;
      else
        return null;
    }

    private string GetDataGeneratorTransformerSectionName()
    {
      if (HasTopicDataGenerator)
        return myItem.SelectSingleNode("TopicGenerator/TopicDataGenerator/SectionName").InnerText;
      else
        return null;
    }

    private string GetDataGeneratorTransformerXhtmlFilePath()
    {
      if (HasTopicDataGenerator)
        return myItem.SelectSingleNode("TopicGenerator/TopicDataGenerator/XhtmlFilePath").InnerText;
      else
        return null;
    }
    #endregion
    #endregion
  }
}
