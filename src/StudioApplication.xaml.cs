/*
 * Routes exceptions that escape the WPF dispatcher. Once the main StudioWindow is visible, that
 * window handles them and the application keeps running. Before that, or when the main window is
 * of another type, a message box reports the failure and the application exits with code -1.
 */
using System;
using System.Windows;

namespace TorneNex.SymeLix
{
    #region Studio Application Class

    public partial class StudioApplication : System.Windows.Application
    {
        #region Event Handling Methods

        private void Application_Startup( object sender, StartupEventArgs theEventArguments )
        {
        }


        private void Application_DispatcherUnhandledException( object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs theEventArguments )
        {
            StudioWindow aMainWindow = Current.MainWindow as StudioWindow;

            if ( aMainWindow != null && aMainWindow.Visibility == Visibility.Visible )
            {
                aMainWindow.HandleException( theEventArguments.Exception );
                // Marking the exception handled stops WPF from ending the application after the
                // window has dealt with it.
                theEventArguments.Handled = true;
            }
            else
            {
                MessageBox.Show( string.Format( "Startup Application failed.\n\n{0}", theEventArguments.Exception.ToString() ), "Exception Handling", MessageBoxButton.OK, MessageBoxImage.Stop );
                Current.Shutdown( -1 );
            }
        }

        #endregion
    }

    #endregion
}
