/*
 * Builds the study query data file. Every study title from the medical record provider is sorted
 * and added to a StudyQueryCreator, which saves the result as Data\Query\StudyQueryData.xml below
 * the target root. A failure in either step is reported and sets the controller's shared Cancel
 * flag, so saving is skipped when adding fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class QueryDataCreator: ProgramDataCreator
    {
        #region Constructur

        public QueryDataCreator(DataCreationController theController)
            : base(theController)
        {
        }

        #endregion Constructur

        #region Create...

        public bool Create(string theTargetRootDirectoryPath)
        {
            ProtocolTaskStart("Create Query Data");

            CreateTaskArtefacts(theTargetRootDirectoryPath);

            ProtocolTaskStop("Create Query Data");

            return Controller.WorkerEventArguments.Cancel == false;
        }
        private void CreateTaskArtefacts(string theTargetRootDirectoryPath)
        {
            try
            {
                StudyQueryCreator creator = new StudyQueryCreator();
                CreateQueryData(creator);
                SaveQueryData(creator, theTargetRootDirectoryPath);
            }
            catch (Exception exception)
            {
                ProtocolNormalAction($"- create query data failed ({exception.Message})");
                Controller.WorkerEventArguments.Cancel = true;
            }
        }
        private void CreateQueryData(StudyQueryCreator theCreator)
        {
            // Sorted by title value with duplicates kept, so a title present twice is added twice.
            IList<string> studies = (from aAttribute in MedicalRecordProvider.Instance.StudyTitles orderby aAttribute.Value select aAttribute.Value).ToList();
            // The count is that of the sorted list, e.g. 12 titles give '12'D studies'.
            ProtocolMajorAction($"- create study query data by adding {studies.Count.ToString()}'D studies");
            for (int index = 0; index < studies.Count; index++)
            {
                theCreator.AddStudy(studies[index]);
            }
        }
        private void SaveQueryData(StudyQueryCreator theCreator, string theTargetRootDirectoryPath)
        {
            // FullName resolves a relative root against the working directory; the Query directory
            // is not created here.
            string filePath = new System.IO.FileInfo($"{theTargetRootDirectoryPath}\\Data\\Query\\StudyQueryData.xml").FullName;
            ProtocolMajorAction($"- save study query data in file '{filePath}'");
            theCreator.SaveQueryData(filePath);
        }
        #endregion Create...
    }
}
