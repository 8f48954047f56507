/*
 * Holds two quoted parameter values: a properties-file location under the user's home folder, and
 * a bare properties file name.
 */
using IceUpdaterLib.Common;
using IceUpdaterLib.IceObjects;
using IceUpdaterLib.Notification;

namespace IceUpdaterLib.Patch {
    public static class ConfigFileConstants {
        public const string OpencdsPropertiesPathParameter = @"""file:${user.home}/.opencds/opencds.properties""";
        public const string FixedOpencdsPropertiesPathParameter = @"""opencds.properties""";
    }
}
