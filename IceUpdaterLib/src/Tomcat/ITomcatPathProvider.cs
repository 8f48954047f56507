/*
 * Gets, tries to get and sets the Tomcat folder path, and provides the webapps and ICE install
 * paths.
 */
using IceUpdaterLib.Common;

namespace IceUpdaterLib.Tomcat {
    public interface ITomcatPathProvider {
        bool TryGetTomcatPath(out string tomcatPath);
        string GetTomcatPath();
        void SetTomcatPath(string newPath);
        string GetWebappsPath();

        string GetIceInstallPath();
    }
}
