using System.IO;

namespace IceUpdaterLib.Patch.PrePatch
{
    public class VerifyIceFilesExist : PatchStep
    {
        public override string StepName => "Verify ICE Files Exist";

        public override PatchStepResult RunStep(PatchProcess activePatch)
        {
            // Checked before anything is deleted, so an update can't stop half way for want of a
            // file to patch.
            string updaterFolder = activePatch.Updater.UpdaterIceFolderPath;
            foreach (var fileDefinition in activePatch.Config.FileDefinitions)
            {
                // PatchLogic.PatchFiles makes opencds.properties from its sample when it is missing.
                bool madeFromTemplate = fileDefinition.RelativePath == PatchLogic.IcePropertiesFile
                    && File.Exists(Path.Combine(updaterFolder, PatchLogic.IcePropertiesTemplateFile));

                if (!madeFromTemplate && !File.Exists(Path.Combine(updaterFolder, fileDefinition.RelativePath)))
                    return PatchStepResult.FatalResult("The configured file '" + fileDefinition.RelativePath + "' could not be located in the ICE files.");
            }

            return PatchStepResult.Success("All configured files exist in the ICE files");
        }
    }
}
