/*
 * Holds one category for a subject view: a SubjectViewSkill reference, a target and an actual
 * integer, and two TextBlocks for title and values. Every property is a plain read-write wrapper
 * around its field, with no validation or change notification.
 */
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
    public class SubjectViewCategory
    {
        private SubjectViewSkill mySkill = null;

        /// <summary>
        /// Both values start at 0 and accept any int, including negatives, and nothing here relates
        /// one to the other.
        /// </summary>
        private int myTargetValue = 0;

        private int myActualValue = 0;

        TextBlock myTitle = null;

        TextBlock myValues = null;

        public SubjectViewSkill Skill
        {
            get
            {
                return mySkill;
            }
            set
            {
                mySkill = value;
            }
        }

        public int TargetValue
        {
            get
            {
                return myTargetValue;
            }
            set
            {
                myTargetValue = value;
            }
        }

        public int ActualValue
        {
            get
            {
                return myActualValue;
            }
            set
            {
                myActualValue = value;
            }
        }

        public TextBlock Title
        {
            get
            {
                return myTitle;
            }
            set
            {
                myTitle = value;
            }
        }

        public TextBlock Values
        {
            get
            {
                return myValues;
            }
            set
            {
                myValues = value;
            }
        }
    }
}
