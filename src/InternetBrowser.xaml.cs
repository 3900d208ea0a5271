/*
 * Hosts a web browser control with back, home and forward buttons for viewing local XHTML
 * documents. Navigate shows a wait cursor around the navigation call. The back and forward buttons
 * act only when the browser reports history in that direction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Interaction logic for InternetBrowser.xaml.
    /// </summary>
    public partial class InternetBrowser : UserControl
    {
        public InternetBrowser()
        {
            InitializeComponent();
        }

        public void Navigate(Uri theFileUri)
        {
            // The override is cleared as soon as Navigate returns, so the wait cursor covers the
            // call itself rather than the whole page load.
            Mouse.OverrideCursor = Cursors.Wait;
            myWebBrowser.Navigate(theFileUri);
            Mouse.OverrideCursor = null;
        }

        private void myViewPreviousButton_Click(object theSender, RoutedEventArgs e)
        {
            // Checking first keeps GoBack from being called with an empty back history.
            if (myWebBrowser.CanGoBack)
            {
                myWebBrowser.GoBack();
            }
        }

        private void myViewHomeButton_Click(object theSender, RoutedEventArgs e)
        {
            // The site-of-origin pack URI resolves against the application's launch location, so
            // the start page is read from the Data folder beside the program.
            myWebBrowser.Navigate(new Uri("pack://siteoforigin:,,,/Data/Documents/Text/Start.xhtml"));
        }

        private void myViewNextButton_Click(object theSender, RoutedEventArgs e)
        {
            if (myWebBrowser.CanGoForward)
            {
                myWebBrowser.GoForward();
            }
        }

        private void myViewModeButton_Click(object theSender, RoutedEventArgs e)
        {
        }

        private void myViewHistoryComboBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }
        private void myViewHistoryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs theEventArguments)
        {
        }

        private void myViewButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void myPrintButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void mySaveButton_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
