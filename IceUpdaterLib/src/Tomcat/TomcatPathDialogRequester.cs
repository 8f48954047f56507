/*
 * Asks for the Tomcat folder with a folder picker shown modally over the given window, returning
 * true only when the dialog is confirmed and the chosen folder exists; otherwise the path is null.
 */
using System.IO;
using System.Windows;
using System.Windows.Forms;
using WPFFolderBrowser;

namespace IceUpdaterLib.Tomcat
{
    public class TomcatPathDialogRequester : ITomcatPathRequester
    {
        public bool GetPathFromUser(Window modalParent, out string tomcatPath)
        {
            var dialog = new WPFFolderBrowserDialog(Common.Constants.TomcatPathSelectTitle);
            dialog.DereferenceLinks = true;
            var result = dialog.ShowDialog(modalParent);
            
            if (result == true)
            {
                if (Directory.Exists(dialog.FileName))
                {
                    tomcatPath = dialog.FileName;
                    return true;
                }
            }
            tomcatPath = null;
            return false;


        }
    }
}
