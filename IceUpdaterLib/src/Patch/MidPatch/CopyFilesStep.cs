/*
 * A patch step that copies the selected updater's ICE files into place through the process's path
 * provider, then reports the install path.
 */
namespace IceUpdaterLib.Patch.MidPatch
{
    public class CopyFilesStep : PatchStep
    {
        public override string StepName => "Copy ICE Files";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            PatchLogic.CopyIceFiles(activePatch.Updater.UpdaterIceFolderPath, activePatch.PathProvider);
            return PatchStepResult.Success("Copied the ICE files to '" + activePatch.IceInstallPath + "'");
        }
    }
}
