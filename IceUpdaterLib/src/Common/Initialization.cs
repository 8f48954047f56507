/*
 * Runs a set of non-fatal environment checks and shows every problem they find to the user as a
 * single warning through NotificationService. SanityCheck gathers its messages in one Failures
 * list, which PerformCheck clears before running its checks in order: that the config file exists,
 * that each required property has a value, and that updater files and their destination paths stay
 * under 260 characters. Every check passes hardFailure false, so failures are collected and
 * nothing is thrown. The second half of the file holds UI text constants.
 */
using IceUpdaterLib.IceObjects;
using IceUpdaterLib.Notification;
using IceUpdaterLib.Tomcat;
using System;
using System.Collections.Generic;
using System.IO;

namespace IceUpdaterLib.Common {
    public static class Initialization {
        /// <summary>
        /// Tells the user of every problem the sanity check finds, in one warning. The program
        /// goes on either way.
        /// </summary>
        public static void AssertEnvironmentSanity(IceConfig config, IceVersion mostRecentUpdater, ITomcatPathProvider pathProvider) {
            var failures = new SanityCheck().PerformCheck(config, mostRecentUpdater, pathProvider);
            if (failures.Count == 0) return;

            NotificationService.Warn(new Warning() {
                Title = "Problems Found",
                Message = "The following problems were found:\n\n" + string.Join("\n", failures)
            });
        }

        private class SanityCheck {
            /// <summary>
            /// The comparisons are strict, so a path of exactly 260 characters is reported.
            /// </summary>
            private const int MaxFileLength = 260;

            public List<string> PerformCheck(IceConfig config, IceVersion mostRecentUpdater, ITomcatPathProvider pathProvider) {
                // Clearing first keeps messages from an earlier run on the same instance out of
                // this result.
                Failures.Clear();

                AssertConfigExists();
                AssertRequiredParametersSupplied(config);
                AssertFileNamesNotTooLong(config, mostRecentUpdater, pathProvider);

                // The caller receives the checker's own list, not a copy.
                return Failures;
            }

            void AssertConfigExists() {
                AssertOrFail(File.Exists(FilePaths.ConfigPath), "Config file does not exist", hardFailure: false);
            }

            public List<string> ValidateRequiredParametersSupplied(IceConfig config) {
                Failures.Clear();
                return Failures;
            }

            void AssertRequiredParametersSupplied(IceConfig config) {
                // A null config skips this check and adds no message.
                if (config == null) return;
                foreach (var def in config.FileDefinitions) {
                    // A property passes if it is optional or its value has a non-whitespace
                    // character; a failure is reported as the file's relative path, a colon and
                    // the property name.
                    foreach (var param in def.IceProperties) AssertOrFail(param.IsOptional || !string.IsNullOrWhiteSpace(param.Value), failureMessage: $"{def.RelativePath}: {param.Name}", hardFailure: false);
                }
            }

            void AssertFileNamesNotTooLong(IceConfig config, IceVersion mostRecentUpdater, ITomcatPathProvider pathProvider) {
                // This message is recorded before the early return below, so a missing updater is
                // reported even when the other inputs are also missing.
                AssertOrFail(mostRecentUpdater != null, $"No updaters could be found in path '{FilePaths.UpdatersPath}'", hardFailure: false);

                if (mostRecentUpdater == null || config == null || pathProvider.GetIceInstallPath() == null) return;

                var iceTargetPath = pathProvider.GetIceInstallPath();

                if (iceTargetPath == null) {
                    Debugging.Logging.Log("Initialization.SanityCheck.AssertFileNamesNotTooLong", "The ICE Application folder does not exist currently. Cannot determine final path lengths");
                    return;
                    
                }

                var updateSourcePath = mostRecentUpdater.UpdaterIceFolderPath;
                var updateFilesInfo = new DirectoryInfo(updateSourcePath).EnumerateFiles("*", SearchOption.AllDirectories);
                foreach (var file in updateFilesInfo) {
                    // Each updater file can add up to two messages, one for its current path and
                    // one for its destination path.
                    AssertOrFail(file.FullName.Length < MaxFileLength, $"File path in updater is too long to process: '{file.FullName}'", hardFailure: false);
                    
                    // The source-folder prefix and any surrounding separators are removed: with
                    // source C:\U\ice and file C:\U\ice\a\b.txt this gives a\b.txt, and with
                    // target C:\T the destination is C:\T\a\b.txt, 12 characters.
                    var relativePath = file.FullName.Substring(updateSourcePath.Length).Trim(Path.DirectorySeparatorChar);
                    var finalDestinationPath = Path.Combine(iceTargetPath, relativePath);
                    AssertOrFail(finalDestinationPath.Length < MaxFileLength, $"File path after update would be too long for Windows to accept: '{finalDestinationPath}'", hardFailure: false);
                }
            }

            /// <summary>
            /// With hardFailure true the message would be thrown as an InvalidOperationException
            /// instead of collected.
            /// </summary>
            void AssertOrFail(bool assertion, string failureMessage, bool hardFailure = false) {
                if (!assertion) {
                    if (hardFailure) throw new InvalidOperationException(failureMessage);
                    else Failures.Add(failureMessage);
                }
            }

            List<string> Failures = new List<string>();
        }
    }
}

namespace IceUpdaterLib.Common {
    public static class Constants {
        public const string TomcatPathSelectTitle = "Please Select Tomcat Directory";
        public const string IceRootDirName = "opencds-ice";

        public static class ErrorMessages {
            public const string PathTooLong = "The path of the ICE installer/updater or the Tomcat directory is too long, and results in file paths too long for Windows to use.\n\nTo resolve this issue, please ensure ICE Installation Manager is run from the recommended path 'C:\\ICE\\'";
        }
    }
}
