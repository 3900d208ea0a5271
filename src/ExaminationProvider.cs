/*
 * Loads examination data from an XML metadata file and a directory of test-item files into one
 * in-memory tree, and serves views built from it. A lazily created single instance loads on
 * construction: LoadData records the directory, reads the metadata, drops categories whose named
 * file is absent, then builds a specification tree of Skill, Category and TestItem elements. Each
 * loaded test item is placed into that tree by its category title. Queries read the metadata and
 * specification fields, ScopeTree rebuilds a display tree on every access, and the data-page
 * methods pass query results through DocumentTransformer to get XAML elements. Most loading and
 * lookup failures are rethrown wrapped in GarbeLor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class ExaminationProvider
    {
        #region MetaData

        // Zwei-Step-Creation:
        private static ExaminationProvider myInstance;

        /// <summary>
        /// Loading runs inside the constructor, so the first read of Instance can throw GarbeLor;
        /// myInstance is then still null and the next read tries to build it again.
        /// </summary>
        private ExaminationProvider()
        {
            LoadData();
        }
        public static ExaminationProvider Instance
        {
            get
            {
                if (myInstance == null) myInstance = new ExaminationProvider();
                return myInstance;
            }
        }

        #endregion
        #region Data

        #region private

        /// <summary>
        /// Built by GetSpecification: a TestScript root holding copies of the Skill elements, each
        /// holding copies of its Category elements, each holding the loaded TestItem elements with
        /// added Version, Author and SkillTitle attributes.
        /// </summary>
        XElement mySpecification = null;
        /// <summary>
        /// Root of the metadata file after its Categorys element has been replaced by the filtered
        /// copy from RemoveNotCustomizedCategorys.
        /// </summary>
        XElement myMetaData = null;
        /// <summary>
        /// FullName resolves these relative paths against the process's current directory at the
        /// moment the instance is created.
        /// </summary>
        string mySanExaminationFilePath = new FileInfo(@"Data\SanTraining\Examination\SanExamination.xml").FullName;
        string mySanExaminationDirectoryPath = new DirectoryInfo(@"Data\SanTraining\Examination").FullName;
        /// <summary>
        /// Read by RemoveNotCustomizedCategorys while GetMetaData runs, which is why LoadData
        /// assigns it before loading anything.
        /// </summary>
        string myLoadingDirectoryPath = null;

        #endregion
        #region public

        /// <summary>
        /// A new XmlDocument is built on each read, so changes made to a returned document are not
        /// seen by later reads.
        /// </summary>
        public XmlDocument ScopeTree
        {
            get
            {
                return GetScopeTree();
            }
        }
        public IEnumerable<XElement> Skills
        {
            get
            {
                return myMetaData.Element("Skills").Elements("Skill");
            }
        }
        /// <summary>
        /// Items come grouped by skill and category and, within a category, in the order their
        /// files and elements were read; unlike the scope tree and questionnaires they are not
        /// sorted by Id.
        /// </summary>
        public IEnumerable<XElement> TestItems
        {
            get
            {
                return mySpecification.Descendants("TestItem");
            }
        }

        #endregion
        #region methods

        public void LoadData()
        {
            LoadData(mySanExaminationFilePath, mySanExaminationDirectoryPath);
        }
        /// <summary>
        /// If a step fails, the fields keep whatever was assigned before the failure, so a failed
        /// reload can leave new metadata beside the previous specification.
        /// </summary>
        public void LoadData(string theSanExaminationFilePath, string theSanExaminationDirectoryPath)
        {
            try
            {
                myLoadingDirectoryPath = theSanExaminationDirectoryPath;
                GetMetaData(theSanExaminationFilePath);
                GetSpecification(theSanExaminationDirectoryPath);
            }
            catch (Exception e)
            {
                throw new GarbeLor("Load examination data failed.", e);
            }
        }

        #endregion

        #endregion
        #region DataPages

        /// <summary>
        /// The self-study title is looked up as a skill title, so it must match exactly one Skill
        /// Title; only the transform differs from the skill data page.
        /// </summary>
        public XElement GetSelfStudyQuestionnaireDataPageXamlElement(string theSelfStudyTitle)
        {
           return GetSelfStudyQuestionnaireXamlElement(GetSkillQuestionnaire(theSelfStudyTitle));
        }
        public XElement GetSkillQuestionnaireDataPageXamlElement(string theSkillTitle)
        {
            return GetSkillQuestionnaireXamlElement(GetSkillQuestionnaire(theSkillTitle));
        }
        /// <summary>
        /// The element handed to the transform is a copy of the test item with usage data added, as
        /// built by GetTestItemById.
        /// </summary>
        public XElement GetTestItemDataPageXamlElement(string theTestItemId)
        {
            return GetTestItemXamlXElement(GetTestItemById(theTestItemId));
        }

        #endregion
        #region Queries

        // Get Methods
        public XElement GetSkillQuestionnaire(string theSkillTitle)
        {
            try
            {
                // Get skill questionnaire
                XElement aQuestionnaire = new XElement("SkillQuestionnaire", 
                    new XAttribute("SkillTitle", theSkillTitle),
                    new XAttribute("SkillId", GetSkillByTitle(theSkillTitle).Attribute("Id").Value));
                // Categories follow metadata order. Within each category, the items matching its
                // title are sorted by Id as strings, so Ids "2", "10", "1" come out as "1", "10",
                // "2". Each item is already a child of mySpecification, so Add puts a copy into
                // the questionnaire and the specification is left unchanged.
                foreach (var aCategory in myMetaData.Element("Categorys").Elements("Category").Where(aItem => aItem.Attribute("SkillId").Value == aQuestionnaire.Attribute("SkillId").Value))
                {
                    foreach (var aTestItem in mySpecification.Descendants("TestItem").Where(aItem => aItem.Attribute("Category").Value == aCategory.Attribute("Title").Value).OrderBy(aItem => aItem.Attribute("Id").Value))
                    {
                        aQuestionnaire.Add(aTestItem);
                    }
                } 
                return aQuestionnaire;
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get Skill Questionnaire of skill title '{0}' failed.", theSkillTitle), e);
            }
        }
        public XElement GetSkillByTitle(string theSkillTitle)
        {
            try
            {
                // Single throws when no skill or more than one skill has this title; both cases
                // surface as GarbeLor.
                return myMetaData.Descendants("Skill").Where(aSkill => aSkill.Attribute("Title").Value == theSkillTitle).Single();
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get Skill of title '{0}' failed.", theSkillTitle), e);
            }
        }
        public XElement GetTestItemById(string theTestItemById)
        {
            try
            {
                // The item is copied with the XElement constructor so the usage data added next
                // goes only into the returned element, not into mySpecification. Single makes an
                // unknown or duplicated Id fail.
                XElement aTestItem =  new XElement(mySpecification.Descendants("TestItem").Where(aItem => aItem.Attribute("Id").Value == theTestItemById).Single());
                aTestItem.Add(SanTrainingTestsProvider.Instance.GetTestItemUsage(theTestItemById));
                return aTestItem;              
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get Test Item of id '{0}' failed.", theTestItemById), e);
            }
        }

        // Select Methods
        public IEnumerable<XElement> GetSkillsOfQualificaion(string theQualification)
        {
            // Filtering is deferred until enumeration, so it sees the metadata current at that
            // time. A Skill without a Qualification attribute makes the enumeration throw a
            // NullReferenceException rather than GarbeLor.
            return myMetaData.Element("Skills").Elements("Skill").Where(aSkill => aSkill.Attribute("Qualification").Value == theQualification);
        }
        public IEnumerable<XElement> GetCategorysOfSkill(XElement theSkill)
        {
            // Categories are linked to skills by the skill's Id attribute, not its title.
            return GetCategorysOfSkill(theSkill.Attribute("Id").Value);
        }
        /// <summary>
        /// Expects a skill Id, not a title.
        /// </summary>
        public IEnumerable<XElement> GetCategorysOfSkill(string theSkill)
        {
            return myMetaData.Element("Categorys").Elements("Category").Where(aCategory => aCategory.Attribute("SkillId").Value == theSkill);
        }

        // Prepare Methods
        private void GetMetaData(string theSanExaminationFileInfo)
        {
            // myMetaData is assigned as soon as the file loads, before filtering. A file without a
            // Categorys element fails at the ReplaceWith step and is reported as a load failure.
            try
            {
                // Load Data
                myMetaData = XElement.Load(theSanExaminationFileInfo);
                // Remove not customized category files
                myMetaData.Element("Categorys").ReplaceWith(RemoveNotCustomizedCategorys(myMetaData.Element("Categorys")));
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Load Examination specification file '{0}' failed.", theSanExaminationFileInfo), e);
            }
        }
        /// <summary>
        /// Keeps a category when it has no FileName attribute, or when the file exists at the
        /// loading directory joined with a backslash: directory D and FileName "A.xml" check
        /// D\A.xml. Kept categories are copied into a fresh Categorys element.
        /// </summary>
        private XElement RemoveNotCustomizedCategorys(XElement theCategorys)
        {
            XElement aCategorys = new XElement("Categorys");
            foreach (XElement aCategory in theCategorys.Elements("Category"))
            {
                // The empty branch drops the category: it names a file that is not present.
                if(aCategory.Attribute("FileName") != null && !File.Exists(string.Format(@"{0}\{1}", myLoadingDirectoryPath, aCategory.Attribute("FileName").Value))) { }
                else aCategorys.Add(new XElement(aCategory));
            }
            return aCategorys;
        }
        private void GetSpecification(string theSanExaminationDirectoryPath)
        {
            try
            {
                // Create Document Root
                mySpecification = new XElement("TestScript");
                // Order matters here. SetCategorys iterates the Skill children already added to
                // mySpecification, and test items are attached to categories that must already be
                // in place.
                SetSkills();
                SetCategorys();
                SetTestItemsFormDirectory(theSanExaminationDirectoryPath);
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Load test items failed."), e);
            }
        }
        private void SetSkills()
        {
            foreach (var aSkill in myMetaData.Element("Skills").Elements("Skill"))
            {
                // The skill still belongs to myMetaData, so Add inserts a copy; later additions
                // under it change only the specification.
                mySpecification.Add(aSkill);
            }
        }
        private void SetCategorys()
        {
            foreach (var aSkill in mySpecification.Elements("Skill"))
            {
                // A category is attached where its SkillId equals the skill's Id; a category whose
                // SkillId matches no skill is left out of the specification.
                foreach (var aCategory in myMetaData.Element("Categorys").Elements("Category").Where(aItem => aItem.Attribute("SkillId").Value == aSkill.Attribute("Id").Value))
                {
                    aSkill.Add(aCategory);
                }
            }
        }
        private void SetTestItemsFormDirectory(string theSanExaminationDirectoryPath)
        {
            // Directory.GetFiles does not guarantee file order, and that order sets the order of
            // items within a category. A missing directory throws here.
            string[] aTestItemFilePathes = Directory.GetFiles(theSanExaminationDirectoryPath,
                                                              "TestItems--*.xml");
            foreach (string aTestItemFilePath in aTestItemFilePathes)
            {
                SetTestItemsFromFile(aTestItemFilePath);
            }
        }
        private void SetTestItemsFromFile(string theFilePath)
        {
            try
            {
                // Load test item file:
                XElement aTestItems = XElement.Load(theFilePath);
                // Each item is enriched in the loaded file's tree first, so the copy made when it
                // is added to the specification carries the new attributes.
                foreach (XElement aTestItem in aTestItems.Elements("TestItem"))
                {
                    // Set Test Item Meta Data
                    SetTestItemCreatorData(aTestItems, aTestItem);
                    SetTestItemMetaData(aTestItem);
                    // Add Test Item
                    AddTestItemToTestSpecification(aTestItem);
                }
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Load Test Items specification file '{0}' failed.", theFilePath), e);
            }
        }
        private void SetTestItemCreatorData(XElement theTestItems, XElement theTestItem)
        {
            try
            {
                // An absent Version or Author attribute is null, which Add ignores; a present one
                // is copied onto the item. Add throws if the item already has an attribute with
                // that name.
                theTestItem.Add(theTestItems.Attribute("Version"));
                theTestItem.Add(theTestItems.Attribute("Author"));
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Set creator data of test item '{0}' failed.", theTestItem.Attribute("Id").Value), e);
            }
        }
        private void SetTestItemMetaData(XElement theTestItem)
        {
            try
            {
                // The item's SkillId must match exactly one skill Id, otherwise Single throws;
                // that skill's title is stored as SkillTitle.
                theTestItem.Add(new XAttribute("SkillTitle", myMetaData.Element("Skills").Elements("Skill").Where(aSkill => aSkill.Attribute("Id").Value == theTestItem.Attribute("SkillId").Value).Single().Attribute("Title").Value));
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Set meta data of test item '{0}' failed.", theTestItem.Attribute("Id").Value), e);
            }
        }
        private void AddTestItemToTestSpecification(XElement theTestItem)
        {
            try
            {
                // Category titles are matched across all skills. An item fails to load when no
                // category has its title, including categories dropped by
                // RemoveNotCustomizedCategorys, or when two categories share it.
                mySpecification.Descendants("Category").Where(aCategory => aCategory.Attribute("Title").Value == theTestItem.Attribute("Category").Value).Single().Add(theTestItem);
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Add test item '{0}' with category '{1}' to test specification failed.", theTestItem.Attribute("Id").Value, theTestItem.Attribute("Category").Value), e);
            }
        }

        // ScopeTree Methods
        private XmlDocument GetScopeTree()
        {
            XmlDocument aScopeTree = new XmlDocument();
            XElement aScopeTreeElementr = GetTestScriptTree();
            // Serialising without formatting keeps indentation whitespace out of the XmlDocument.
            aScopeTree.LoadXml(aScopeTreeElementr.ToString(SaveOptions.DisableFormatting));
            return aScopeTree;
        }
        private XElement GetTestScriptTree()
        {
            // The root always gets the same fixed DisplayTitle and starts expanded.
            XElement aTestScript = new XElement("TestScript");
            AddTestScriptTreeMetaData(aTestScript);
            AddTestScriptTreeSkillBranchs(aTestScript);
            return aTestScript;
        }
        private void AddTestScriptTreeMetaData(XElement theTestScriptTree)
        {
            theTestScriptTree.Add(new XAttribute("DisplayTitle", "Theorie"));
            theTestScriptTree.Add(new XAttribute("IsExpanded", "True"));
        }
        private void AddTestScriptTreeSkillBranchs(XElement theTestScriptTree)
        {
            foreach (XElement aSkill in mySpecification.Elements("Skill"))
            {
                theTestScriptTree.Add(GetSkillBranch(aSkill));
            }
        }
        private XElement GetSkillBranch(XElement theSkill)
        {
            XElement aSkillBranch = new XElement("Skill");
            AddSkillBranchMetaData(aSkillBranch, theSkill);
            AddSkillBranchCategoryBranchs(aSkillBranch, theSkill);
            return aSkillBranch;
        }
        private void AddSkillBranchMetaData(XElement theSkillBranch, XElement theSkill)
        {
            theSkillBranch.Add(new XAttribute("DisplayTitle", theSkill.Attribute("Title").Value));
            // The branch Id is the skill's Title, not its Id attribute, so tree Ids for skills and
            // categories are titles.
            theSkillBranch.Add(new XAttribute("Id", theSkill.Attribute("Title").Value));
            theSkillBranch.Add(new XAttribute("TargetValue", theSkill.Attribute("TargetValue").Value));
            theSkillBranch.Add(new XAttribute("IsExpanded", "True"));
        }
        private void AddSkillBranchCategoryBranchs(XElement theSkillBranch, XElement theSkill)
        {
            foreach (XElement aCategory in theSkill.Elements("Category"))
            {
                theSkillBranch.Add(GetCategoryBranch(aCategory));
            }
        }
        private XElement GetCategoryBranch(XElement theCategory)
        {
            XElement aCategoryBranch = new XElement("Category");
            AddCategoryBranchMetaData(aCategoryBranch, theCategory);
            AddCategoryBranchTestItemLeafs(aCategoryBranch, theCategory);
            return aCategoryBranch;
        }
        private void AddCategoryBranchMetaData(XElement theCategoryBranch, XElement theCategory)
        {
            theCategoryBranch.Add(new XAttribute("DisplayTitle", theCategory.Attribute("Title").Value));
            theCategoryBranch.Add(new XAttribute("Id", theCategory.Attribute("Title").Value));
            // A Skill or Category without a TargetValue attribute makes building the tree throw a
            // NullReferenceException, which ScopeTree does not wrap in GarbeLor.
            theCategoryBranch.Add(new XAttribute("TargetValue", theCategory.Attribute("TargetValue").Value));
            theCategoryBranch.Add(new XAttribute("IsExpanded", "True"));
        }
        private void AddCategoryBranchTestItemLeafs(XElement theCategoryBranch, XElement theCategory)
        {
            // Leaves are sorted by Id as strings, the same order the skill questionnaire uses.
            foreach (XElement aTestItem in theCategory.Elements("TestItem").OrderBy(aItem => aItem.Attribute("Id").Value))
            {
                theCategoryBranch.Add(GetTestItemLeaf(aTestItem));
            }
        }
        private XElement GetTestItemLeaf(XElement theTestItem)
        {
            XElement aTestItemLeaf = new XElement("TestItem");
            AddTestItemLeafMetaData(aTestItemLeaf, theTestItem);
            return aTestItemLeaf;
        }
        private void AddTestItemLeafMetaData(XElement theTestItemLeaf, XElement theTestItem)
        {
            // Example: Id "Q7" with Type "Choise" gives DisplayTitle "Q7 (Auswahl)" and
            // UniformDocumentIdentifier "TestItem::Q7". Id, Type, KeyWords and Category attributes
            // are all required here.
            theTestItemLeaf.Add(new XAttribute("DisplayTitle", string.Format("{0} ({1})", theTestItem.Attribute("Id").Value, GetTestItemDisplayType(theTestItem.Attribute("Type").Value))));
            theTestItemLeaf.Add(new XAttribute("Id", theTestItem.Attribute("Id").Value));
            theTestItemLeaf.Add(new XAttribute("KeyWords", theTestItem.Attribute("KeyWords").Value));
            theTestItemLeaf.Add(new XAttribute("UniformDocumentIdentifier", string.Format("TestItem::{0}", theTestItem.Attribute("Id").Value)));
            theTestItemLeaf.Add(new XAttribute("Category", theTestItem.Attribute("Category").Value));
            // Leaves carry only identifying and display data, not the item content, and start
            // unselected.
            theTestItemLeaf.Add(new XAttribute("IsSelected", "False"));
        }
        private string GetTestItemDisplayType(string theTestItemType)
        {
            // Matching is exact and case-sensitive. Any other type yields a text naming the type
            // instead of throwing.
            if (theTestItemType == "Choise") return "Auswahl";
            else if (theTestItemType == "List") return "Aufzählung";
            else return string.Format("Fragentyp '{0}' unbekannt", theTestItemType);
        }

        // DataPages Methods
        private XElement GetSelfStudyQuestionnaireXamlElement(XElement theSelfStudyQuestionnaireData)
        {
            // The transformer's result is turned into text and parsed back, so it must be one
            // well-formed XML element or XElement.Parse throws. Failures here are not wrapped in
            // GarbeLor.
            return XElement.Parse(DocumentTransformer.GetExaminationSelfStudyQuestionnaireXamlStringWriter(theSelfStudyQuestionnaireData).ToString());
        }
        private XElement GetSkillQuestionnaireXamlElement(XElement theSkillQuestionnaireData)
        {
            return XElement.Parse(DocumentTransformer.GetExaminationSkillQuestionnaireXamlStringWriter(theSkillQuestionnaireData).ToString());
        }
        private XElement GetTestItemXamlXElement(XElement theTestItemData)
        {
            return XElement.Parse(DocumentTransformer.GetExaminationTestItemXamlStringWriter(theTestItemData).ToString());
        }

        #endregion
    }
}
