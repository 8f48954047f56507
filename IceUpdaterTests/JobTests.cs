/*
 * Tests the program's whole jobs: start-up of MainViewModel, remembering the Tomcat folder,
 * installing, updating and restoring a backup. Each test builds its own program tree with a
 * TestProgram in a using block, which supplies the path provider, backup service and a notifier
 * that records warnings and messages. ApplyPatch runs the full step sequence for an updater and
 * leaves the run's statuses in Statuses; Files flattens a folder into sorted "path=contents" lines
 * so a whole tree is compared in one assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IceUpdaterLib.Common;
using IceUpdaterLib.IceObjects;
using IceUpdaterLib.Notification;
using IceUpdaterLib.Patch;
using IceUpdaterLib.Tomcat;
using IceUpdaterWin.ViewModel;
using Ionic.Zip;
using Xunit;

namespace IceUpdaterTests
{
    /// <summary>
    /// The program's jobs, with the parts joined as MainViewModel joins them.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartBootstrapsTheConfigListsNewestFirstAndReportsSanityFailures()
        {
            // The Tomcat folder is left unset, so the view model must ask for one.
            using (var program = new TestProgram(setTomcatPath: false))
            {
                program.AddUpdater("1.9.0");
                program.AddUpdater("1.10.0");
                // Named in IceBackup.FolderNameFormat, so each backup's date comes from its name
                // rather than its creation time.
                Directory.CreateDirectory(Path.Combine(FilePaths.BackupDirectoryPath, "2026-01-05_10.00.00"));
                Directory.CreateDirectory(Path.Combine(FilePaths.BackupDirectoryPath, "2026-03-01_09.30.00"));

                // Building the view model does the start-up: it must write the missing config file
                // and list the updaters, the backups and the install state.
                var viewModel = new MainViewModel(program.PathProvider, null, new FileConfigProvider(), program.BackupService);

                Assert.True(File.Exists(FilePaths.ConfigPath));
                // Ordered by number, newest first: 1.10.0 precedes 1.9.0 since 10 > 9, where plain
                // text order would put 1.9.0 first.
                Assert.Equal(new[] { "1.10.0", "1.9.0" }, viewModel.AvailableUpdaters.Select(x => x.VersionNumberString));
                Assert.Same(viewModel.AvailableUpdaters[0], viewModel.SelectedUpdater);
                // Backups appear newest first, in IceBackup.ToString's "yyyy-MM-dd HH:mm:ss" form.
                Assert.Equal(new[] { "2026-03-01 09:30:00", "2026-01-05 10:00:00" }, viewModel.AvailableBackups.Select(x => x.ToString()));
                Assert.Equal("Not Installed", viewModel.InstalledIceVersion);
                Assert.True(viewModel.PathSelectRequired);
                // The default configuration passes the start-up check, so no warning is shown.
                Assert.Empty(program.Notifier.Warnings);

                // A property written without IsOptional is required, and a value of a single space
                // counts as blank, so the next start-up warns once, naming file and property.
                program.WriteConfig(PatchLogic.IcePropertiesFile, "<IceProperty Name=\"km.name\" Value=\" \" />");
                new MainViewModel(program.PathProvider, null, new FileConfigProvider(), program.BackupService);

                Assert.Contains("opencds.properties: km.name", Assert.Single(program.Notifier.Warnings).Message);
            }
        }

        [Fact]
        public void TomcatFolderIsSavedAndFoundAgainWithTheInstalledVersion()
        {
            using (var program = new TestProgram(setTomcatPath: false))
            {
                program.PathProvider.SetTomcatPath(program.TomcatPath);
                Assert.Equal(program.TomcatPath, File.ReadAllText(FilePaths.PathRelativeToApp("tomcat.path")));

                // A new provider reads the saved folder back, as it would at the next launch.
                var provider = new ConfigFileTomcatPathProvider();
                Assert.Equal(program.TomcatPath, provider.GetTomcatPath());
                // The version file inside the install is what gives InstalledIceVersion: "ICE
                // version 1.2.3" shows as "1.2.3".
                TestProgram.Write(Path.Combine(provider.GetIceInstallPath(), IceVersion.IceVersionFileName), "ICE version 1.2.3");

                var viewModel = new MainViewModel(provider, null, new FileConfigProvider(), program.BackupService);

                Assert.True(File.Exists(Path.Combine(program.TomcatPath, "webapps", "opencds-ice", IceVersion.IceVersionFileName)));
                Assert.False(viewModel.PathSelectRequired);
                Assert.Equal("1.2.3", viewModel.InstalledIceVersion);
                Assert.Equal("Update to Selected ICE Version", viewModel.ExecuteButtonText);
            }
        }

        [Fact]
        public void InstallPutsThePatchedIceIntoTomcat()
        {
            using (var program = new TestProgram())
            {
                var updater = program.AddUpdater("1.2.3");
                // Two replacement pairs mirror the WEB-INF path under a Replacements folder beside
                // the updater's ICE folder; each .in text occurs in the updater file, and the
                // matching .out holds what replaces it.
                TestProgram.Write(Path.Combine(updater.UpdaterIceFolderPath, "WEB-INF", "web.xml"), "<timeout>30</timeout>");
                string replacements = Path.Combine(Path.GetDirectoryName(updater.UpdaterIceFolderPath), "Replacements", "WEB-INF");
                TestProgram.Write(Path.Combine(replacements, "web.xml.in"), "<timeout>30</timeout>");
                TestProgram.Write(Path.Combine(replacements, "web.xml.out"), "<timeout>60</timeout>");
                TestProgram.Write(Path.Combine(updater.UpdaterIceFolderPath, "WEB-INF", "log.ini"), "level=info");
                TestProgram.Write(Path.Combine(replacements, "log.ini.in"), "level=info");
                TestProgram.Write(Path.Combine(replacements, "log.ini.out"), "level=debug");

                // No install exists yet, so the process runs as an installer and asks "Create ICE
                // installation?", which the notifier answers Yes.
                program.ApplyPatch(updater);

                string install = program.IceInstallPath;
                Assert.Equal(Response.Yes, program.Notifier.Warnings.Single(x => x.Title == "Create ICE installation?").InputResult);
                Assert.Equal("ICE version 1.2.3", File.ReadAllText(Path.Combine(install, IceVersion.IceVersionFileName)));
                // The properties file is expected with "\n" line ends only, km.threads set to this
                // machine's processor count and km.name to "ice".
                Assert.Equal("km.threads=" + Environment.ProcessorCount + "\nkm.name=ice", File.ReadAllText(Path.Combine(install, PatchLogic.IcePropertiesFile)));
                Assert.Contains(ConfigFileConstants.FixedOpencdsPropertiesPathParameter, File.ReadAllText(Path.Combine(install, "WEB-INF", "beans.xml")));
                Assert.Equal("<user><enabled>false</enabled></user>", File.ReadAllText(Path.Combine(install, "sec.xml")));
                // Both replacements took effect: 30 became 60 and info became debug.
                Assert.Equal("<timeout>60</timeout>", File.ReadAllText(Path.Combine(install, "WEB-INF", "web.xml")));
                Assert.Equal("level=debug", File.ReadAllText(Path.Combine(install, "WEB-INF", "log.ini")));
                // The war is a zip of the install; its entry names use "/" separators.
                using (var war = ZipFile.Read(Path.Combine(program.TomcatPath, "webapps", "opencds-ice.war")))
                {
                    Assert.Contains(PatchLogic.IcePropertiesFile, war.EntryFileNames);
                    Assert.Contains("WEB-INF/beans.xml", war.EntryFileNames);
                }
                Assert.Contains("installed", Assert.Single(program.Notifier.Messages));
                Assert.Equal("Completed", program.Statuses.Last());
            }
        }

        [Fact]
        public void UpdateBacksUpTheOldFilesAndInstallsTheNewVersion()
        {
            using (var program = new TestProgram())
            {
                string install = program.IceInstallPath;
                // A version file in the install folder makes this run an update rather than an
                // install.
                TestProgram.Write(Path.Combine(install, IceVersion.IceVersionFileName), "ICE version 1.0.0");
                TestProgram.Write(Path.Combine(install, "WEB-INF", "old.jar"), "old");

                program.ApplyPatch(program.AddUpdater("1.1.0"));

                // An update asks a "Reminder" question, answered Yes here.
                Assert.Equal(Response.Yes, program.Notifier.Warnings.Single(x => x.Title == "Reminder").InputResult);
                // Exactly one backup was made, holding the old files unchanged, while old.jar is
                // gone from the install because the old files are deleted during the update.
                var backup = Assert.Single(program.BackupService.FromBackupsDirectory(FilePaths.BackupDirectoryPath));
                Assert.Equal(new[] { "README.HISTORY=ICE version 1.0.0", "WEB-INF/old.jar=old" }, Files(backup.BackupPath));
                Assert.False(File.Exists(Path.Combine(install, "WEB-INF", "old.jar")));
                Assert.Equal("ICE version 1.1.0", File.ReadAllText(Path.Combine(install, IceVersion.IceVersionFileName)));
                Assert.Contains("updated", Assert.Single(program.Notifier.Messages));
            }
        }

        [Fact]
        public void RestoreLeavesExactlyTheBackupsFiles()
        {
            using (var program = new TestProgram())
            {
                string install = program.IceInstallPath;
                TestProgram.Write(Path.Combine(install, IceVersion.IceVersionFileName), "ICE version 1.0.0");
                TestProgram.Write(Path.Combine(install, "WEB-INF", "beans.xml"), "old");
                // The backup is taken, then the install changes three ways: a file edited, one
                // added and one deleted.
                program.BackupService.CreateBackup(install);
                TestProgram.Write(Path.Combine(install, IceVersion.IceVersionFileName), "ICE version 2.0.0");
                TestProgram.Write(Path.Combine(install, "new.jar"), "new");
                File.Delete(Path.Combine(install, "WEB-INF", "beans.xml"));

                var backup = program.BackupService.FromBackupsDirectory(FilePaths.BackupDirectoryPath).First();
                program.BackupService.RestoreBackup(backup, program.PathProvider.GetIceInstallPath());

                // Restoring must undo all three: the edit reverts, the added file goes and the
                // deleted file returns.
                Assert.Equal(new[] { "README.HISTORY=ICE version 1.0.0", "WEB-INF/beans.xml=old" }, Files(install));
            }
        }

        /// <summary>
        /// Each file below the folder as "relative/path=contents", in order.
        /// </summary>
        internal static IEnumerable<string> Files(string folder)
        {
            // With root "C:\b", the file "C:\b\WEB-INF\x" gives "WEB-INF/x", as the folder and one
            // separator are cut off; the ordinal sort fixes the order regardless of culture or
            // enumeration order.
            string root = new DirectoryInfo(folder).FullName;
            return new DirectoryInfo(root).EnumerateFiles("*", SearchOption.AllDirectories)
                .Select(x => x.FullName.Substring(root.Length + 1).Replace('\\', '/') + "=" + File.ReadAllText(x.FullName))
                .OrderBy(x => x, StringComparer.Ordinal);
        }
    }
}
