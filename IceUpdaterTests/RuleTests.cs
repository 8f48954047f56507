/*
 * Tests the rules the jobs rest on: version parsing and ordering, refusal of a version file
 * without a version, property patching, string-replacement failures, and the ways a patch run
 * stops, namely a No answer, a locked file, a configured file the updater lacks and a step that
 * throws. Tests touching files use their own TestProgram; the version test needs none.
 */
using System;
using System.IO;
using System.Linq;
using IceUpdaterLib.Common;
using IceUpdaterLib.IceObjects;
using IceUpdaterLib.Notification;
using IceUpdaterLib.Patch;
using Xunit;

namespace IceUpdaterTests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void IceVersionKeepsTheDigitsOfEachPartAndOrdersByNumber()
        {
            // The leading text is ignored, a part with no digits is dropped and the list is padded
            // to four numbers: "1.beta.10" gives 1, 10, 0, 0.
            var version = new IceVersion("ICE version 1.beta.10", null);
            var older = new IceVersion("1.9.5", null);

            Assert.Equal(new[] { 1, 10, 0, 0 }, version.VersionNumbers);
            Assert.Equal(1, version.CompareTo(older));
            // The very instance is returned, and an empty sequence gives null.
            Assert.Same(version, PatchLogic.FindMostRecentVersion(new[] { older, version, new IceVersion("1.2", null) }));
            Assert.Null(PatchLogic.FindMostRecentVersion(new IceVersion[0]));
        }

        [Fact]
        public void IceVersionFileWithoutAVersionIsRefused()
        {
            using (var program = new TestProgram())
            {
                string path = Path.Combine(program.Root, IceVersion.IceVersionFileName);
                File.WriteAllText(path, "no version here");

                Assert.Throws<InvalidOperationException>(() => IceVersion.FromFile(path));
            }
        }

        [Fact]
        public void PatchFilesReplacesAppendsAndSkipsBlankOptionalProperties()
        {
            using (var program = new TestProgram())
            {
                string path = Path.Combine(program.Root, "ice", "a.properties");
                // Written with "\r\n" line ends; the patched file is expected with "\n" only.
                TestProgram.Write(path, "one=1\r\ntwo=2");
                // two is changed in place, three is appended at the end, and four, blank but
                // optional, is left out.
                program.WriteConfig("a.properties",
                    "<IceProperty Name=\"two\" Value=\"22\" /><IceProperty Name=\"three\" Value=\"3\" /><IceProperty Name=\"four\" Value=\"\" IsOptional=\"true\" />");

                PatchLogic.PatchFiles(Path.GetDirectoryName(path), new IceConfig(new FileConfigProvider(), program.PathProvider));

                Assert.Equal("one=1\ntwo=22\nthree=3", File.ReadAllText(path));
            }
        }

        [Fact]
        public void StringReplacementStopsOnAMissingTargetOrOutFileOrText()
        {
            using (var program = new TestProgram())
            {
                string replaceRoot = Path.Combine(program.Root, "Replacements");
                string target = Path.Combine(program.Root, "ice");
                // Only the .in file exists at first; each later call has one more piece in place,
                // so three failures appear in turn.
                TestProgram.Write(Path.Combine(replaceRoot, "a.txt.in"), "x");
                Directory.CreateDirectory(target);

                Assert.Contains("Cannot locate target file", Assert.Throws<FileNotFoundException>(() => PatchLogic.PerformArbitraryStringReplacement(replaceRoot, target)).Message);

                File.WriteAllText(Path.Combine(target, "a.txt"), "y");
                Assert.Contains("Missing .out file", Assert.Throws<FileNotFoundException>(() => PatchLogic.PerformArbitraryStringReplacement(replaceRoot, target)).Message);

                File.WriteAllText(Path.Combine(replaceRoot, "a.txt.out"), "z");
                // Both files exist but "x" is not in the target's text "y"; Assert.Throws needs
                // exactly Exception, not a subtype.
                Assert.Contains("Could not locate .in file", Assert.Throws<Exception>(() => PatchLogic.PerformArbitraryStringReplacement(replaceRoot, target)).Message);
                // The failed call left the target file untouched.
                Assert.Equal("y", File.ReadAllText(Path.Combine(target, "a.txt")));
            }
        }

        [Fact]
        public void NoAtTheInstallPromptInstallsNothing()
        {
            using (var program = new TestProgram())
            {
                // Answer is the reply the notifier gives to every question.
                program.Notifier.Answer = Response.No;

                program.ApplyPatch(program.AddUpdater("1.0.0"));

                // Refusing the install ends the run with this status and creates no install
                // folder.
                Assert.Equal("Installation canceled by user", program.Statuses.Last());
                Assert.False(Directory.Exists(program.IceInstallPath));
            }
        }

        [Fact]
        public void NoAtTheTomcatPromptLeavesTheInstallUntouched()
        {
            using (var program = new TestProgram())
            {
                string versionFile = Path.Combine(program.IceInstallPath, IceVersion.IceVersionFileName);
                TestProgram.Write(versionFile, "ICE version 1.0.0");
                // The install exists, so this is an update, and the No answers the Tomcat
                // reminder.
                program.Notifier.Answer = Response.No;

                program.ApplyPatch(program.AddUpdater("1.1.0"));

                Assert.Equal("Please stop Tomcat before continuing", program.Statuses.Last());
                // The old version stays and no backup exists, so the reminder comes before any
                // change.
                Assert.Equal("ICE version 1.0.0", File.ReadAllText(versionFile));
                Assert.Empty(program.BackupService.FromBackupsDirectory(FilePaths.BackupDirectoryPath));
            }
        }

        [Fact]
        public void FileInUseStopsTheUpdateBeforeTheBackup()
        {
            using (var program = new TestProgram())
            {
                string versionFile = Path.Combine(program.IceInstallPath, IceVersion.IceVersionFileName);
                TestProgram.Write(versionFile, "ICE version 1.0.0");

                // FileShare.None keeps VerifyFilesNotInUseStep's exclusive open failing while the
                // patch runs inside this using.
                using (File.Open(versionFile, FileMode.Open, FileAccess.Read, FileShare.None))
                    program.ApplyPatch(program.AddUpdater("1.1.0"));

                Assert.Contains("is in use", program.Statuses.Last());
                Assert.Contains(IceVersion.IceVersionFileName, program.Statuses.Last());
                // No backup exists, so the in-use check runs before CreateBackupStep.
                Assert.Empty(program.BackupService.FromBackupsDirectory(FilePaths.BackupDirectoryPath));
            }
        }

        [Fact]
        public void ConfiguredFileMissingFromTheUpdaterStopsTheProcess()
        {
            using (var program = new TestProgram())
            {
                // An empty property list still makes the file required; VerifyIceFilesExist stops
                // the run before any install folder is made.
                program.WriteConfig("conf.properties", "");

                program.ApplyPatch(program.AddUpdater("1.0.0"));

                Assert.Contains("'conf.properties' could not be located", program.Statuses.Last());
                Assert.False(Directory.Exists(program.IceInstallPath));
            }
        }

        [Fact]
        public void FailingStepGivesProcessFailedException()
        {
            using (var program = new TestProgram())
            {
                // Both properties are required and blank, so PatchFilesStep throws; the process
                // rethrows that as ProcessFailedException naming the step, with the original as
                // the inner exception.
                program.WriteConfig(PatchLogic.IcePropertiesFile, "<IceProperty Name=\"km.threads\" Value=\"\" /><IceProperty Name=\"km.name\" Value=\"\" />");

                var ex = Assert.Throws<ProcessFailedException>(() => program.ApplyPatch(program.AddUpdater("1.0.0")));

                Assert.Equal("Process failed at step 'Patch Configuration Files'", ex.Message);
                Assert.Contains("'km.name' is required", Assert.IsType<InvalidOperationException>(ex.InnerException).Message);
            }
        }
    }
}
