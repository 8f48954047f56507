/*
 * Checks the configured folders: a missing updater folder is fatal, while a missing install folder
 * is no error but hands off to RunAsInstallerCheck, which may turn the run into a fresh install.
 */
using System.IO;

namespace IceUpdaterLib.Patch.PrePatch
{
    public class CheckIcePathsStep : PatchStep
    {
        public override string StepName => "Check Folder Paths";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            if (!Directory.Exists(activePatch.Updater.UpdaterIceFolderPath))
                return PatchStepResult.FatalResult("The updater path does not exist: '" + activePatch.Updater.UpdaterIceFolderPath + "'");

            if (!Directory.Exists(activePatch.IceInstallPath))
                return PatchStepResult.Continuation(new RunAsInstallerCheck(), "ICE install path does not exist");

            return PatchStepResult.Success("No issues detected with configured paths");
        }
    }
}
