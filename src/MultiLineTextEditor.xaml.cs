/*
 * A TextEditor subclass that adds no members; its constructor only calls the base constructor.
 */
using System.Windows;

namespace TorneNex.SymeLix
{
    internal class MultiLineTextEditor : TextEditor
    {
        #region constructor
        public MultiLineTextEditor()
            : base()
        {
        }
        #endregion
    }
}
