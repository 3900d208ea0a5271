/*
 * Switches the main window between browsing and editing by looking up named controls. StartEditing
 * hides the browser, disables the selection box and the menu, starts the target's editor panel if
 * needed, and shows that panel in the editor box. FinishEditing undoes each step and clears the
 * panel from the editor box.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
  internal class EditApplicationController
  {
    public static void StartEditing(TextBlock theTarget)
    {
      (Application.Current.MainWindow.FindName("myBrowserGroupBox") as GroupBox).Visibility = Visibility.Hidden;
      (Application.Current.MainWindow.FindName("mySelectionGroupBox") as GroupBox).IsEnabled = false;
      (Application.Current.MainWindow.FindName("myWindowMenu") as Menu).IsEnabled = false;

      // The target's Tag must hold an IEditPanel. Otherwise the cast gives null and the next line
      // throws NullReferenceException.
      IEditPanel theEditPanel = theTarget.Tag as IEditPanel;

      // The guard means a panel is started only once, so opening the same target again reuses its
      // loaded state.
      if (!theEditPanel.IsStarted)
        theEditPanel.StartEditor();

      (Application.Current.MainWindow.FindName("myEditorGroupBox") as GroupBox).Content = theEditPanel;
      (Application.Current.MainWindow.FindName("myEditorGroupBox") as GroupBox).Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Clearing Content detaches the panel so it can be shown again by a later StartEditing.
    /// </summary>
    public static void FinishEditing()
    {
      (Application.Current.MainWindow.FindName("myBrowserGroupBox") as GroupBox).Visibility = Visibility.Visible;
      (Application.Current.MainWindow.FindName("mySelectionGroupBox") as GroupBox).IsEnabled = true;
      (Application.Current.MainWindow.FindName("myWindowMenu") as Menu).IsEnabled = true;

      (Application.Current.MainWindow.FindName("myEditorGroupBox") as GroupBox).Content = null;
      (Application.Current.MainWindow.FindName("myEditorGroupBox") as GroupBox).Visibility = Visibility.Hidden;
    }
  }
}
