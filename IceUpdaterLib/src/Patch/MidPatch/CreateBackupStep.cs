/*
 * A patch step that backs up the current install before anything changes; installer mode has no
 * install, so it succeeds without making a backup.
 */
namespace IceUpdaterLib.Patch.MidPatch
{
    public class CreateBackupStep : PatchStep
    {
        public override string StepName => "Create Backup";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            if (activePatch.Mode == PatchProcess.ProcessMode.Installer)
                return PatchStepResult.Success("ICE is not currently installed, so there is nothing to back up");

            var backup = activePatch.BackupService.CreateBackup(activePatch.IceInstallPath);
            return PatchStepResult.Success("Created backup at '" + backup.BackupPath + "'");
        }
    }
}
