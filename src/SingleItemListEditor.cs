/*
 * Empty single-item list editors, one for selecting and one for editing.
 */
using System.Windows;

namespace TorneNex.SymeLix
{
    class SingleItemSelectListEditor : SingleItemListEditor
    {        
    }
    class SingleItemEditListEditor : SingleItemListEditor
    {
    }
}
