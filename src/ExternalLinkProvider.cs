using System;
using System.Diagnostics;
using System.Windows;

namespace TorneNex.SymeLix
{
    /*
     * This utility class provides functionality to navigate external links in the internet browser of the runtime device.
     */
    public class ExternalLinkProvider
    {
        /*
         * Navigate a link in the preconfigured external internet browser.
         */
        public static void Navigate(string theReference)
        {
            try
            {
                Process aProcess = new Process();
                aProcess.StartInfo.FileName = PathProvider.Instance.InternetBrowserExecutableFilePath;
                // The reference is quoted so spaces stay in one argument; inner quotes become %22
                // so they cannot end the quoting early.
                aProcess.StartInfo.Arguments = theReference == null
                    ? null
                    : "\"" + theReference.Replace("\"", "%22") + "\"";
                aProcess.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                aProcess.Start();
            }
            catch (Exception anException)
            {
                // Every start failure, including a missing browser path, is wrapped with the
                // reference for the caller.
                throw new GarbeLor(string.Format("Open external internet browser to navigate link '{0}' failed.", theReference), anException);
            }
        }
    }
}
