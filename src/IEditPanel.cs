using System.Windows.Controls;

namespace TorneNex.SymeLix
{
    #region Edit Panel Interface

    /// <summary>
    /// A field editor that an editable key carries in its Tag: it edits the text of its Target.
    /// </summary>
    public interface IEditPanel
    {
        TextBlock Target { get; set; }

        bool IsStarted { get; }

        void StartEditor();
    }

    #endregion
}
