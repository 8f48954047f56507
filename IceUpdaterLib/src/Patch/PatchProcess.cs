/*
 * Drives a patch run by passing itself to every step, so steps can read the updater version,
 * config, Tomcat path provider and backup service, and can change Mode. The constructor builds
 * three fixed step lists, and ApplyPatch runs them in sequence. After each step, its result
 * decides whether to report, follow a continuation step or stop. A cancel request ends the run
 * with the step's message as the last status, while any other exception is wrapped in a
 * ProcessFailedException that names the step and reaches the caller.
 */
using IceUpdaterLib.Backup;
using IceUpdaterLib.IceObjects;
using IceUpdaterLib.Tomcat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace IceUpdaterLib.Patch
{
    /// <summary>
    /// Runs the pre, mid and post step lists in order and reports a status message after each step.
    /// </summary>
    public class PatchProcess
    {

        public enum ProcessMode
        {
            Updater,
            Installer
        }


        private string _applicationDirectory = null;
        private List<PatchStep> PrePatchSteps;
        private List<PatchStep> PatchSteps;
        private List<PatchStep> PostPatchSteps;

        public IceVersion Updater { get; private set; }
        public IceConfig Config { get; private set; }

        /// <summary>
        /// Starts as Updater. RunAsInstallerCheck switches it to Installer when no installation
        /// exists, and later steps read this value.
        /// </summary>
        public ProcessMode Mode { get; private set; } = ProcessMode.Updater;

        public ITomcatPathProvider PathProvider { get; private set; }
        public IBackupService BackupService { get; private set; }
        /// <summary>
        /// These getters ask the provider on every access, so steps always see the provider's
        /// current answer rather than a value captured at construction.
        /// </summary>
        public string IceInstallPath => PathProvider.GetIceInstallPath();
        public string TomcatPath => PathProvider.GetTomcatPath();

        /// <summary>
        /// The updater's ICE folder for UpdaterFiles, the ICE install for IceApplicationFiles.
        /// </summary>
        public string GetTargetFolder(MidPatch.PatchTarget target) => target == MidPatch.PatchTarget.UpdaterFiles ? Updater.UpdaterIceFolderPath : IceInstallPath;
        public string ApplicationDirectory
        {
            get
            {
                if (_applicationDirectory == null)
                {
                    // Resolved once from the entry assembly and cached.
                    var assembly = Assembly.GetEntryAssembly();
                    _applicationDirectory = Path.GetDirectoryName(assembly.Location);
                }
                return _applicationDirectory;
            }
        }

        /// <summary>
        /// This is public so that a step holding the process can switch between updater and
        /// installer behaviour for the steps after it.
        /// </summary>
        public void SetMode(ProcessMode mode)
        {
            Mode = mode;
        }

        public PatchProcess(IceVersion updater, IceConfig config, ITomcatPathProvider pathProvider, IBackupService backupService)
        {
            Updater = updater;
            Config = config;
            PathProvider = pathProvider;
            BackupService = backupService;

            // Steps are built once here, so repeated ApplyPatch calls reuse the same step
            // instances.
            RegisterPrePatchSteps();
            RegisterMidPatchSteps();
            RegisterPostPatchSteps();
        }

        public void ApplyPatch()
        {
            try
            {
                // Each list must finish before the next starts, so a pre step that cancels stops
                // the run before CreateBackupStep or any file deletion in the mid list.
                ProcessPatchSteps(PrePatchSteps);
                ProcessPatchSteps(PatchSteps);
                ProcessPatchSteps(PostPatchSteps);

                UpdateStatus("Completed");
            }
            catch (ProcessCanceledException ex)
            {
                UpdateStatus(ex.Message);
            }
        }

        private void ProcessPatchSteps(IEnumerable<PatchStep> steps)
        {
            foreach (PatchStep x in steps)
                ProcessPatchStep(x);
        }

        private void ProcessPatchStep(PatchStep step)
        {
            try
            {

                PatchStepResult result = step.RunStep(this);
                // A step's own ExitMessage takes precedence; with none, a step named "X" reports
                // "Completed step: X".
                UpdateStatus(result.ExitMessage ?? "Completed step: " + step.StepName);
                // A continuation runs right away through this same method, so it can itself cancel
                // the process or continue to another step.
                if (result.ContinueWith != null)
                {
                    UpdateStatus("Following continuation step '" + result.ContinueWith.StepName + "'");
                    // When a continuation is present, the current result's CancelProcess flag is
                    // not checked; only the continuation's own result can cancel.
                    ProcessPatchStep(result.ContinueWith);
                }
                else if (result.CancelProcess)
                {
                    string message = result.ExitMessage ?? "Process canceled by step '" + step.StepName + "'";
                    throw new ProcessCanceledException(message);
                }

            }
            catch (PathTooLongException)
            {
                // The original exception is replaced by a new one that carries only the shared
                // path-too-long message.
                throw new ProcessFailedException("Process failed at step '" + step.StepName + "'",
                    new PathTooLongException(Common.Constants.ErrorMessages.PathTooLong));
            }
            catch (Exception ex) when (!(ex is ProcessCanceledException))
            {
                throw new ProcessFailedException("Process failed at step '" + step.StepName + "'", ex);
            }
        }

        public event EventHandler<StatusEventArgs> NewStatus;

        private void UpdateStatus(string message)
        {
            // With no subscribers the message is dropped; handlers run synchronously on the thread
            // running the steps.
            NewStatus?.Invoke(this, new StatusEventArgs(message));
        }


        private void RegisterPrePatchSteps()
        {
            // List order is run order, and the same instances are reused on every ApplyPatch call.
            PrePatchSteps = new List<PatchStep>()
            {
                new PrePatch.CheckIcePathsStep(),
                new PrePatch.BackupDirectoryValidation(),
                new PrePatch.VerifyIceFilesExist(),
                new PrePatch.ConfigFileContentsPreCheckStep(),
                new PrePatch.DisableDefaultSecurityUsersStep(),
                new PrePatch.SetThreadCountStep(),
                new PrePatch.CloseTomcatWarningStep(),
                new PrePatch.VerifyFilesNotInUseStep()
            };
        }




        private void RegisterMidPatchSteps()
        {
            PatchSteps = new List<PatchStep>()
            {
                new MidPatch.CreateBackupStep(),
                new MidPatch.DeleteExistingIceFilesStep(),
                new MidPatch.CopyFilesStep(),
                new MidPatch.PatchFilesStep(MidPatch.PatchTarget.IceApplicationFiles),
                new MidPatch.ArbitraryStringReplacementStep(MidPatch.PatchTarget.IceApplicationFiles),
                new MidPatch.InitializeDefaultFilesStep(),

            };

        }

        private void RegisterPostPatchSteps()
        {
            PostPatchSteps = new List<PatchStep>()
            {
                new PostPatch.IceWebInstallStep(),
                new PostPatch.NotifyOfSuccessStep()
            };
        }


    }
}
