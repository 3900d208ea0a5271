/*
 * Builds two WPF grids of skill and category rows from examination data and returns a manager that
 * indexes the created text blocks by title. Create clears and rebuilds each grid in turn and
 * passes one shared SubjectViewManager, so the skills and categories of both grids land in the
 * same dictionaries. For each skill from ExaminationProvider, a bold header row is added, followed
 * by one row per category of that skill. Each row gets a title block and a right-aligned
 * "0/target" value block, and the view objects keep those blocks plus the parsed target so the
 * manager can later recolour and retext them.
 */
namespace TorneNex.SymeLix
{
    using System.Windows.Controls;
    using System.Xml.Linq;

    public class SubjectViewFactory
    {
        /// <summary>
        /// Both grids share one manager, so a skill or category title that appears in both
        /// qualifications, or twice in one, makes a dictionary Add throw partway through the build.
        /// </summary>
        public static SubjectViewManager Create(Grid theBasicsGrid, Grid theOrganizationGrid)
        {
            var aSubjectViewManager = new SubjectViewManager();
            CreateGrid("Basics", theBasicsGrid, aSubjectViewManager);
            CreateGrid("Organization", theOrganizationGrid, aSubjectViewManager);
            return aSubjectViewManager;
        }

        private static void CreateGrid(string theQualification, Grid theGrid, SubjectViewManager theSubjectViewManager)
        {
            // Clearing first lets Create run again on the same grids without stacking old rows,
            // columns or children under the new ones.
            ResetGrid(theGrid);
            CreateColumnsDefinition(theGrid);
            CreateRows(theQualification, theGrid, theSubjectViewManager);
        }

        private static void ResetGrid(Grid theGrid)
        {
            theGrid.Children.Clear();
            theGrid.ColumnDefinitions.Clear();
            theGrid.RowDefinitions.Clear();
        }

        /// <summary>
        /// There are three columns: a fixed 10-pixel indent, a star column that takes the remaining
        /// width for titles, and a fixed 60-pixel column for the value text. Skill titles span the
        /// first two columns and category titles start in the second, which indents categories by
        /// 10 pixels under their skill.
        /// </summary>
        private static void CreateColumnsDefinition(Grid theGrid)
        {
            ColumnDefinition aColumn = new ColumnDefinition();
            aColumn.Width = new System.Windows.GridLength(10);
            theGrid.ColumnDefinitions.Add(aColumn);
            aColumn = new ColumnDefinition();
            aColumn.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            theGrid.ColumnDefinitions.Add(aColumn);
            aColumn = new ColumnDefinition();
            aColumn.Width = new System.Windows.GridLength(60);
            theGrid.ColumnDefinitions.Add(aColumn);
        }

        /// <summary>
        /// Rows are numbered in creation order across skills and their categories, and each
        /// Add…ToGrid appends exactly one Auto-height RowDefinition, so the index matches the row
        /// just added. Example: skill A with two categories and skill B with one put A in row 0,
        /// its categories in rows 1 and 2, B in row 3 and its category in row 4.
        /// </summary>
        private static void CreateRows(string theQualification, Grid theGrid, SubjectViewManager theSubjectViewManager)
        {
            var aRowIndex = 0;

            foreach (var aSkillItem in ExaminationProvider.Instance.GetSkillsOfQualificaion(theQualification))
            {
                var aSkillView = AddSkill(aSkillItem, theGrid, aRowIndex, theSubjectViewManager);
                aRowIndex++;

                foreach (var aCategoryItem in ExaminationProvider.Instance.GetCategorysOfSkill(aSkillItem))
                {
                    AddCategory(aCategoryItem, aSkillView, theGrid, aRowIndex, theSubjectViewManager);
                    aRowIndex++;
                }
            }
        }

        /// <summary>
        /// Grid placement comes before registration because the manager keys the view by its Title
        /// text, which exists only once the title block has been created.
        /// </summary>
        private static SubjectViewSkill AddSkill(XElement theSkill, Grid theGrid, int theRowIndex, SubjectViewManager theSubjectViewManager)
        {
            var aSkillView = new SubjectViewSkill();
            AddSkillToGrid(theSkill, aSkillView, theGrid, theRowIndex);
            AddSkillToManager(aSkillView, theSubjectViewManager);
            return aSkillView;
        }

        private static SubjectViewCategory AddCategory(XElement theCategory, SubjectViewSkill theSkillView, Grid theGrid, int theRowIndex, SubjectViewManager theSubjectViewManager)
        {
            var aCategoryView = new SubjectViewCategory();
            AddCategoryToGrid(theCategory, aCategoryView, theGrid, theRowIndex);
            AddCategoryToManager(aCategoryView, theSkillView, theSubjectViewManager);
            return aCategoryView;
        }

        private static void AddSkillToGrid(XElement theSkill, SubjectViewSkill theSkillView, Grid theGrid, int theRowIndex)
        {
            theGrid.RowDefinitions.Add(GetRowDefinition());

            var aSkillTitle = GetSkillTitle(theSkill, theRowIndex);
            theGrid.Children.Add(aSkillTitle);
            theSkillView.Title = aSkillTitle;

            var aSkillValues = GetSkillValues(theSkill, theRowIndex);
            theGrid.Children.Add(aSkillValues);
            theSkillView.Values = aSkillValues;

            // int.Parse throws if TargetValue is not an integer, and a missing attribute makes
            // .Value throw; either case aborts the whole build.
            theSkillView.TargetValue = int.Parse(theSkill.Attribute("TargetValue").Value);
        }

        private static void AddSkillToManager(SubjectViewSkill theSkill, SubjectViewManager theSubjectViewManager)
        {
            // The key is the displayed title text, and Dictionary.Add throws ArgumentException on
            // a duplicate title.
            theSubjectViewManager.Skills.Add(theSkill.Title.Text, theSkill);
        }

        private static void AddCategoryToGrid(XElement theCategory, SubjectViewCategory theCategoryView, Grid theGrid, int theRowIndex)
        {
            theGrid.RowDefinitions.Add(GetRowDefinition());

            var aCategoryTitle = GetCategoryTitle(theCategory, theRowIndex);
            theGrid.Children.Add(aCategoryTitle);
            theCategoryView.Title = aCategoryTitle;

            var aCategoryValues = GetCategoryValues(theCategory, theRowIndex);
            theGrid.Children.Add(aCategoryValues);
            theCategoryView.Values = aCategoryValues;

            theCategoryView.TargetValue = int.Parse(theCategory.Attribute("TargetValue").Value);
        }

        private static void AddCategoryToManager(SubjectViewCategory theCategory, SubjectViewSkill theSkillView, SubjectViewManager theSubjectViewManager)
        {
            // Linking the category to its skill lets the manager update the skill's totals
            // whenever the category changes.
            theCategory.Skill = theSkillView;
            theSubjectViewManager.Categorys.Add(theCategory.Title.Text, theCategory);
        }

        private static RowDefinition GetRowDefinition()
        {
            var aRowDefinition = new RowDefinition();
            aRowDefinition.Height = System.Windows.GridLength.Auto;
            return aRowDefinition;
        }

        private static TextBlock GetSkillTitle(XElement theSkill, int theRowIndex)
        {
            var aTextBlock = new TextBlock();
            aTextBlock.FontWeight = System.Windows.FontWeights.Bold;
            aTextBlock.Margin = new System.Windows.Thickness(0, 0, 5, 0);
            aTextBlock.Text = theSkill.Attribute("Title").Value;
            Grid.SetColumn(aTextBlock, 0);
            Grid.SetColumnSpan(aTextBlock, 2);
            Grid.SetRow(aTextBlock, theRowIndex);
            return aTextBlock;
        }

        private static TextBlock GetSkillValues(XElement theSkill, int theRowIndex)
        {
            var aTextBlock = new TextBlock();
            aTextBlock.FontWeight = System.Windows.FontWeights.Bold;
            aTextBlock.TextAlignment = System.Windows.TextAlignment.Right;
            // The value starts at 0 because nothing has been counted yet; the manager later
            // replaces this text using the same actual/target format.
            aTextBlock.Text = string.Format("0/{0}", theSkill.Attribute("TargetValue").Value);
            Grid.SetColumn(aTextBlock, 2);
            Grid.SetRow(aTextBlock, theRowIndex);

            return aTextBlock;
        }

        private static TextBlock GetCategoryTitle(XElement theCategory, int theRowIndex)
        {
            var aTextBlock = new TextBlock();
            aTextBlock.Margin = new System.Windows.Thickness(0, 0, 5, 0);
            aTextBlock.Text = theCategory.Attribute("Title").Value;
            // Column 1 with no span places category titles to the right of the 10-pixel indent
            // column.
            Grid.SetColumn(aTextBlock, 1);
            Grid.SetRow(aTextBlock, theRowIndex);
            return aTextBlock;
        }

        private static TextBlock GetCategoryValues(XElement theCategory, int theRowIndex)
        {
            var aTextBlock = new TextBlock();
            aTextBlock.TextAlignment = System.Windows.TextAlignment.Right;
            aTextBlock.Text = string.Format("0/{0}", theCategory.Attribute("TargetValue").Value);
            Grid.SetColumn(aTextBlock, 2);
            Grid.SetRow(aTextBlock, theRowIndex);

            return aTextBlock;
        }
    }
}
