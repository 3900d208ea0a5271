/*
 * A TextEditor subclass with no members of its own; its constructor only calls the base
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
namespace TorneNex.SymeLix
{
    internal class SingleLineTextEditor : TextEditor
    {
        #region constructor
        public SingleLineTextEditor()
            : base()
        {
        }
        #endregion
    }
}
