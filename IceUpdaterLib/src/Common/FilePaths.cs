/*
 * Resolves the program's well-known file and folder locations against the folder of the entry
 * assembly. Settable overrides can replace the config, backup and updater paths; the
 * definitions-file path has no override. The file also checks path strings for invalid characters
 * and creates the config file by copying the definitions file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace IceUpdaterLib.Common {
    public static class FilePaths {
        /// <summary>
        /// The invalid-character set is read once and reused for every validation.
        /// </summary>
        static readonly char[] InvalidPathChars = System.IO.Path.GetInvalidPathChars();
        /// <summary>
        /// Each override is used only when it is non-null, and otherwise the default under the run
        /// folder applies, so an override must be set before the matching path property is read.
        /// </summary>
        public static class Overrides {
            public static string ConfigFilePath { get; set; }
            public static string BackupDirectoryPath { get; set; }
            public static string UpdaterDirectoryPath { get; set; }
        }

        public static class Constants {
            public const string IceConfig = "ice.config";
            public const string IceDefinition = "ice.config.default";
            public const string BackupDirectoryName = "Backups";
            public const string UpdaterDirectoryName = "Updaters";
        }

        static string _runFolder;

        /// <summary>
        /// Requires that the definitions file exists and that the config file does not, so an
        /// existing config is never overwritten.
        /// </summary>
        public static void BootstrapConfigFromDefinitionsFile() {
            var fromPath = ConfigDefinitionPath;
            var toPath = ConfigPath;

            if (!File.Exists(fromPath)) throw new FileNotFoundException($"ICE configuration definitions file does not exist at path '{fromPath}'");
            if (File.Exists(toPath)) throw new InvalidOperationException("The configuration file already exists");
            File.Copy(fromPath, toPath);
        }

        public static bool IsPathValid(string path, out string error) {
            // A UNC path starts with two backslashes; any colon in such a path is rejected, as in
            // a server path that contains a drive letter.
            if (path.StartsWith(@"\\") && path.Contains(':')) {
                error = "UNC paths may not contain colons";
                return false;
            }

            var invalidChars = InvalidPathChars.Where(x => path.Contains(x));

            if (invalidChars.Any()) {
                // Each invalid character that occurs is listed once, in the order of the
                // invalid-character set, with no separators.
                error = $"Path contains invalid characters: {string.Join("", invalidChars.ToArray())}";
                return false;
            } else {
                error = null;
                return true;
            }
        }

        public static string ConfigPath => Overrides.ConfigFilePath ?? PathRelativeToApp(Constants.IceConfig);
        public static string ConfigDefinitionPath => PathRelativeToApp(Constants.IceDefinition);
        public static string UpdatersPath => Overrides.UpdaterDirectoryPath ?? PathRelativeToApp(Constants.UpdaterDirectoryName);
        public static string BackupDirectoryPath => Overrides.BackupDirectoryPath ?? PathRelativeToApp(Constants.BackupDirectoryName);
        
        /// <summary>
        /// The folder is computed on first use and then cached for the rest of the process.
        /// </summary>
        private static string RunFolder {
            get {
                if (_runFolder == null) {
                    var assemblyLocation = Assembly.GetEntryAssembly().Location;
                    _runFolder = Path.GetDirectoryName(assemblyLocation);
                }
                return _runFolder;
            }
        }

        /// <summary>
        /// Path.Combine returns the second argument unchanged when it is rooted, so an absolute
        /// path passes through unaltered.
        /// </summary>
        public static string PathRelativeToApp(string relativePath) {
            return Path.Combine(RunFolder, relativePath);
        }
    }
}
