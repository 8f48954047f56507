/*
 * A patch step that empties the current install folder so no file of the old version remains
 * beside the new one; installer mode skips it.
 */
namespace IceUpdaterLib.Patch.MidPatch
{
    public class DeleteExistingIceFilesStep : PatchStep
    {
        public override string StepName => "Delete Existing ICE Files";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            if (activePatch.Mode == PatchProcess.ProcessMode.Installer)
                return PatchStepResult.Success("ICE is not currently installed, so there are no files to delete");

            PatchLogic.DeleteAllFiles(activePatch.IceInstallPath);
            return PatchStepResult.Success("Deleted the existing ICE files");
        }
    }
}
