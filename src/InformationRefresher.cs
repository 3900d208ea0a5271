/*
 * Empty class with only a parameterless constructor and no state.
 */
namespace TorneNex.SymeLix
{
    using System.Windows.Controls;
    using TorneNex.SymeLix;


    public class InformationRefresher
    {
        public InformationRefresher()
        {
        }
    }
}
