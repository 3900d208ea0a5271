/*
 * Declares a class with no state or behaviour beyond an empty constructor.
 */
namespace TorneNex.SymeLix
{
    class DocumentProvider
    {
        public DocumentProvider()
        {
        }
    }
}
