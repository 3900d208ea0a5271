/*
 * Gives the same topic readings as TopicGenerator, but over a LINQ to XML XElement, walking
 * children with Element and Attribute instead of XPath. Every property reevaluates against the
 * element on each access, and null stands for an absent identifier attribute or absent
 * TopicGenerator child.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
  public class TopicProducer
  {
    #region properties...
    /// <summary>
    /// Set once by the public constructor and never reassigned; a null element makes each property
    /// throw on first access.
    /// </summary>
    private XElement Item { get; set; } = null;
    #endregion


    #region construction and destruction...
    public TopicProducer(XElement theItem)
    {
      Item = theItem;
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
    /// Private, which leaves the element-taking constructor as the only way to create an instance.
    /// </summary>
    private TopicProducer()
    {

    }

    /// <summary>
    /// Attribute returns null for a missing attribute, so the null test separates absence from an
    /// empty value.
    /// </summary>
    private string GetUniformDocumentIdentifier()
    {
      if (Item.Attribute("UniformDocumentIdentifier") != null)
        return Item.Attribute("UniformDocumentIdentifier").Value;
      else
        return null;
    }

    /// <summary>
    /// With an identifier such as "Abc::Def" the prefix is "Abc", and "Abc" alone stays "Abc".
    /// Otherwise the TopicGenerator child must carry a UniformDocumentIdentifierPrefix attribute,
    /// since Attribute would return null and reading Value would throw.
    /// </summary>
    private string GetUniformDocumentIdentifierPrefix()
    {
      if (UniformDocumentIdentifier != null)
        return UniformDocumentIdentifier.Split(new string[] { "::" }, StringSplitOptions.None)[0];
      else
      if (HasTopicDataGenerator)
        return Item.Element("TopicGenerator").Attribute("UniformDocumentIdentifierPrefix").Value;
      else
        return null;
    }

    /// <summary>
    /// Either an identifier attribute or a TopicGenerator child counts as a topic.
    /// </summary>
    private bool GetHasTopicFlag()
    {
      if (Item.Attribute("UniformDocumentIdentifier") != null)
        return true;
      else
      if (Item.Element("TopicGenerator") != null)
        return true;
      else
        return false;
    }
    /// <summary>
    /// Checks only for TopicGenerator; the getters below also need its TopicDataGenerator child and
    /// their own named child element.
    /// </summary>
    private bool GetHasTopicDataGeneratorFlag()
    {
      if (Item.Element("TopicGenerator") != null)
        return true;
      else
        return false;
    }

    /// <summary>
    /// Each link of the chain returns null when its element is missing, and the next call then
    /// throws NullReferenceException; Value concatenates all descendant text.
    /// </summary>
    private string GetDataGeneratorTransformerName()
    {
      if (HasTopicDataGenerator)
        return Item.Element("TopicGenerator").Element("TopicDataGenerator").Element("Transformer").Value;
      else
        return null;
    }

    private string GetDataGeneratorTransformerItemType()
    {
      if (HasTopicDataGenerator)
        return Item.Element("TopicGenerator").Element("TopicDataGenerator").Element("ItemType").Value;
      else
        return null;
    }

    private string GetDataGeneratorTransformerItemTitle()
    {
      if (HasTopicDataGenerator)
        return Item.Element("TopicGenerator").Element("TopicDataGenerator").Element("ItemTitle").Value;
      else
        return null;
    }

    private string GetDataGeneratorTransformerSectionName()
    {
      if (HasTopicDataGenerator)
        return Item.Element("TopicGenerator").Element("TopicDataGenerator").Element("SectionName").Value;
      else
        return null;
    }

    private string GetDataGeneratorTransformerXhtmlFilePath()
    {
      if (HasTopicDataGenerator)
        return Item.Element("TopicGenerator").Element("TopicDataGenerator").Element("XhtmlFilePath").Value;
      else
        return null;
    }
    #endregion
    #endregion
  }
}
