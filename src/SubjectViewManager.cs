/*
 * Tracks actual counts for the skill and category rows built by SubjectViewFactory and refreshes
 * their text blocks when items are added or removed. Categories are looked up by title, and each
 * change is applied both to the category and to the skill it links to, so a skill's total follows
 * the changes made to its categories.
 */
namespace TorneNex.SymeLix
{
    using System.Collections.Generic;
    using System.Windows.Media;

    public class SubjectViewManager
    {
        private IDictionary<string, SubjectViewSkill> mySkills = null;
        private IDictionary<string, SubjectViewCategory> myCategorys = null;

        public SubjectViewManager()
        {
            mySkills = new Dictionary<string, SubjectViewSkill>();
            myCategorys = new Dictionary<string, SubjectViewCategory>();
        }

        public IDictionary<string, SubjectViewSkill> Skills
        {
            get { return mySkills; }
        }

        public IDictionary<string, SubjectViewCategory> Categorys
        {
            get { return myCategorys; }
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a title that was never registered. Each test
        /// item counts as 5 points, and RemoveTestItem subtracts the same amount.
        /// </summary>
        public void AddTestItem(string theCategory)
        {
            var aCategory = myCategorys[theCategory];
            UpdateView(aCategory, 5);
        }

        public void RemoveTestItem(string theCategory)
        {
            var aCategory = myCategorys[theCategory];
            UpdateView(aCategory, -5);
        }

        private void UpdateView(SubjectViewCategory theCategory, int theOffset)
        {
            // The same offset goes to the parent skill. Example: a category with target 10 under a
            // skill with target 20 shows 10/10 in green after two AddTestItem calls, while the
            // skill shows 10/20 in black.
            theCategory.ActualValue += theOffset;
            theCategory.Skill.ActualValue += theOffset;

            theCategory.Title.Foreground = GetTitleStatusColor(theCategory.ActualValue, theCategory.TargetValue);
            theCategory.Values.Foreground = theCategory.Title.Foreground;

            theCategory.Values.Text = GetValuesText(theCategory.ActualValue, theCategory.TargetValue);

            theCategory.Skill.Title.Foreground = GetTitleStatusColor(theCategory.Skill.ActualValue, theCategory.Skill.TargetValue);
            theCategory.Skill.Values.Foreground = theCategory.Skill.Title.Foreground;

            theCategory.Skill.Values.Text = GetValuesText(theCategory.Skill.ActualValue, theCategory.Skill.TargetValue);
        }

        private Brush GetTitleStatusColor(int theActualValue, int theTargetValue)
        {
            // Green appears only on an exact match; any value below the target, or above it such
            // as 15/10, shows black.
            if (theActualValue == theTargetValue) return System.Windows.Media.Brushes.Green;
            else return System.Windows.Media.Brushes.Black;
        }

        private string GetValuesText(int theActualValue, int theTargetValue)
        {
            return string.Format("{0}/{1}", theActualValue.ToString(), theTargetValue.ToString());
        }
    }
}
