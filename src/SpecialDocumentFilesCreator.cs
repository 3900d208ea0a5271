/*
 * Base class adding nothing beyond its constructors: the public one passes the controller to
 * ProductDataCreator, and the parameterless one is private.
 */
namespace TorneNex.SymeLix
{
    #region class SpecialDocumentFilesCreator

    public class SpecialDocumentFilesCreator : ProductDataCreator
    {
         #region Construction

        private SpecialDocumentFilesCreator()
        {
        }

        public SpecialDocumentFilesCreator(DataCreationController theController) : base(theController)
        { }
        #endregion Construction
    }

    #endregion
}
