/*
 * Each TestProgram builds its own program folder under the temp path, points FilePaths at it and
 * installs a TestNotifier as the NotificationService notifier. A test adds updater folders with
 * AddUpdater, may write ice.config with WriteConfig, then runs ApplyPatch, which reuses this
 * instance's backup service and path provider. Because both targets are static, creating a new
 * TestProgram replaces the previous one's settings, and Dispose removes the whole folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IceUpdaterLib.Backup;
using IceUpdaterLib.Common;
using IceUpdaterLib.IceObjects;
using IceUpdaterLib.Notification;
using IceUpdaterLib.Patch;
using IceUpdaterLib.Tomcat;
using Xunit;

// FilePaths and NotificationService are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IceUpdaterTests
{
    /// <summary>
    /// A program folder in the temp folder, laid out as beside the program, with the shipped
    /// ice.config.default, and a Tomcat folder inside it.
    /// </summary>
    public sealed class TestProgram : IDisposable
    {
        public readonly string Root;
        public readonly string TomcatPath;
        public readonly TestNotifier Notifier = new TestNotifier();
        public readonly DefaultBackupService BackupService = new DefaultBackupService();
        public readonly ConfigFileTomcatPathProvider PathProvider = new ConfigFileTomcatPathProvider();
        public readonly List<string> Statuses = new List<string>();

        public TestProgram(bool setTomcatPath = true)
        {
            // The "N" format gives 32 hex digits with no dashes, so each instance gets a fresh
            // folder name.
            Root = Path.Combine(Path.GetTempPath(), "IceUpdaterTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            // FilePaths' private static _runFolder is set by reflection before any FilePaths path
            // below is read.
            typeof(FilePaths).GetField("_runFolder", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Root);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FilePaths.Constants.IceDefinition), FilePaths.ConfigDefinitionPath);
            NotificationService.Notifier = Notifier;

            TomcatPath = Path.Combine(Root, "tomcat");
            Directory.CreateDirectory(Path.Combine(TomcatPath, "webapps"));
            // Passing false leaves the provider without a Tomcat path, though the webapps folder
            // is still created.
            if (setTomcatPath) PathProvider.SetTomcatPath(TomcatPath);
        }

        public string IceInstallPath => PathProvider.GetIceInstallPath();

        /// <summary>
        /// Updaters/&lt;version&gt;/opencds-ice with the files that the steps read.
        /// </summary>
        public IceVersion AddUpdater(string version)
        {
            string iceFolder = Path.Combine(FilePaths.UpdatersPath, version, PatchLogic.IcePatchFolder);
            Write(Path.Combine(iceFolder, "WEB-INF", "beans.xml"), "<property location=" + ConfigFileConstants.OpencdsPropertiesPathParameter + " />");
            // The empty km.threads line lets a patch show replacement: a property named km.threads
            // with value 4 turns "km.threads=" into "km.threads=4" rather than appending a line.
            Write(Path.Combine(iceFolder, PatchLogic.IcePropertiesTemplateFile), "km.threads=\nkm.name=ice");
            Write(Path.Combine(iceFolder, "sec.xml.sample"), "<user><enabled>true</enabled></user>");
            Write(Path.Combine(iceFolder, IceVersion.IceVersionFileName), "ICE version " + version);
            // The version is parsed back from the version file just written, as a real updater
            // would be.
            return IceVersion.FromFile(Path.Combine(iceFolder, IceVersion.IceVersionFileName));
        }

        /// <summary>
        /// Writes ice.config with one file definition holding the given IceProperty elements.
        /// </summary>
        public void WriteConfig(string relativePath, string properties)
        {
            // The properties text goes in as raw XML, so callers pass whole IceProperty elements.
            // Neither argument is escaped.
            File.WriteAllText(FilePaths.ConfigPath, "<IceConfig><IceFileDefinition RelativePath=\"" + relativePath + "\">" + properties + "</IceFileDefinition></IceConfig>");
        }

        /// <summary>
        /// Runs the patch as MainViewModel.Execute does, on ice.config, bootstrapped if missing.
        /// </summary>
        public void ApplyPatch(IceVersion updater)
        {
            // Bootstrapping happens only when ice.config is missing, so a config written with
            // WriteConfig beforehand wins.
            if (!File.Exists(FilePaths.ConfigPath)) FilePaths.BootstrapConfigFromDefinitionsFile();
            var process = new PatchProcess(updater, new IceConfig(new FileConfigProvider(), PathProvider), PathProvider, BackupService);
            // The handler is attached before ApplyPatch so every status message is recorded in
            // order.
            process.NewStatus += (sender, e) => Statuses.Add(e.Message);
            process.ApplyPatch();
        }

        public static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Answers every prompt with Answer and keeps what it was told.
    /// </summary>
    public class TestNotifier : INotifier
    {
        public Response Answer = Response.Yes;
        public readonly List<Warning> Warnings = new List<Warning>();
        public readonly List<string> Messages = new List<string>();

        public void Warn(Warning warning)
        {
            // Only warnings that ask for input get an answer. It is set before the warning is
            // stored, so Warnings holds the answered object.
            if (warning.RequiresInput) warning.InputResult = Answer;
            Warnings.Add(warning);
        }

        /// <summary>
        /// Titles are ignored, and plain, error and fatal messages all go into the same Messages
        /// list.
        /// </summary>
        public void Notify(string message, string title = null) => Messages.Add(message);
        public void NotifyOfError(string message, string title = null) => Messages.Add(message);
        public void ApplicationFatalError(string message, string title = null, Exception ex = null) => Messages.Add(message);
    }
}
