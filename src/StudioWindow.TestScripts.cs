using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace TorneNex.SymeLix
{
    public partial class StudioWindow
    {
        #region test scripts: scope tree, skill grid, question, answer and trainer sheets

        /// <summary>
        /// The scope tree (TestScript/Skill/Category/TestItem): the ticks of the tree view are
        /// written into its IsSelected attributes, and the sheets are made from it.
        /// </summary>
        private XmlDocument myTestScriptScopeTree = null;
        private SubjectViewManager mySubjectViewManager = null;

        /// <summary>
        /// The tree and the grid are made when the tab is first shown, so the ticks stay when it is
        /// shown again.
        /// </summary>
        private void myTestScriptsPanel_Loaded(object sender, RoutedEventArgs theEventArguments)
        {
            if (myTestScriptScopeTree != null) return;

            myTestScriptScopeTree = ExaminationProvider.Instance.ScopeTree;
            myTestScriptScopeTreeView.ItemsSource = myTestScriptScopeTree.ChildNodes;
            mySubjectViewManager = SubjectViewFactory.Create(myTestScriptBasicsGrid, myTestScriptOrganizationGrid);
        }

        /// <summary>
        /// Each tick or untick of a test item adds or removes it in the skill grid.
        /// </summary>
        private void myTestItemCheckBox_Click(object sender, RoutedEventArgs theEventArguments)
        {
            CheckBox aCheckBox = (CheckBox)sender;
            string aCategory = ((XmlElement)aCheckBox.DataContext).GetAttribute("Category");
            if (aCheckBox.IsChecked == true) mySubjectViewManager.AddTestItem(aCategory);
            else mySubjectViewManager.RemoveTestItem(aCategory);
        }

        /// <summary>
        /// A chosen test item shows its page.
        /// </summary>
        private void myTestScriptScopeTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> theEventArguments)
        {
            XmlElement aItem = theEventArguments.NewValue as XmlElement;
            if (aItem != null && aItem.Name == "TestItem") myBrowser.Navigate(aItem.GetAttribute("UniformDocumentIdentifier"));
        }

        private void myTestScriptQuestionsButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            myBrowser.Navigate("TestScript::Questions", TestScriptEngine.GetTestScriptData(myTestScriptScopeTree.DocumentElement));
        }

        private void myTestScriptAnswersButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            myBrowser.Navigate("TestScript::Answers", TestScriptEngine.GetTestScriptData(myTestScriptScopeTree.DocumentElement));
        }

        private void myTestScriptTrainerButton_Click(object sender, RoutedEventArgs theEventArguments)
        {
            myBrowser.Navigate("TestScript::Trainer", TestScriptEngine.GetTestScriptData(myTestScriptScopeTree.DocumentElement));
        }

        #endregion
    }
}
