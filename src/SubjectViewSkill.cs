/*
 * Holds the state of one skill row: its parsed target, the running actual total the manager
 * accumulates from its categories, and the title and value text blocks placed in the grid. The
 * actual value starts at 0, matching the initial "0/target" text.
 */
namespace TorneNex.SymeLix
{
    public class SubjectViewSkill
    {
        private int myTargetValue = 0;
        private int myActualValue = 0;
        private System.Windows.Controls.TextBlock myTitle = null;
        private System.Windows.Controls.TextBlock myValues = null;

        public int TargetValue
        {
            get { return myTargetValue; }
            set { myTargetValue = value; }
        }

        public int ActualValue
        {
            get { return myActualValue; }
            set { myActualValue = value; }
        }

        public System.Windows.Controls.TextBlock Title
        {
            get { return myTitle; }
            set { myTitle = value; }
        }

        public System.Windows.Controls.TextBlock Values
        {
            get { return myValues; }
            set { myValues = value; }
        }
    }
}
