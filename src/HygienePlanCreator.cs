/*
 * Base for hygiene plan creators; it only passes the controller on to ProductDataCreator.
 */
using Microsoft.Win32;

namespace TorneNex.SymeLix
{
    public class HygienePlanCreator : ProductDataCreator
    {
        private HygienePlanCreator()
        {
        }
        
        public HygienePlanCreator(DataCreationController theController)
            : base(theController)
        {
        }
    }
}
