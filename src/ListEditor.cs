/*
 * Empty list editor types deriving from EditPanel, split into multi-item and single-item variants.
 */
using System.Windows;

namespace TorneNex.SymeLix
{
    class MultiItemListEditor : ListEditor
    {
    }
    class SingleItemListEditor : ListEditor
    {
    }
    class ListEditor : EditPanel
    {        
    }
}
