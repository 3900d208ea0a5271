/*
 * Runs the special procedure document step by delegating to HygienePlanOrientationCreator inside
 * protocol entries. It reports success as the controller's cancel flag being unset, and sets that
 * flag if the inner creator throws.
 */
using System;
using System.IO;


namespace TorneNex.SymeLix
{
    #region class ProcedureSpecialDocumentFilesCreator

    public class ProcedureSpecialDocumentFilesCreator : SpecialDocumentFilesCreator
    {
         #region Construction

        public ProcedureSpecialDocumentFilesCreator(DataCreationController theController) : base(theController)
        { }
        #endregion Construction

        #region Creation

        /// <summary>
        /// Creation is successfull, if the eventing has not been canceled.
        /// </summary>
        /// <returns></returns>
        public bool Create()
        {
            ProtocolTaskStart("Create Special Procedure Document Files");

            CreateTaskArtefacts();

            ProtocolTaskStop("Create Special Procedure Document Files");

            return !Controller.WorkerEventArguments.Cancel;
        }

        private void CreateTaskArtefacts()
        {
            try
            {
                // The returned bool is ignored. A cancel set inside shows through the shared
                // controller flag read by Create.
                new HygienePlanOrientationCreator(Controller).Create();
            }
            catch (Exception exception)
            {
                ProtocolNormalAction(String.Format("- create special procedure document files failed:{0}",
                        ConcatenateExceptionMessages(exception)));

                Controller.WorkerEventArguments.Cancel = true;
            }          
        }

        #endregion Creation
    }

    #endregion
}
