/*
 * Asks the user for a Tomcat folder, with a WPF window as the modal parent, and reports success.
 */
namespace IceUpdaterLib.Tomcat {
    public interface ITomcatPathRequester {
        bool GetPathFromUser(System.Windows.Window modalParent, out string tomcatPath);
    }
}
