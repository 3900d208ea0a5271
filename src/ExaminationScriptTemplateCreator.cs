/*
 * Builds an XML test template that lists every test item known to ExaminationProvider and saves it
 * to a fixed file. Create wraps the work in task log entries; CreateTaskArtefacts fetches the
 * items, builds a Test element with a MetaData child and a TestItemIds child, and saves it. Errors
 * are logged and reported through Controller.WorkerEventArguments.Cancel, and Create returns the
 * inverse of that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;



namespace TorneNex.SymeLix
{
    /*
     * This functional class provides the functionality to create the data for the test script template to a given Test Module.
     */
    public class ExaminationScriptTemplateCreator : ProductDataCreator
    {
        /* 
         * Create an instance of ExaminationScriptTemplateCreator.
         */
        public ExaminationScriptTemplateCreator(DataCreationController theController)
            : base (theController) 
        { 
            // Do Nothing.
        }
        
        /*
         * Create examination script template data. 
         */
        public bool Create()
        {
            ProtocolTaskStart("Create Examination Script Template");
            CreateTaskArtefacts();
            ProtocolTaskStop("Create Examination Script Template");

            return !Controller.WorkerEventArguments.Cancel;
        }

   
        /*
         * Create examination script template data. 
         */
        private void CreateTaskArtefacts()
        {
            try
            {
                IEnumerable<XElement> aTestScriptItems = GetTestScriptItems();
                XElement aTestTemplate = GetTestTemplate(aTestScriptItems);
                SaveTestTemplate(aTestTemplate);
            }
            catch (Exception anException)
            {
                // Catches errors from fetching the items and building the template, for instance a
                // test item without an Id attribute; save errors are caught inside
                // SaveTestTemplate instead.
                ProtocolNormalAction(string.Format("- create examination script template failed:{0}",
                    ConcatenateExceptionMessages(anException)));
                Controller.WorkerEventArguments.Cancel = true;
            }
        }


        /*
         * Get test script items for the test 
         */
        private IEnumerable<XElement> GetTestScriptItems()
        {
            IEnumerable<XElement> aTestItemList = ExaminationProvider.Instance.TestItems;
            // Count() enumerates the sequence once here, and GetTestItemIds enumerates it again.
            ProtocolMajorAction(string.Format("- get {0}'D test script items", aTestItemList.Count()));
            return aTestItemList;
        }


        /*
         * Get Template for the test script.
         */
        private XElement GetTestTemplate(IEnumerable<XElement> theTestItems)
        {
            XElement aTestTemplate = new XElement("Test");
            aTestTemplate.Add(CreateTestMetaData());
            aTestTemplate.Add(GetTestItemIds(theTestItems));
            return aTestTemplate;
        }
        
        

        /*
         * Get Meta Data for the test template.
         */
        private XElement CreateTestMetaData()
        {
            XElement aMetaData = new XElement("MetaData");
            ProtocolNormalAction(string.Format("- add test meta data to test items template"));
            aMetaData.Add(new XElement("DisplayTitle", "Template"));
            aMetaData.Add(new XElement("Author", "Examination Studio"));
            // Both dates use local time to the second, in a sortable year-month-day form.
            aMetaData.Add(new XElement("CreationDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            aMetaData.Add(new XElement("LastModificationDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
             return aMetaData;
        }


        /*
         * Get test item ids. 
         */
        private XElement GetTestItemIds(IEnumerable<XElement> theTestItems)
        {
            XElement aTestItemIdList = new XElement("TestItemIds");
            // Ids are sorted as strings, so 10 comes before 2; duplicate ids are kept, each as its
            // own TestItemId element.
            foreach (XElement aTestItem in theTestItems.OrderBy((aItem) => aItem.Attribute("Id").Value))
            {
                ProtocolNormalAction(string.Format("- add test item '{0}' to test items template",
                    aTestItem.Attribute("Id").Value));
                aTestItemIdList.Add(new XElement("TestItemId", aTestItem.Attribute("Id").Value));
            }
            return aTestItemIdList;
        }
        
        
        /* 
         * Save test template file.
         */
        private void SaveTestTemplate(XElement theTemplate)
        {
            // A relative path, resolved against the process's current directory; Save overwrites
            // an existing template file.
            FileInfo aFileInfo = new FileInfo(@"Data\SanTraining\Tests\Test--Template.xml");
            try
            {
                ProtocolMajorAction(string.Format("- save test template to file '{0}'", aFileInfo.FullName));
                theTemplate.Save(aFileInfo.FullName);
            }
            catch (Exception anException)
            {
                ProtocolNormalAction(string.Format("- save test template file '{0}' failed: ({1})", aFileInfo.FullName, anException.Message));
                // The failure is logged with the full path and turned into Cancel; it does not
                // reach the catch in CreateTaskArtefacts.
                Controller.WorkerEventArguments.Cancel = true;
            }
        }
   }
}
